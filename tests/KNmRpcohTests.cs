/*
 * Each test runs against a real net.tcp server hosted in the test process, so the client's login,
 * fault and reconnect handling all run for real. xUnit builds a new instance for each test, which
 * gives every test its own host and client and calls Dispose afterwards. The server keeps its
 * providers and SQLite database in static fields, though. Those rows live for the whole test run
 * and survive Restart, so tests pick their own provider names and assert with Contains where other
 * tests' rows could show up.
 */
using KNmRpcohBD;
using System;
using System.Net;
using System.Net.Sockets;
using System.Runtime.InteropServices;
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
        /// <summary>
        /// Field initializers run before the constructor, so the port is already chosen when Start
        /// is called with it.
        /// </summary>
        private readonly int port = FreePort();
        private ServiceHost host;
        private readonly KNmRpcoh server = new KNmRpcoh();
        /// <summary>
        /// Shared by Apply and Records, which pass it by ref on every call.
        /// </summary>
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

        /// <summary>
        /// Binding port 0 lets the OS pick an unused loopback port; the listener is stopped right
        /// away so the server can bind that port next.
        /// </summary>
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

        private object Apply(string provider, string delta, out int errorCount)
        {
            return server.AS_ApplyUpdates(provider, delta, 0, out errorCount, ref ownerData);
        }

        private object Records(string provider, int count, string commandText, object parameters, out int recsOut)
        {
            return server.AS_GetRecords(provider, count, out recsOut, 0, commandText, ref parameters, ref ownerData);
        }

        /// <summary>
        /// The new host listens on the same port, so the client's address stays valid, but its old
        /// session and that session's logged-in user are gone.
        /// </summary>
        private void Restart()
        {
            host.Close();
            host = AppServer.Program.Start(port, "admin", "secreto");
        }

        [Fact]
        public void ProgramLoginAnswersTheServerOrRejectsANonArray()
        {
            object dataOut;
            string error;
            Assert.Equal(1, server.ProgramLogin(new object[] { "admin", "otra" }, out dataOut, out error));
            Assert.Equal("Usuario o clave incorrectos", error);

            Assert.Equal(0, server.ProgramLogin(new object[] { "admin", "secreto" }, out dataOut, out error));
            Assert.Equal("admin", ((object[])dataOut)[0]);

            // A plain string in place of an object array is expected to raise a COMException
            // rather than return an error code.
            Assert.Throws<COMException>(() => server.ProgramLogin("admin", out dataOut, out error));

            // With the host closed, login is expected to report failure through its return value
            // and error text instead of throwing.
            host.Close();
            Assert.Equal(1, server.ProgramLogin(new object[] { "admin", "secreto" }, out dataOut, out error));
            Assert.NotEqual("", error);
        }

        [Fact]
        public void ACallBeforeLoginCarriesTheServerFault()
        {
            // The server's CheckLogin throws a FaultException with this text; the test expects it
            // to reach the caller inside a COMException.
            var e = Assert.Throws<COMException>(() => server.BuscarFechaServidor());
            Assert.Contains("Sesion no iniciada", e.Message);
        }

        [Fact]
        public void AppliedRowsAreReadBackWithCountCommandTextAndParams()
        {
            Login();
            int errorCount, recsOut;
            // The server method returns null, so this expects the client to hand that back as
            // DBNull.Value.
            Assert.Equal(DBNull.Value, Apply("Ventas", "1;Ana;5\n2;Luis;7", out errorCount));
            Assert.Equal(0, errorCount);
            // Splitting on newline gives an empty first line, which counts as one error, and
            // "3;Eva;5", which is stored.
            Apply("Ventas", "\n3;Eva;5", out errorCount);
            Assert.Equal(1, errorCount);

            // Count 1 keeps only the first stored row.
            Assert.Equal("1;Ana;5", Records("Ventas", 1, "", DBNull.Value, out recsOut));
            Assert.Equal(1, recsOut);
            Assert.Equal("1;Ana;5\n2;Luis;7\n3;Eva;5", Records("Ventas", -1, null, DBNull.Value, out recsOut));
            // The server keeps rows containing the text of the command and of every parameter; ""
            // matches every row, and 5 keeps rows 1 and 3.
            Assert.Equal("1;Ana;5\n3;Eva;5", Records("Ventas", -1, "", 5, out recsOut));
            Assert.Equal("2;Luis;7", Records("Ventas", -1, "Luis", DBNull.Value, out recsOut));

            object parameters = 5;
            server.AS_GetRecords("Ventas", -1, out recsOut, 0, "", ref parameters, ref ownerData);
            Assert.Equal("", parameters);
        }

        [Fact]
        public void ProviderNamesListTheAppliedProviders()
        {
            Login();
            int errorCount;
            Apply("Zona", "norte", out errorCount);
            Apply("Area", "sur", out errorCount);

            // The list can also hold providers from other tests, so only membership is checked,
            // not the whole string.
            string[] names = ((string)server.AS_GetProviderNames()).Split(',');
            Assert.Contains("Area", names);
            Assert.Contains("Zona", names);
        }

        [Fact]
        public void ParamsDataRequestRowRequestAndExecuteWorkOnTheProviderRows()
        {
            Login();
            int errorCount;
            Apply("Stock", "A1;tornillo\nB2;tuerca\nC3;tornillo", out errorCount);

            Assert.Equal(3, server.AS_GetParams("Stock", ref ownerData));
            // DBNull selects all three rows, while "tornillo" keeps only A1 and C3.
            Assert.Equal(3, server.AS_DataRequest("Stock", DBNull.Value));
            Assert.Equal(2, server.AS_DataRequest("Stock", new object[] { "tornillo" }));
            var e = Assert.Throws<COMException>(() => server.AS_DataRequest("Stock", 5));
            Assert.StartsWith("System.InvalidCastException", e.Message);
            // The server returns the first row that starts with the given text.
            Assert.Equal("B2;tuerca", server.AS_RowRequest("Stock", "B2", 0, ref ownerData));

            object parameters = "";
            // Execute removes every row containing the command text and returns the number removed
            // through the ref argument, so 2 come out and 1 row is left.
            server.AS_Execute("Stock", "tornillo", ref parameters, ref ownerData);
            Assert.Equal(2, parameters);
            Assert.Equal(1, server.AS_GetParams("Stock", ref ownerData));
        }

        [Fact]
        public void GenericSendsOneEmptyItemForDBNull()
        {
            Login();
            object dataOut;
            // DBNull is expected to arrive as a single item; the server turns it into text, giving
            // "".
            Assert.Equal(1, server.Generic(DBNull.Value, out dataOut));
            Assert.Equal(new object[] { "" }, dataOut);
        }

        [Fact]
        public void BuscarFechaServidorGivesTheServerDate()
        {
            Login();
            Assert.InRange(server.BuscarFechaServidor(), DateTime.Now.AddMinutes(-1), DateTime.Now.AddMinutes(1));
        }

        [Fact]
        public void SalidasEmpresasAndRmtLeaveTheirRows()
        {
            Login();
            int recsOut;
            server.ActualizarSalidas("NOM01");
            server.AsignaEmpresa(new object[] { "01", "Central" });
            // GenerarRMT returns the number of RMT rows after appending, which the RMT read below
            // must match.
            int rmtRows = server.GenerarRMT(new object[] { "R1", 2 });

            Assert.Contains("NOM01", ((string)Records("Salidas", -1, "", DBNull.Value, out recsOut)).Split('\n'));
            Assert.Contains("01;Central", ((string)Records("Empresas", -1, "", DBNull.Value, out recsOut)).Split('\n'));
            // This must stay the last Records call before the check below, because each call
            // overwrites recsOut.
            Assert.Contains("R1;2", ((string)Records("RMT", -1, "", DBNull.Value, out recsOut)).Split('\n'));
            Assert.Equal(recsOut, rmtRows);
        }

        [Fact]
        public void BuscarPathProgramaArregloGivesThePathOfEachCode()
        {
            Login();
            int errorCount;
            Apply("Programas", "NOM01=C:\\Programas\\nom01.exe", out errorCount);

            object dataOut;
            // Each code is looked up as a "CODE=" prefix in the Programas rows; a code with no row
            // gives "".
            server.BuscarPathProgramaArreglo(new object[] { "NOM01", "XYZ99" }, "", "A", "admin", out dataOut);
            Assert.Equal(new object[] { "C:\\Programas\\nom01.exe", "" }, dataOut);
        }

        [Fact]
        public void EjecutarSQLRunsStatementsWithParametersAndReportsErrors()
        {
            Login();
            object dataOut;
            string error;
            Assert.Equal(0, server.EjecutarSQL(new object[] { "CREATE TABLE Personas (Codigo INTEGER, Nombre TEXT)" }, out dataOut, out error));
            // Items after the SQL text bind to @p1, @p2 and so on. A statement with no result
            // columns returns its affected-row count, here 1.
            Assert.Equal(0, server.EjecutarSQL(new object[] { "INSERT INTO Personas VALUES (@p1, @p2)", 7, "Ana" }, out dataOut, out error));
            Assert.Equal(new object[] { 1 }, dataOut);
            // Each result row comes back as its columns' text joined with ";".
            Assert.Equal(0, server.EjecutarSQL(new object[] { "SELECT Codigo, Nombre FROM Personas WHERE Codigo = @p1", 7 }, out dataOut, out error));
            Assert.Equal(new object[] { "7;Ana" }, dataOut);

            Assert.Equal(1, server.EjecutarSQL(new object[] { "SELEC nada" }, out dataOut, out error));
            // The message is SQLite's own parse error, passed through the error output with return
            // code 1.
            Assert.Contains("syntax error", error);
        }

        [Fact]
        public void GetRecordsAndEjecutarSQLReconnectAndLogInAgainAfterTheServerRestarts()
        {
            Login();
            int errorCount, recsOut;
            Apply("Reconexion", "r1\nr2", out errorCount);

            Restart();
            // The rows applied before the restart are still there because the server keeps them in
            // static fields. The call is expected to succeed without a new Login, so the client
            // must reconnect and log in again itself.
            Assert.Equal("r1\nr2", Records("Reconexion", -1, "", DBNull.Value, out recsOut));

            Restart();
            object dataOut;
            string error;
            Assert.Equal(0, server.EjecutarSQL(new object[] { "SELECT @p1", "uno" }, out dataOut, out error));
            Assert.Equal(new object[] { "uno" }, dataOut);
        }

        [Fact]
        public void DisposeClosesTheChannel()
        {
            Login();
            server.Dispose();
            Assert.Throws<COMException>(() => server.BuscarFechaServidor());
        }
    }
}
