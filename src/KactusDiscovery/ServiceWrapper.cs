using System.ServiceModel;

namespace KactusDiscovery
{
    /// <summary>
    /// Builds the WCF channel to the application server. The contract requires a session, so the
    /// channel goes over net.tcp, which carries one, with no transport security.
    /// </summary>
    public class ServiceWrapper<T>
    {
        public ServiceWrapper(string host, string port)
        {
            ChannelFactory<T> factory = new ChannelFactory<T>(new NetTcpBinding(SecurityMode.None), new EndpointAddress("net.tcp://" + host + ":" + port + "/"));
            Channel = factory.CreateChannel();
        }

        /// <summary>
        /// The channel that the factory created for this address.
        /// </summary>
        public T Channel { get; private set; }
    }
}
