using System.ServiceModel;

namespace KactusDiscovery
{
    /// <summary>
    /// Builds the WCF channel to the application server. The contract requires a session, so the
    /// channel goes over net.tcp, which carries one, with no transport security.
    /// </summary>
    public class ServiceWrapper<T>
    {
        /// <summary>
        /// valueA is the host name or address of the application server and valueB its port.
        /// </summary>
        public ServiceWrapper(string valueA, string valueB)
        {
            ChannelFactory<T> factory = new ChannelFactory<T>(new NetTcpBinding(SecurityMode.None), new EndpointAddress("net.tcp://" + valueA + ":" + valueB + "/"));
            Channel = factory.CreateChannel();
        }

        /// <summary>
        /// The channel that the factory created for this address.
        /// </summary>
        public T Channel { get; private set; }
    }
}
