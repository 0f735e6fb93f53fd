// Stand-in for the application server, which is another program that can't be had here. It hosts
// AppServerService on the binding and address that ValreviaDiscovery.ServiceWrapper builds, so that
// KNmProav's code can run.
using System;

namespace AppServer
{
    public static class Program
    {
        /// <summary>
        /// Opens the service on net.tcp://localhost:port/. Main and the tests both start it here.
        /// </summary>
        public static System.ServiceModel.ServiceHost Iniciar(int port)
        {
            string address = "net.tcp://localhost:" + port + "/";
            System.ServiceModel.ServiceHost host = new System.ServiceModel.ServiceHost(typeof(AppServerService));
            host.AddServiceEndpoint(typeof(KNmProavBD.ServiceReference.IAppServerService), new System.ServiceModel.NetTcpBinding(System.ServiceModel.SecurityMode.None), address);
            host.Open();
            Console.WriteLine("AppServer escuchando en " + address);
            return host;
        }

        public static void Main(string[] args)
        {
            Iniciar(int.Parse(args[0]));
            System.Threading.Thread.Sleep(System.Threading.Timeout.Infinite);
        }
    }
}
