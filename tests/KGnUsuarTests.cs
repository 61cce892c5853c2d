using System;
using System.Net;
using System.Net.Sockets;
using System.ServiceModel;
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
            port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            server = AppServerService.Start(port, "ana", "secreto");
            usuar.Set_Appserver("localhost", port.ToString());
        }

        public void Dispose()
        {
            usuar.Dispose();
            server.Abort();
        }

        int Login(string password, out object dataOut, out string error)
        {
            return usuar.ProgramLogin(new object[] { "ana", password }, out dataOut, out error);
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
    }
}
