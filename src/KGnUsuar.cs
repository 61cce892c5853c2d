/*
 * Exposes a WCF service to COM clients by holding one session channel, which Set_Appserver builds
 * from a server and port. KGnUsuar forwards each IAppServer and IKGnUsuar call to that channel and
 * converts COM variants into object arrays on the way in. Callers must call Set_Appserver and then
 * ProgramLogin first, because InicializaServer replays the stored address and login data to open a
 * fresh channel and session after a communication failure. Server faults, timeouts and other
 * errors come back as COMException. Some methods reconnect and retry once, some only reconnect,
 * and others just rethrow.
 */
using System;
using Midas;
using System.ServiceModel;
using System.Runtime.InteropServices;
using System.ServiceModel.Description;
using System.ServiceModel.Channels;
using System.ServiceModel.Configuration;
using System.Diagnostics.CodeAnalysis;
using KactusDiscovery;

namespace KGnUsuarBD
{
    /// <summary>
    /// AutoDual exposes the class members directly to late- and early-bound COM callers, and the
    /// ProgId lets them create the object by name.
    /// </summary>
    [ComVisible(true)]
    [ClassInterface(ClassInterfaceType.AutoDual)]
    [Guid("55D76D04-CAC1-43D6-BD9D-885D387128CF")]
    [ProgId("KGnUsuarBD.KGnUsuar")]
    public class KGnUsuar : IKGnUsuar, IAppServer, IDisposable
    {
        /// <summary>
        /// The current session channel is null until Set_Appserver runs; it is cast to
        /// IClientChannel there and in Dispose to abort or close it.
        /// </summary>
        private ServiceReference.IKGnUsuarWCF com;
        /// <summary>
        /// User-facing text appended to timeout and communication errors by calls that are not
        /// retried.
        /// </summary>
        string Message = "El tiempo de inactividad ha sido superado, por favor ingrese nuevamente";
        /// <summary>
        /// ProgramLogin keeps its login input here so InicializaServer can log in again on a new
        /// channel; g_data_out and g_Txterror only receive the outputs of that replayed login.
        /// </summary>
        object g_data_in;
        object g_data_out;
        string g_Txterror;

        /// <summary>
        /// Set_Appserver saves the address here, and InicializaServer reuses it when it rebuilds
        /// the channel.
        /// </summary>
        string g_server;
        string g_port;

        /// <summary>
        /// COM activation through the ProgId needs this public parameterless constructor; no
        /// channel exists until Set_Appserver is called.
        /// </summary>
        public KGnUsuar()
        {
        }

        /// <summary>
        /// Rebuilds the channel from the saved address and replays the last login, because the
        /// contract requires sessions and a new channel starts a new one. Only a login result of 1
        /// throws; ProgramLogin returns 0 on communication or timeout errors, so those do not stop
        /// the caller from retrying.
        /// </summary>
        private void InicializaServer()
        {
            Set_Appserver(g_server, g_port);

            if (ProgramLogin(g_data_in, out g_data_out, out g_Txterror) == 1)
                throw new COMException(g_Txterror);
        }

        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            // FaultException is a CommunicationException subtype, so its catch comes first and
            // server-side faults are reported rather than retried as connection failures.
            try
            {
                object value = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                // A null result becomes DBNull.Value, so COM callers receive a null variant
                // instead of a null reference.
                return value ?? DBNull.Value;
            }
            catch (FaultException ex) { throw new COMException(ex.Message); }
            catch (CommunicationException) {
                // On a communication error the delta is sent once more on the rebuilt channel; an
                // exception from this second call propagates unwrapped, since sibling catch blocks
                // do not handle it.
                InicializaServer();
                object value = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                return value ?? DBNull.Value;
            }
            catch (TimeoutException err) {
                // The server may already have applied the delta, so it is not sent again.
                InicializaServer();
                // The message is the exception type name followed directly by Message, for example
                // System.TimeoutException and then the notice text with no separator.
                throw new COMException(err.GetType().FullName + Message);
            }
            catch (Exception err) { throw new COMException(err.GetType().FullName + err.Message); }
        }

        /// <summary>
        /// Normalizes COM inputs before the call: a null CommandText becomes an empty string and
        /// Params is always sent as an object array. For example, Params = 5 is sent as {5}, DBNull
        /// as {""}, and an existing object array as is.
        /// </summary>
        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object Params, ref object OwnerData)
        {
            if (CommandText == null) CommandText = "";
            if (Params is DBNull) Params = "";
            object[] parameters = null;
            if ((Params is Object[]) && !(Params is DBNull))
                parameters = (Object[])Params;
            else
            {
                parameters = new Object[1];
                parameters[0] = Params;
            }

            try
            {
                object value = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref parameters, ref OwnerData);
                // Params is reset to an empty string after the call, so values the server returns
                // through the ref array are not passed back to the COM caller.
                Params = "";
                return value;
            }
            catch (FaultException ex) { throw new COMException(ex.Message); }
            catch (CommunicationException) {
                InicializaServer();
                object value = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref parameters, ref OwnerData);
                Params = "";
                return value;
            }
            catch (TimeoutException) {
                // Unlike AS_ApplyUpdates and EjecutarSQL, a timeout here also reconnects and
                // repeats the read.
                InicializaServer();
                object value = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref parameters, ref OwnerData);
                Params = "";
                return value;
            }
            catch (Exception err) { throw new COMException(err.GetType().FullName + err.Message); }
        }

        public object AS_DataRequest(string ProviderName, object Data)
        {
            object[] parameters;
            // Data must be DBNull or an object array; the cast is outside the try, so any other
            // value throws InvalidCastException to the caller without COMException wrapping.
            if (!(Data is DBNull))
                parameters = (Object[])Data;
            else
            {
                parameters = new Object[1];
                parameters[0] = "";
            }
            try
            {
                return com.AS_DataRequest(ProviderName, parameters);
            }
            catch (FaultException ex) { throw new COMException(ex.Message); }
            catch (CommunicationException) {
                // Reconnects and asks once more; AS_GetProviderNames, AS_GetParams and
                // AS_RowRequest use the same pattern, while their timeouts are reported without
                // reconnecting.
                InicializaServer();
                return com.AS_DataRequest(ProviderName, parameters);
            }
            catch (TimeoutException err) { throw new COMException(err.GetType().FullName + Message); }
            catch (Exception err) { throw new COMException(err.GetType().FullName + err.Message); }
        }

        public object AS_GetProviderNames()
        {
            try
            {
                return com.AS_GetProviderNames();
            }
            catch (FaultException ex) { throw new COMException(ex.Message); }
            catch (CommunicationException) {
                InicializaServer();
                return com.AS_GetProviderNames();
            }
            catch (TimeoutException err) { throw new COMException(err.GetType().FullName + Message); }
            catch (Exception err) { throw new COMException(err.GetType().FullName + err.Message); }
        }

        public object AS_GetParams(string ProviderName, ref object OwnerData)
        {
            try
            {
                return com.AS_GetParams(ProviderName, ref OwnerData);
            }
            catch (FaultException ex) { throw new COMException(ex.Message); }
            catch (CommunicationException) {
                InicializaServer();
                return com.AS_GetParams(ProviderName, ref OwnerData);
            }
            catch (TimeoutException err) { throw new COMException(err.GetType().FullName + Message); }
            catch (Exception err) { throw new COMException(err.GetType().FullName + err.Message); }
        }

        public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
        {
            try
            {
                return com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);
            }
            catch (FaultException ex) { throw new COMException(ex.Message); }
            catch (CommunicationException) {
                InicializaServer();
                return com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);
            }
            catch (TimeoutException err) { throw new COMException(err.GetType().FullName + Message); }
            catch (Exception err) { throw new COMException(err.GetType().FullName + err.Message); }
        }

        /// <summary>
        /// No retry here: every failure, including a communication error, is rethrown as
        /// COMException and the channel is left as it is.
        /// </summary>
        public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
        {
            try
            {
                com.AS_Execute(ProviderName, CommandText, ref Params, ref OwnerData);
            }
            catch (FaultException ex) { throw new COMException(ex.Message); }
            catch (CommunicationException ex) { throw new COMException(ex.Message); }
            catch (TimeoutException err) { throw new COMException(err.GetType().FullName + Message); }
            catch (Exception err) { throw new COMException(err.GetType().FullName + err.Message); }
        }

		public Int32 ProgramLogin(object p_data_in, out Object p_data_out, out String p_txtError) {
			try {
				// The input is saved before the call so InicializaServer can replay it, even if
				// this login then fails.
				g_data_in = p_data_in;
				Object[] ompDataIN = (Object[])p_data_in;
				Object[] OutDataOUT = null;

				Int32 value = (com.ProgramLogin(ompDataIN, out OutDataOUT, out p_txtError));
				p_data_out = OutDataOUT;
    			return value;
			} 
			catch (FaultException ex) { throw new COMException(ex.Message);}
			catch (CommunicationException ex) { 
                // Communication and timeout errors are returned as 0 with the message in
                // p_txtError rather than thrown, so InicializaServer does not treat them as a
                // failed login.
                p_data_out = 0;
                p_txtError = ex.Message;
                return 0; }
			catch (TimeoutException ex) { 
                p_data_out = 0;
                p_txtError = ex.Message;
                return 0; }
			catch (Exception err) { throw new COMException(err.Message); }
		}
		public Int32 Generic(Object pDataIN, out Object pDataOUT) {
			Object[] ompDataIN;
			// DBNull input is sent as the one-element array {""}; any other non-array value fails
			// the cast outside the try and is not wrapped in COMException.
			if (pDataIN is DBNull ) {
				ompDataIN = new Object[1];
				ompDataIN[0] = "";
			} else {
				ompDataIN = (Object[])pDataIN;
			}

			try {
				Object[] OutDataOUT = null;
				
				Int32 ret = ( com.Generic(ompDataIN, out OutDataOUT));
				pDataOUT = OutDataOUT;
    			return ret;
			} 
			catch (FaultException ex) { throw new COMException(ex.Message);}
			catch (CommunicationException ex) { throw new COMException(ex.GetType().FullName + Message); }
			catch (TimeoutException ex) { throw new COMException(ex.GetType().FullName + Message);}
			catch (Exception err) { throw new COMException(err.GetType().FullName + err.Message); }
		}
		/// <summary>
		/// From here on, wrapped messages join the type name and the text with two spaces, unlike
		/// the AS_ methods.
		/// </summary>
		public DateTime BuscarFechaServidor() {
			try {
				return com.BuscarFechaServidor();
			} 
			catch (FaultException ex) { throw new COMException(ex.Message);}
			catch (CommunicationException ex) { throw new COMException(ex.GetType().FullName + "  " + Message); }
			catch (TimeoutException ex) { throw new COMException(ex.GetType().FullName + "  " + Message); }
			catch (Exception err) { throw new COMException(err.GetType().FullName + "  " + err.Message); }
		}
		public void ActualizarSalidas(	String pStCodProg) {
			try {
				com.ActualizarSalidas(pStCodProg);
			}
			catch (FaultException ex) { throw new COMException(ex.Message);}
			catch (CommunicationException ex) { throw new COMException(ex.GetType().FullName + "  " + Message); }
			catch (TimeoutException ex) { throw new COMException(ex.GetType().FullName + "  " + Message); }
			catch (Exception err) { throw new COMException(err.GetType().FullName + "  " + err.Message); }
		}
		/// <summary>
		/// Sends the program array and strings unchanged and returns the server's object array
		/// through pDataOUT.
		/// </summary>
		public void BuscarPathProgramaArreglo(Object pArrPrograma, String pStParams, String pStTipUsua, String pStCodUsua, out Object pDataOUT) {
			try {
				Object[] ompArrPrograma = (Object[])pArrPrograma;
				Object[] OutDataOUT = null;
				com.BuscarPathProgramaArreglo(ompArrPrograma, pStParams, pStTipUsua, pStCodUsua, out OutDataOUT);
				pDataOUT = OutDataOUT;
			}
			catch (FaultException ex) { throw new COMException(ex.Message);}
			catch (CommunicationException ex) { throw new COMException(ex.GetType().FullName + "  " + Message); }
			catch (TimeoutException ex) { throw new COMException(ex.GetType().FullName + "  " + Message); }
			catch (Exception err) { throw new COMException(err.GetType().FullName + "  " + err.Message); }
		}
		public Int32 GenerarRMT(Object pDataIN) {
			try {
				Object[] ompDataIN = (Object[])pDataIN;

				return com.GenerarRMT(ompDataIN);
			} 
			catch (FaultException ex) { throw new COMException(ex.Message);}
			catch (CommunicationException ex) { throw new COMException(ex.GetType().FullName + "  " + Message); }
			catch (TimeoutException ex) { throw new COMException(ex.GetType().FullName + "  " + Message); }
			catch (Exception err) { throw new COMException(err.GetType().FullName + "  " + err.Message); }
		}
		public void AsignaEmpresa(Object pDataIN) {
			try {
				Object[] ompDataIN = (Object[])pDataIN;
				com.AsignaEmpresa(ompDataIN);
			}
			catch (FaultException ex) { throw new COMException(ex.Message);}
			catch (CommunicationException ex) { throw new COMException(ex.GetType().FullName + "  " + Message); }
			catch (TimeoutException ex) { throw new COMException(ex.GetType().FullName + "  " + Message); }
			catch (Exception err) { throw new COMException(err.GetType().FullName + "  " + err.Message); }
		}
		public Int32 EjecutarSQL(Object pDataIN, out Object pDataOUT, out String pStError) {
			try {
				// The cast is inside the try, so a non-array pDataIN surfaces as a COMException
				// naming InvalidCastException.
				Object[] ompDataIN = (Object[])pDataIN;
				Object[] OutDataOUT = null;
				Int32 ret = ( com.EjecutarSQL(ompDataIN, out OutDataOUT, out pStError));
				pDataOUT = OutDataOUT;
    			return ret;
			} 
			catch (FaultException ex) { throw new COMException(ex.Message);}
			catch (CommunicationException) { 
                     // EjecutarSQL retries once after reconnecting on communication errors.
                     InicializaServer();

                    // The input is cast again because the array declared in the try block is not
                    // in scope inside the catch.
                    Object[] ompDataIN = (Object[])pDataIN;
                    Object[] OutDataOUT = null;
                    Int32 ret = (com.EjecutarSQL(ompDataIN, out OutDataOUT, out pStError));
                    pDataOUT = OutDataOUT;
                    return ret;
            }
			catch (TimeoutException ex) {
                // The server may still run the timed-out statement, so it is not sent again.
                InicializaServer();
                throw new COMException(ex.GetType().FullName + "  " + Message);
             }
			catch (Exception err) { throw new COMException(err.GetType().FullName + "  " + err.Message); }
		}
        /// <summary>
        /// Passes a function name and object array to the server and reports every failure,
        /// including communication errors, as COMException without reconnecting.
        /// </summary>
        public Int32 ExecRemoteFunction(String FunctionName, Object pDataIn, out Object pDataOut, out String pStError)
        {
            try
            {
                Object[] ompDataIN = (Object[])pDataIn;
                Object[] OutDataOUT  = null;
                Int32 ret = (com.ExecRemoteFunction(FunctionName, ompDataIN, out OutDataOUT,out pStError ));
                pDataOut  = OutDataOUT;
                return ret;
            }
            catch (FaultException ex) { throw new COMException(ex.Message); }
            catch (CommunicationException ex) { throw new COMException(ex.GetType().FullName + "  " + Message); }
            catch (TimeoutException ex) { throw new COMException(ex.GetType().FullName + "  " + Message); }
            catch (Exception err) { throw new COMException(err.GetType().FullName + "  " + err.Message); }
        }



		/// <summary>
		/// Must be called before any other member; the address is kept so InicializaServer can
		/// rebuild the channel with it.
		/// </summary>
		public void Set_Appserver(String server, String port) {
			 g_server = server;
            g_port = port;
            // The previous channel, often faulted, is aborted before it is replaced.
            if (com != null) ((IClientChannel)com).Abort();
            com = new ServiceWrapper<ServiceReference.IKGnUsuarWCF>(server, port).Channel;		}

        void OnChannelFaulted(Object sender, EventArgs e)
        {
        }

        #region IDisposable Members

        /// <summary>
        /// A faulted channel is aborted because Close on a faulted WCF channel throws; a healthy
        /// channel is closed so the session ends normally.
        /// </summary>
        public void Dispose()
        {
            if (com != null)
            {
                IClientChannel channel = (IClientChannel)com;
                if (channel.State == CommunicationState.Faulted)
                    channel.Abort();
                else
                    channel.Close();
            }
        }

        #endregion
    }
}
