using KNmRpcohBD;
using System;
using System.Net;
using System.Net.Sockets;
using System.ServiceModel;
using Xunit;

namespace Tests
{
    /// <summary>
    /// Each test starts the stand-in server in-process on a free port and talks to it through a
    /// KNmRpcoh, as the COM client does.
    /// </summary>
    public class KNmRpcohTests : IDisposable
    {
        private readonly int port = FreePort();
        private ServiceHost host;
        private readonly KNmRpcoh server = new KNmRpcoh();
        private object ownerData = null;

        public KNmRpcohTests()
        {
            host = AppServer.Program.Start(port, "admin", "secreto");
            server.Set_Appserver("localhost", port.ToString());
        }

        public void Dispose()
        {
            server.Dispose();
            host.Close();
        }

        private static int FreePort()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        private void Login()
        {
            object dataOut;
            string error;
            Assert.Equal(0, server.ProgramLogin(new object[] { "admin", "secreto" }, out dataOut, out error));
        }

        [Fact]
        public void LogsInAndReadsBackAppliedRows()
        {
            Login();
            int errorCount;
            server.AS_ApplyUpdates("Clientes", "1;Ana\n2;Luis", 0, out errorCount, ref ownerData);

            object parameters = DBNull.Value;
            int recsOut;
            object records = server.AS_GetRecords("Clientes", -1, out recsOut, 0, "", ref parameters, ref ownerData);

            Assert.Equal(2, recsOut);
            Assert.Equal("1;Ana\n2;Luis", records);
        }
    }
}
