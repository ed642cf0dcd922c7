// Stand-in for ServiceWrapper<T> of the maker's KactusDiscovery library (not to be had): opens a
// session channel of contract T to net.tcp://{valueA}:{valueB}/{T's name} with a real ChannelFactory.
using System.ServiceModel;

namespace KactusDiscovery
{
    public class ServiceWrapper<T>
    {
        public T Channel { get; private set; }

        public ServiceWrapper(string valueA, string valueB)
        {
            var factory = new ChannelFactory<T>(new NetTcpBinding(SecurityMode.None),
                string.Format("net.tcp://{0}:{1}/{2}", valueA, valueB, typeof(T).Name));
            KnownTypesOperationBehavior.Aplicar(factory.Endpoint.Contract);
            this.Channel = factory.CreateChannel();
        }
    }
}
