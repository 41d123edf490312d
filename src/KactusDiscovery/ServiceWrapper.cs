using System.ServiceModel;

namespace KactusDiscovery
{
    /// <summary>
    /// Opens the client side of the WCF contract T on the application server valueA (host name)
    /// at port valueB, with the address net.tcp://{valueA}:{valueB}/{contract name}.
    /// </summary>
    public class ServiceWrapper<T>
    {
        public T Channel { get; private set; }

        public ServiceWrapper(string valueA, string valueB)
        {
            // The contract requires a session, so the binding must be sessionful. Windows
            // security does not exist under Mono.
            var binding = new NetTcpBinding(SecurityMode.None);
            var address = new EndpointAddress("net.tcp://" + valueA + ":" + valueB + "/" + typeof(T).Name);
            Channel = new ChannelFactory<T>(binding, address).CreateChannel();
        }
    }
}
