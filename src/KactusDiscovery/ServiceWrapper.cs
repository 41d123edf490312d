using System.ServiceModel;

namespace KactusDiscovery
{
    /// <summary>
    /// Opens the client side of the WCF contract T on the application server at host and port,
    /// with the address net.tcp://{host}:{port}/{contract name}.
    /// </summary>
    public class ServiceWrapper<T>
    {
        public T Channel { get; private set; }

        public ServiceWrapper(string host, string port)
        {
            // The contract requires a session, so the binding must be sessionful. Windows
            // security does not exist under Mono.
            var binding = new NetTcpBinding(SecurityMode.None);
            var address = new EndpointAddress("net.tcp://" + host + ":" + port + "/" + typeof(T).Name);
            Channel = new ChannelFactory<T>(binding, address).CreateChannel();
        }
    }
}
