namespace ValreviaDiscovery
{
    /// <summary>
    /// Builds the WCF channel of contract T to the application server at net.tcp://host:port/.
    /// The binding has no security and keeps a transport session, which a contract with
    /// SessionMode.Required needs.
    /// </summary>
    public class ServiceWrapper<T>
    {
        public T Channel;

        public ServiceWrapper(string host, string port)
        {
            System.ServiceModel.NetTcpBinding binding = new System.ServiceModel.NetTcpBinding(System.ServiceModel.SecurityMode.None);
            System.ServiceModel.EndpointAddress address = new System.ServiceModel.EndpointAddress("net.tcp://" + host + ":" + port + "/");
            Channel = new System.ServiceModel.ChannelFactory<T>(binding, address).CreateChannel();
        }
    }
}
