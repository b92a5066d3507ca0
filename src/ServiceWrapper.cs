using System.ServiceModel;

namespace KactusDiscovery
{
    /// <summary>
    /// Channel of contract T to net.tcp://{serverAddress}/{serviceName}, where serverAddress is
    /// the server as host:port; the channel opens with its first call.
    /// </summary>
    public class ServiceWrapper<T>
    {
        public T Channel { get; private set; }

        public ServiceWrapper(string serverAddress, string serviceName)
        {
            NetTcpBinding binding = new NetTcpBinding(SecurityMode.None);
            EndpointAddress address = new EndpointAddress("net.tcp://" + serverAddress + "/" + serviceName);
            Channel = new ChannelFactory<T>(binding, address).CreateChannel();
        }
    }
}
