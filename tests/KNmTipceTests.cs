/*
 * These tests host one in-process AppServerService on a loopback port and drive KNmTipce against
 * it. Each test creates its own KNmTipce, points it at that port with Set_Appserver, logs in,
 * calls one member and compares the result with what the in-memory server computes for it. Each
 * test uses its own provider name because the server's tables are static and shared by every
 * session. One test opens a second host on another port so it can abort it without disturbing the
 * shared one.
 */
using AppServer;
using System;
using System.Net;
using System.Net.Sockets;
using System.Runtime.InteropServices;
using System.ServiceModel;
using System.Text;
using Xunit;

namespace KNmTipceBD.Tests
{
    /// <summary>
    /// Each test drives KNmTipce as the COM client does, over net.tcp to the stand-in application
    /// server hosted in this process on a free loopback port.
    /// </summary>
    public class KNmTipceTests
    {
        /// <summary>
        /// Reading Port in a test runs the static initializers in textual order, so Port is set
        /// before Host opens on it, and the host is listening before any test connects.
        /// </summary>
        static readonly string Port = FreePort();
        static readonly ServiceHost Host = AppServerService.Open(Port);

        /// <summary>
        /// Binding to port 0 lets the operating system pick a free port. The listener is stopped
        /// before returning so the service host can bind that port.
        /// </summary>
        static string FreePort()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var port = ((IPEndPoint)listener.LocalEndpoint).Port.ToString();
            listener.Stop();
            return port;
        }

        /// <summary>
        /// The fixed password is sent but the server ignores it. On success the out data is {user,
        /// session id}; on a refusal it is null, so the cast returns null.
        /// </summary>
        static object[] Login(KNmTipce server, string user, out int result, out string error)
        {
            object data;
            result = server.ProgramLogin(new object[] { user, "secret" }, out data, out error);
            return (object[])data;
        }

        /// <summary>
        /// Takes the port as an argument so the dropped-session test can connect to its own host.
        /// The login result is not checked here.
        /// </summary>
        static KNmTipce Connect(string port)
        {
            var server = new KNmTipce();
            int result;
            string error;
            server.Set_Appserver("localhost", port);
            Login(server, "ana", out result, out error);
            return server;
        }

        /// <summary>
        /// Connects and applies the rows to a provider that only the calling test uses.
        /// </summary>
        static KNmTipce WithRows(string provider, params string[] rows)
        {
            var server = Connect(Port);
            int errors;
            object owner = null;
            // The rows are joined without a trailing newline. The server splits on '\n' and drops
            // empty entries, so the last row is stored either way.
            server.AS_ApplyUpdates(provider, Encoding.UTF8.GetBytes(string.Join("\n", rows)), 0, out errors, ref owner);
            return server;
        }

        /// <summary>
        /// Count -1 skips the server's Take, so every matching row comes back.
        /// </summary>
        static string Read(KNmTipce server, string provider, object parameters, out int records)
        {
            object owner = "od";
            var packet = server.AS_GetRecords(provider, -1, out records, 0, null, ref parameters, ref owner);
            // Whatever Params was sent, it is expected back as an empty string, and OwnerData is
            // expected back unchanged.
            Assert.Equal("", parameters);
            Assert.Equal("od", owner);
            return Encoding.UTF8.GetString((byte[])packet);
        }

        [Fact]
        public void Set_Appserver_BuildsANewChannelOnEachCall()
        {
            using var server = new KNmTipce();
            int result;
            string error;
            server.Set_Appserver("localhost", Port);
            var first = Login(server, "ana", out result, out error);
            server.Set_Appserver("localhost", Port);
            var second = Login(server, "ana", out result, out error);

            // The second item of the login answer is the server's session id. Different ids show
            // that the second Set_Appserver opened a new session rather than reusing the first.
            Assert.NotEqual(first[1], second[1]);
        }

        [Fact]
        public void ProgramLogin_ReturnsTheServersAnswer_AndItsRefusal()
        {
            using var server = new KNmTipce();
            int result;
            string error;
            server.Set_Appserver("localhost", Port);

            var data = Login(server, "ana", out result, out error);
            Assert.Equal(0, result);
            Assert.Equal("ana", data[0]);
            Assert.Equal("", error);

            // An empty user makes the server return 1 with its message. The out data is null on
            // that path.
            Login(server, "", out result, out error);
            Assert.Equal(1, result);
            Assert.Equal("The user is empty", error);
        }

        [Fact]
        public void AS_GetRecords_ReturnsTheMatchingRows()
        {
            using var server = WithRows("Read", "1;Ana;Ventas", "2;Luis;Ventas", "3;Eva;Sistemas");
            int records;

            // The server keeps rows that contain every non-empty string parameter. Row 1 lacks
            // "Luis" and row 3 lacks both words, so only "2;Luis;Ventas" is returned, with a "\n"
            // after it.
            Assert.Equal("2;Luis;Ventas\n", Read(server, "Read", new object[] { "Ventas", "Luis" }, out records));
            Assert.Equal(1, records);
        }

        [Fact]
        public void AS_GetRecords_WrapsDBNullAndScalarParams()
        {
            using var server = WithRows("Shapes", "1;Ana;Ventas", "2;Luis;Ventas", "3;Eva;Sistemas");
            int records;

            // The count is 3 only if DBNull reaches the server as an array with no non-empty
            // string, since All over no words is true for every row. The count is 2 only if the
            // scalar "Ventas" is sent as a one-item array.
            Read(server, "Shapes", DBNull.Value, out records);
            Assert.Equal(3, records);
            Read(server, "Shapes", "Ventas", out records);
            Assert.Equal(2, records);
        }

        [Fact]
        public void AS_ApplyUpdates_SendsTheDelta_AndANullResultComesBackAsDBNull()
        {
            using var server = Connect(Port);
            int errors = -1;
            object owner = null;

            // The server returns null, which is expected to come back as DBNull. errors starts at
            // -1, so the assert of 0 shows the out value was passed back.
            var result = server.AS_ApplyUpdates("Apply", Encoding.UTF8.GetBytes("1;Ana\n2;Luis\n"), 0, out errors, ref owner);
            Assert.Equal(DBNull.Value, result);
            Assert.Equal(0, errors);
            // The server's AS_GetParams returns the row count. The trailing newline gives no third
            // row.
            Assert.Equal(2, server.AS_GetParams("Apply", ref owner));
        }

        [Fact]
        public void AS_GetProviderNames_ReturnsTheServersProviders()
        {
            using var server = WithRows("Names", "1;Ana");

            // Contains is used rather than Equal because other tests add their own providers to
            // the shared table.
            Assert.Contains("Names", ((string)server.AS_GetProviderNames()).Split(','));
        }

        [Fact]
        public void AS_GetParams_ReturnsTheServersAnswer()
        {
            using var server = WithRows("Params", "1;Ana", "2;Luis");
            object owner = "od";

            Assert.Equal(2, server.AS_GetParams("Params", ref owner));
            Assert.Equal("od", owner);
        }

        [Fact]
        public void AS_DataRequest_SendsTheArray_AndDBNullAsAnEmptyItem()
        {
            using var server = WithRows("Data", "1;Ana;Ventas", "2;Luis;Ventas", "3;Eva;Sistemas");

            // Two of the three rows contain "Ventas". DBNull is expected to arrive as an empty
            // item, and the server drops empty strings, so all 3 rows match.
            Assert.Equal(2, server.AS_DataRequest("Data", new object[] { "Ventas" }));
            Assert.Equal(3, server.AS_DataRequest("Data", DBNull.Value));
        }

        [Fact]
        public void AS_RowRequest_ReturnsTheServersRow()
        {
            using var server = WithRows("Row", "1;Ana", "2;Luis");
            object owner = "od";

            // The server returns the first row that starts with the given text.
            Assert.Equal("2;Luis", server.AS_RowRequest("Row", "2;", 0, ref owner));
            Assert.Equal("od", owner);
        }

        [Fact]
        public void AS_Execute_SendsTheCommand_AndParamsComesBack()
        {
            using var server = WithRows("Execute", "1;Ana", "2;Luis", "3;Luisa");
            object parameters = null, owner = null;

            // The server removes every row containing "Luis", which matches both "2;Luis" and
            // "3;Luisa". It returns that count of 2 through Params, leaving 1 row.
            server.AS_Execute("Execute", "Luis", ref parameters, ref owner);
            Assert.Equal(2, parameters);
            Assert.Equal(1, server.AS_GetParams("Execute", ref owner));
        }

        [Fact]
        public void Generic_ReturnsTheResultAndOutArray_AndSendsDBNullAsAnEmptyItem()
        {
            using var server = Connect(Port);
            object data;

            // The server echoes the input array and returns its length. DBNull is expected to be
            // sent as { "" }, which gives length 1.
            Assert.Equal(2, server.Generic(new object[] { "a", 5 }, out data));
            Assert.Equal(new object[] { "a", 5 }, data);
            Assert.Equal(1, server.Generic(DBNull.Value, out data));
            Assert.Equal(new object[] { "" }, data);
        }

        [Fact]
        public void BuscarFechaServidor_ReturnsTheServersClock()
        {
            using var server = Connect(Port);

            // The server runs in this process, so both clocks are the same; the one-minute window
            // only allows for the call's time.
            Assert.InRange(server.BuscarFechaServidor(), DateTime.Now.AddMinutes(-1), DateTime.Now.AddMinutes(1));
        }

        [Fact]
        public void ActualizarSalidas_SendsTheProgramCode()
        {
            using var server = Connect(Port);

            server.ActualizarSalidas("NOM001");
            // The server throws a FaultException for an empty code. The test expects it as a
            // COMException that carries the fault's text.
            Assert.Contains("Empty program code", Assert.Throws<COMException>(() => server.ActualizarSalidas("")).Message);
        }

        [Fact]
        public void BuscarPathProgramaArreglo_ReturnsTheServersPaths()
        {
            using var server = Connect(Port);
            object data;

            server.BuscarPathProgramaArreglo(new object[] { "NOM001", "CON002" }, "/e", "A", "ana", out data);
            // The server appends ".exe " and the parameter text to each program code.
            Assert.Equal(new object[] { "NOM001.exe /e", "CON002.exe /e" }, data);
        }

        [Fact]
        public void GenerarRMT_ReturnsTheServersResult()
        {
            using var server = Connect(Port);

            Assert.Equal(3, server.GenerarRMT(new object[] { "a", "b", "c" }));
        }

        [Fact]
        public void AsignaEmpresa_HoldsForTheSession()
        {
            using var server = Connect(Port);
            object data;
            string error;

            // The server keeps one service instance per session, so the company set here is the
            // one EjecutarSQL returns as its second item on the same connection.
            server.AsignaEmpresa(new object[] { "E01" });
            server.EjecutarSQL(new object[] { "SELECT 1" }, out data, out error);
            Assert.Equal("E01", ((object[])data)[1]);
        }

        [Fact]
        public void EjecutarSQL_ReturnsTheResultOutArrayAndErrorText()
        {
            using var server = Connect(Port);
            object data;
            string error;

            Assert.Equal(0, server.EjecutarSQL(new object[] { "SELECT 1" }, out data, out error));
            Assert.Equal("SELECT 1", ((object[])data)[0]);
            Assert.Equal("", error);
            // Empty SQL text makes the server return 1 and its message.
            Assert.Equal(1, server.EjecutarSQL(new object[] { "" }, out data, out error));
            Assert.Equal("The SQL text is empty", error);
        }

        [Fact]
        public void ServerFaults_BecomeCOMExceptionsWithTheFaultsText()
        {
            using var server = Connect(Port);
            int records;
            object parameters = DBNull.Value, owner = null;

            // The "Missing" provider is never created, so AS_GetRecords faults. AS_Execute faults
            // on the empty command text before it looks at the provider.
            Assert.Contains("Unknown provider", Assert.Throws<COMException>(() => server.AS_GetRecords("Missing", -1, out records, 0, "", ref parameters, ref owner)).Message);
            Assert.Contains("Empty command text", Assert.Throws<COMException>(() => server.AS_Execute("Missing", "", ref parameters, ref owner)).Message);
        }

        [Fact]
        public void ADroppedSession_GivesTheSessionExpiredText_AndDisposeStillReleases()
        {
            // This test uses its own host so that aborting it leaves the shared Host running for
            // the other tests.
            var port = FreePort();
            var host = AppServerService.Open(port);
            var server = Connect(port);
            // This connection is made and logged in before the abort; its later login is expected
            // to fail with the same session text as an ordinary call.
            using var loggingIn = Connect(port);
            host.Abort();
            int result;
            string error;

            Assert.Contains("ingrese nuevamente", Assert.Throws<COMException>(() => server.BuscarFechaServidor()).Message);
            Assert.Contains("ingrese nuevamente", Assert.Throws<COMException>(() => Login(loggingIn, "ana", out result, out error)).Message);
            // This Dispose comes after the host is gone, and the test expects it not to throw.
            server.Dispose();
        }

        [Fact]
        public void CallsBeforeSet_Appserver_AndInputsThatAreNoArrays_GiveCOMExceptions()
        {
            using var server = new KNmTipce();
            object data;

            // No channel exists yet, so the call is expected to fail as a COMException.
            Assert.Throws<COMException>(() => server.AS_GetProviderNames());
            server.Set_Appserver("localhost", Port);
            // A scalar is rejected for these array inputs, unlike AS_GetRecords, which accepts
            // one. DBNull is also rejected by GenerarRMT, although Generic accepts it.
            Assert.Throws<COMException>(() => server.AS_DataRequest("Data", "Ventas"));
            Assert.Throws<COMException>(() => server.Generic("a", out data));
            Assert.Throws<COMException>(() => server.GenerarRMT(DBNull.Value));
        }

        [Fact]
        public void Dispose_ClosesTheChannel()
        {
            var server = Connect(Port);

            server.Dispose();
            // After Dispose the call is expected to fail as a COMException whose message names
            // ObjectDisposedException.
            Assert.Contains("ObjectDisposedException", Assert.Throws<COMException>(() => server.AS_GetProviderNames()).Message);
        }
    }
}
