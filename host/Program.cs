using System;
using System.ServiceModel;
using System.Threading;

namespace DorvoFen.Host
{
    /// <summary>
    /// The start of the service: a ServiceHost for CBInternalService with the endpoint and the
    /// address of its configuration.
    /// </summary>
    public static class Program
    {
        public static void Main()
        {
            ServiceHost host = new ServiceHost(typeof(CBInternalService));
            // As under IIS, where a binding without sessions gets a new service object for each call.
            host.Description.Behaviors.Find<ServiceBehaviorAttribute>().InstanceContextMode = InstanceContextMode.PerCall;
            host.Open();
            Console.WriteLine("CBInternalService is listening on " + host.BaseAddresses[0]);
            Thread.Sleep(Timeout.Infinite);
        }
    }
}
