using System.ServiceModel;

namespace KactusDiscovery
{
    /// <summary>
    /// Opens a channel of contract T to the application server at net.tcp://valueA:valueB/KNmTipceWCF,
    /// where valueA is the server's host and valueB its TCP port. net.tcp carries the sessions that
    /// the contract requires; the binding has no security, as Windows security is not there under Mono.
    /// </summary>
    public class ServiceWrapper<T>
    {
        public T Channel { get; private set; }

        public ServiceWrapper(string valueA, string valueB)
        {
            var factory = new ChannelFactory<T>(new NetTcpBinding(SecurityMode.None), new EndpointAddress("net.tcp://" + valueA + ":" + valueB + "/KNmTipceWCF"));
            Channel = factory.CreateChannel();
        }
    }
}
