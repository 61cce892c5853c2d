// Stand-in for the application server, which can't be had here. It serves IKGnUsuarWCF with no
// back end behind it: each answer is computed from what the call receives.
using System;
using System.Collections.Generic;
using System.Linq;
using System.ServiceModel;
using System.Threading;
using KGnUsuarBD.ServiceReference;

namespace AppServer
{
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.PerSession, IncludeExceptionDetailInFaults = true)]
    public class AppServerService : IKGnUsuarWCF
    {
        static string validUser, validPassword;
        string user;
        object company;
        readonly List<string> providers = new List<string>();

        /// <summary>
        /// Hosts the service (AppServerService, or the given type derived from it) at
        /// net.tcp://localhost:port/KGnUsuarWCF for the given login.
        /// </summary>
        public static ServiceHost Start(int port, string user, string password, Type service = null)
        {
            validUser = user;
            validPassword = password;
            var host = new ServiceHost(service ?? typeof(AppServerService));
            host.AddServiceEndpoint(typeof(IKGnUsuarWCF), new NetTcpBinding(SecurityMode.None), "net.tcp://localhost:" + port + "/KGnUsuarWCF");
            host.Open();
            return host;
        }

        // AppServer.exe <port> <user> <password>: runs until Enter, or until killed when input is closed.
        static void Main(string[] args)
        {
            using (ServiceHost host = Start(int.Parse(args[0]), args[1], args[2]))
            {
                Console.WriteLine("Servidor de aplicaciones escuchando en " + host.Description.Endpoints[0].Address);
                if (Console.ReadLine() == null)
                    Thread.Sleep(Timeout.Infinite);
            }
        }

        void CheckLogin()
        {
            if (user == null)
                throw new FaultException("La sesión no ha ingresado: inicie sesión antes de esta llamada");
        }

        string Provider(string name)
        {
            CheckLogin();
            if (!providers.Contains(name))
                providers.Add(name);
            return name;
        }

        public int ProgramLogin(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            pDataOUT = null;
            pStError = "";
            if (!Equals(pDataIN[0], validUser) || !Equals(pDataIN[1], validPassword))
            {
                pStError = "Usuario o contraseña no válidos";
                return 1;
            }
            user = validUser;
            pDataOUT = new object[] { user };
            return 0;
        }

        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            OwnerData = Provider(ProviderName);
            ErrorCount = 0;
            return Delta;
        }

        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object[] Params, ref object OwnerData)
        {
            Provider(ProviderName);
            RecsOut = Params.Length;
            OwnerData = CommandText;
            return ProviderName + ":" + string.Join(",", Params);
        }

        public object AS_DataRequest(string ProviderName, object[] Data)
        {
            return Provider(ProviderName) + ":" + string.Join(",", Data);
        }

        public object AS_GetProviderNames()
        {
            CheckLogin();
            return string.Join(",", providers);
        }

        public object AS_GetParams(string ProviderName, ref object OwnerData)
        {
            OwnerData = Provider(ProviderName);
            return ProviderName;
        }

        public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
        {
            Provider(ProviderName);
            OwnerData = RequestType;
            return Row;
        }

        public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
        {
            OwnerData = Provider(ProviderName);
            Params = CommandText;
        }

        public int Generic(object[] pDataIN, out object[] pDataOUT)
        {
            CheckLogin();
            pDataOUT = pDataIN;
            return pDataIN.Length;
        }

        public DateTime BuscarFechaServidor()
        {
            CheckLogin();
            return DateTime.Now;
        }

        public void ActualizarSalidas(string pStCodProg)
        {
            CheckLogin();
            Console.WriteLine("Salida del programa " + pStCodProg + " del usuario " + user);
        }

        public void BuscarPathProgramaArreglo(object[] pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object[] pDataOUT)
        {
            CheckLogin();
            pDataOUT = pArrPrograma.Select(programa => (object)(programa + ".exe " + pStParams)).ToArray();
        }

        public int GenerarRMT(object[] pDataIN)
        {
            CheckLogin();
            return pDataIN.Length;
        }

        public void AsignaEmpresa(object[] pDataIN)
        {
            CheckLogin();
            company = pDataIN[0];
        }

        public int EjecutarSQL(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            CheckLogin();
            pDataOUT = new object[] { company }.Concat(pDataIN).ToArray();
            pStError = "";
            return 0;
        }

        public int ExecRemoteFunction(string FunctionName, object[] pDataIn, out object[] pDataOut, out string pStError)
        {
            CheckLogin();
            pDataOut = new object[] { FunctionName }.Concat(pDataIn).ToArray();
            pStError = "";
            return 0;
        }
    }
}
