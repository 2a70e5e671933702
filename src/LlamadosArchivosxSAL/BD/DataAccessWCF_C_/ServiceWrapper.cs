using System; using System.ServiceModel;

namespace KactusDiscovery
{
    public class ServiceWrapper<T>
    {
        public T Channel;

        public ServiceWrapper(String servidor, String puerto)
        {
            // The service name is the contract's type name without its first letter, so
            // IKGnMarcoWCF gives KGnMarcoWCF.
            String servicio = typeof(T).Name.Substring(1);
            NetTcpBinding binding = new NetTcpBinding(SecurityMode.None);
            Channel = new ChannelFactory<T>(binding, new EndpointAddress("net.tcp://" + servidor + ":" + puerto + "/" + servicio)).CreateChannel();
        }
    }
}
