using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Runtime.InteropServices;
using System.ServiceModel;
using System.Threading;
using AppServer;
using Xunit;

namespace KGnUsuarBD.Tests
{
    /// <summary>
    /// Drives KGnUsuar as a client program does, against the stand-in application server hosted
    /// in this process on a free loopback port.
    /// </summary>
    public class KGnUsuarTests : IDisposable
    {
        readonly int port;
        ServiceHost server;
        readonly KGnUsuar usuar = new KGnUsuar();

        public KGnUsuarTests()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            // Binding to port 0 lets the system choose a free port; reading it here gives the port
            // that the server takes next.
            port = ((IPEndPoint)listener.LocalEndpoint).Port;
            // The listener is stopped first so that the service host can bind the same port.
            listener.Stop();
            // Start stores the user and password as the only login the host accepts, until the
            // next Start.
            server = AppServerService.Start(port, "ana", "secreto");
            usuar.Set_Appserver("localhost", port.ToString());
        }

        public void Dispose()
        {
            usuar.Dispose();
            // Abort closes the host at once, without waiting for open sessions to end.
            server.Abort();
        }

        /// <summary>
        /// Returns 0 when the server accepts the login and 1 when it refuses it.
        /// </summary>
        int Login(string password, out object dataOut, out string error)
        {
            return usuar.ProgramLogin(new object[] { "ana", password }, out dataOut, out error);
        }

        void LogIn()
        {
            object dataOut;
            string error;
            Assert.Equal(0, Login("secreto", out dataOut, out error));
        }

        /// <summary>
        /// Aborting the host ends the client's session on the server side. The new host gives each
        /// session a fresh instance with no user set, so the client's next call meets a server that
        /// has not seen its login.
        /// </summary>
        void RestartServer(string password)
        {
            server.Abort();
            server = AppServerService.Start(port, "ana", password);
        }

        [Fact]
        public void ProgramLoginIsAcceptedOrRefusedWithTheServersText()
        {
            object dataOut;
            string error;
            Assert.Equal(1, Login("mal", out dataOut, out error));
            Assert.Equal("Usuario o contraseña no válidos", error);
            Assert.Equal(0, Login("secreto", out dataOut, out error));
            Assert.Equal(new object[] { "ana" }, (object[])dataOut);
        }

        [Fact]
        public void GenericReturnsTheItemsAndTheirCountAndSendsDBNullAsOneEmptyItem()
        {
            LogIn();
            object dataOut;
            Assert.Equal(2, usuar.Generic(new object[] { "a", 7 }, out dataOut));
            Assert.Equal(new object[] { "a", 7 }, (object[])dataOut);
            // DBNull.Value is sent as one item that comes back as an empty string, so the count is
            // 1.
            Assert.Equal(1, usuar.Generic(DBNull.Value, out dataOut));
            Assert.Equal(new object[] { "" }, (object[])dataOut);
        }

        [Fact]
        public void GetRecordsWrapsParamsSendsNullCommandTextAsEmptyAndResetsParams()
        {
            LogIn();
            int recsOut;
            object parameters = new object[] { "a", "b" }, ownerData = null;
            Assert.Equal("dspClientes:a,b", usuar.AS_GetRecords("dspClientes", -1, out recsOut, 0, "SELECT", ref parameters, ref ownerData));
            Assert.Equal(2, recsOut);
            Assert.Equal("SELECT", ownerData);
            // After the call, the Params argument holds an empty string.
            Assert.Equal("", parameters);
            parameters = 5;
            // A single value that is not an array is sent as a one-item array, so the answer is
            // "dspClientes:5" with a count of 1.
            Assert.Equal("dspClientes:5", usuar.AS_GetRecords("dspClientes", -1, out recsOut, 0, null, ref parameters, ref ownerData));
            Assert.Equal(1, recsOut);
            // OwnerData comes back as "", which shows that a null CommandText was sent as an empty
            // string.
            Assert.Equal("", ownerData);
            parameters = DBNull.Value;
            Assert.Equal("dspClientes:", usuar.AS_GetRecords("dspClientes", -1, out recsOut, 0, null, ref parameters, ref ownerData));
            Assert.Equal(1, recsOut);
        }

        [Fact]
        public void ProviderCallsRoundTrip()
        {
            LogIn();
            int errorCount;
            object ownerData = null;
            Assert.Equal("delta", usuar.AS_ApplyUpdates("dspA", "delta", 0, out errorCount, ref ownerData));
            Assert.Equal(DBNull.Value, usuar.AS_ApplyUpdates("dspA", null, 0, out errorCount, ref ownerData));
            Assert.Equal("dspA", ownerData);
            Assert.Equal("dspB:", usuar.AS_DataRequest("dspB", DBNull.Value));
            Assert.Equal("dspC", usuar.AS_GetParams("dspC", ref ownerData));
            Assert.Equal("dspC", ownerData);
            Assert.Equal("fila", usuar.AS_RowRequest("dspD", "fila", 3, ref ownerData));
            Assert.Equal(3, ownerData);
            object parameters = null;
            usuar.AS_Execute("dspE", "DELETE", ref parameters, ref ownerData);
            Assert.Equal("DELETE", parameters);
            Assert.Equal("dspE", ownerData);
            // The server lists each provider once, in the order of its first use in this session;
            // dspA was used twice but appears once.
            Assert.Equal("dspA,dspB,dspC,dspD,dspE", usuar.AS_GetProviderNames());
        }

        [Fact]
        public void BuscarFechaServidorGivesTheServersTime()
        {
            LogIn();
            // The server runs in this process and returns its own current time, so a one-minute
            // window either way is enough.
            Assert.InRange(usuar.BuscarFechaServidor(), DateTime.Now.AddMinutes(-1), DateTime.Now.AddMinutes(1));
        }

        [Fact]
        public void ActualizarSalidasRecordsTheProgramsExit()
        {
            LogIn();
            var console = new StringWriter();
            TextWriter previous = Console.Out;
            Console.SetOut(console);
            try { usuar.ActualizarSalidas("NOM001"); }
            finally { Console.SetOut(previous); }
            Assert.Contains("NOM001", console.ToString());
        }

        [Fact]
        public void BuscarPathProgramaArregloGivesEachProgramsPath()
        {
            LogIn();
            object dataOut;
            usuar.BuscarPathProgramaArreglo(new object[] { "nomina", "cartera" }, "/p", "A", "ana", out dataOut);
            Assert.Equal(new object[] { "nomina.exe /p", "cartera.exe /p" }, (object[])dataOut);
        }

        [Fact]
        public void GenerarRMTReturnsTheServersResult()
        {
            LogIn();
            Assert.Equal(2, usuar.GenerarRMT(new object[] { 1, 2 }));
        }

        [Fact]
        public void EjecutarSQLRunsForTheAssignedCompany()
        {
            LogIn();
            object dataOut;
            string error;
            usuar.AsignaEmpresa(new object[] { "01" });
            Assert.Equal(0, usuar.EjecutarSQL(new object[] { "SELECT 1" }, out dataOut, out error));
            Assert.Equal(new object[] { "01", "SELECT 1" }, (object[])dataOut);
            Assert.Equal("", error);
        }

        [Fact]
        public void ExecRemoteFunctionRunsTheNamedFunction()
        {
            LogIn();
            object dataOut;
            string error;
            Assert.Equal(0, usuar.ExecRemoteFunction("Calcular", new object[] { 4 }, out dataOut, out error));
            Assert.Equal(new object[] { "Calcular", 4 }, (object[])dataOut);
        }

        [Fact]
        public void CallBeforeLoginFailsWithTheServersFault()
        {
            var ex = Assert.Throws<COMException>(() => usuar.BuscarFechaServidor());
            Assert.Equal("La sesión no ha ingresado: inicie sesión antes de esta llamada", ex.Message);
        }

        [Fact]
        public void DroppedSessionIsRebuiltLoggedInAgainAndRetried()
        {
            LogIn();
            RestartServer("secreto");
            int recsOut;
            object parameters = "", ownerData = null;
            // This succeeds only if the client rebuilt its session, logged in again with the
            // stored credentials and repeated the call.
            Assert.Equal("dspA:", usuar.AS_GetRecords("dspA", -1, out recsOut, 0, "", ref parameters, ref ownerData));
        }

        /// <summary>The stand-in, but its updates and statements outlast a one-second client timeout.</summary>
        public class SlowServer : AppServerService, ServiceReference.IKGnUsuarWCF
        {
            /// <summary>
            /// Static, so it counts calls across every session. Nothing here resets it, so the
            /// assert of 2 depends on this being the only test that hosts SlowServer.
            /// </summary>
            public static int runs;

            /// <summary>
            /// SlowServer lists the interface again, so C# maps the contract to these new members
            /// instead of the base ones. Each call sleeps 2 s, which outlasts the 1 s client
            /// timeout.
            /// </summary>
            public new object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
            {
                Interlocked.Increment(ref runs);
                Thread.Sleep(2000);
                return base.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
            }

            public new int EjecutarSQL(object[] pDataIN, out object[] pDataOUT, out string pStError)
            {
                Interlocked.Increment(ref runs);
                Thread.Sleep(2000);
                return base.EjecutarSQL(pDataIN, out pDataOUT, out pStError);
            }
        }

        void TimeOutAfterOneSecond()
        {
            // Reads KGnUsuar's non-public field com as the channel and sets its OperationTimeout,
            // the time limit for each call made over it.
            var channel = (IContextChannel)typeof(KGnUsuar).GetField("com", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(usuar);
            channel.OperationTimeout = TimeSpan.FromSeconds(1);
        }

        [Fact]
        public void TimedOutUpdatesAndStatementsAreNotSentAgain()
        {
            server.Abort();
            server = AppServerService.Start(port, "ana", "secreto", typeof(SlowServer));
            usuar.Set_Appserver("localhost", port.ToString());
            LogIn();
            int errorCount;
            object ownerData = null, dataOut;
            string error;
            TimeOutAfterOneSecond();
            var ex = Assert.Throws<COMException>(() => usuar.AS_ApplyUpdates("dspA", "delta", 0, out errorCount, ref ownerData));
            Assert.Contains("El tiempo de inactividad ha sido superado", ex.Message);
            // The timeout is set again so that this call also runs under the one-second limit,
            // whichever channel com holds after the first timeout.
            TimeOutAfterOneSecond();
            ex = Assert.Throws<COMException>(() => usuar.EjecutarSQL(new object[] { "INSERT" }, out dataOut, out error));
            Assert.Contains("El tiempo de inactividad ha sido superado", ex.Message);
            // A count of 2 shows that each timed-out call reached the server once and was not
            // retried.
            Assert.Equal(2, SlowServer.runs);
            // The client still works for a new call after the two timeouts.
            Assert.Equal(1, usuar.Generic(new object[] { "a" }, out dataOut));
        }

        [Fact]
        public void RefusedReplayedLoginSurfacesAsCOMException()
        {
            LogIn();
            RestartServer("otra");
            int recsOut;
            object parameters = "", ownerData = null;
            var ex = Assert.Throws<COMException>(() => usuar.AS_GetRecords("dspA", -1, out recsOut, 0, "", ref parameters, ref ownerData));
            // The host now expects a different password, so the automatic re-login is refused, and
            // the server's text reaches the caller as a COMException.
            Assert.Equal("Usuario o contraseña no válidos", ex.Message);
        }

        [Fact]
        public void LostSessionInACallThatDoesNotReconnectGivesTheInactivityText()
        {
            LogIn();
            RestartServer("secreto");
            object dataOut;
            var ex = Assert.Throws<COMException>(() => usuar.Generic(new object[] { "a" }, out dataOut));
            // Generic does not rebuild the session, so the lost session is reported with the
            // inactivity text instead.
            Assert.Contains("El tiempo de inactividad ha sido superado", ex.Message);
        }

        [Fact]
        public void ProgramLoginOnALostSessionReturnsZeroWithTheErrorText()
        {
            LogIn();
            RestartServer("secreto");
            object dataOut;
            string error;
            Assert.Equal(0, Login("secreto", out dataOut, out error));
            // On a lost session, ProgramLogin returns 0 with dataOut set to the integer 0 instead
            // of the user array, and the error text is not empty.
            Assert.Equal(0, dataOut);
            Assert.NotEmpty(error);
        }

        [Fact]
        public void DisposeReleasesTheChannel()
        {
            LogIn();
            usuar.Dispose();
            object dataOut;
            // After Dispose, any further call fails with a COMException.
            Assert.Throws<COMException>(() => usuar.Generic(new object[] { "a" }, out dataOut));
        }
    }
}
