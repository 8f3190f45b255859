using AppServer;
using System.Net;
using System.Net.Sockets;
using System.ServiceModel;
using Xunit;

namespace KNmTipceBD.Tests
{
    /// <summary>
    /// Each test drives KNmTipce as the COM client does, over net.tcp to the stand-in application
    /// server hosted in this process on a free loopback port.
    /// </summary>
    public class KNmTipceTests
    {
        static readonly string Port = FreePort();
        static readonly ServiceHost Host = AppServerService.Open(Port);

        static string FreePort()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var port = ((IPEndPoint)listener.LocalEndpoint).Port.ToString();
            listener.Stop();
            return port;
        }

        static object[] Login(KNmTipce server, string user, out int result, out string error)
        {
            object data;
            result = server.ProgramLogin(new object[] { user, "secret" }, out data, out error);
            return (object[])data;
        }

        [Fact]
        public void Set_Appserver_BuildsANewChannelOnEachCall()
        {
            var server = new KNmTipce();
            int result;
            string error;
            server.Set_Appserver("localhost", Port);
            var first = Login(server, "ana", out result, out error);
            server.Set_Appserver("localhost", Port);
            var second = Login(server, "ana", out result, out error);

            Assert.NotEqual(first[1], second[1]);
        }

        [Fact]
        public void ProgramLogin_ReturnsTheServersAnswer_AndItsRefusal()
        {
            var server = new KNmTipce();
            int result;
            string error;
            server.Set_Appserver("localhost", Port);

            var data = Login(server, "ana", out result, out error);
            Assert.Equal(0, result);
            Assert.Equal("ana", data[0]);
            Assert.Equal("", error);

            Login(server, "", out result, out error);
            Assert.Equal(1, result);
            Assert.Equal("The user is empty", error);
        }
    }
}
