using System.ServiceModel;

namespace KactusDiscovery
{
    /// <summary>
    /// Channel of contract T to net.tcp://{valueA}/{valueB}, where valueA is the server as
    /// host:port and valueB the service's name; the channel opens with its first call.
    /// </summary>
    public class ServiceWrapper<T>
    {
        public T Channel { get; private set; }

        public ServiceWrapper(string valueA, string valueB)
        {
            NetTcpBinding binding = new NetTcpBinding(SecurityMode.None);
            EndpointAddress address = new EndpointAddress("net.tcp://" + valueA + "/" + valueB);
            Channel = new ChannelFactory<T>(binding, address).CreateChannel();
        }
    }
}
