using System.ServiceModel;

namespace KactusDiscovery
{
    /// <summary>
    /// Opens a channel of contract T to the application server at net.tcp://host:port/KNmTipceWCF,
    /// where port is its TCP port. net.tcp carries the sessions that the contract requires; the
    /// binding has no security, as Windows security is not there under Mono.
    /// </summary>
    public class ServiceWrapper<T>
    {
        public T Channel { get; private set; }

        public ServiceWrapper(string host, string port)
        {
            var factory = new ChannelFactory<T>(new NetTcpBinding(SecurityMode.None), new EndpointAddress("net.tcp://" + host + ":" + port + "/KNmTipceWCF"));
            Channel = factory.CreateChannel();
        }
    }
}
