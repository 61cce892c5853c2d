using System.ServiceModel;

namespace KactusDiscovery
{
    /// <summary>
    /// Opens the client channel of service contract T on the application server, at
    /// net.tcp://server:port/Name, where Name is T's type name without its leading I.
    /// </summary>
    public class ServiceWrapper<T>
    {
        public T Channel { get; private set; }

        public ServiceWrapper(string server, string port)
        {
            string address = "net.tcp://" + server + ":" + port + "/" + typeof(T).Name.Substring(1);
            Channel = new ChannelFactory<T>(new NetTcpBinding(SecurityMode.None), new EndpointAddress(address)).CreateChannel();
        }
    }
}
