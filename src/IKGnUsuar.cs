/*
 * Declares the COM-visible interface, under a fixed GUID, whose members KGnUsuar implements by
 * forwarding each call to the WCF service channel. Parameters typed Object let COM clients pass
 * arrays and variants, which the implementation casts to object arrays before sending.
 */
using System;
using System.Runtime.InteropServices;

namespace KGnUsuarBD
{
		[Guid("03B6E45D-FE7F-441D-B099-F0CE3A3C6B7C")]
		[ComVisible(true)]
		public interface IKGnUsuar
		{
void Set_Appserver(String server,String port);
Int32 ProgramLogin(Object p_data_in, out Object p_data_out, out String p_txtError);
Int32 Generic(Object pDataIN, out Object pDataOUT);
DateTime BuscarFechaServidor();
void ActualizarSalidas(String pStCodProg);
void BuscarPathProgramaArreglo(Object pArrPrograma, String pStParams, String pStTipUsua, String pStCodUsua, out Object pDataOUT);
Int32 GenerarRMT(Object pDataIN);
void AsignaEmpresa(Object pDataIN);
Int32 EjecutarSQL(Object pDataIN, out Object pDataOUT, out String pStError);
Int32 ExecRemoteFunction(String FunctionName, Object pDataIn, out Object pDataOut, out String pStError);
}
}
