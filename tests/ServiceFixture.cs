using System;
using System.Diagnostics;
using System.IO;
using System.Net.Sockets;
using System.ServiceModel;
using System.Threading;
using Xunit;

namespace DorvoFen.Tests
{
    /// <summary>
    /// Starts the service as the README does, on a new database, and hands out WCF clients.
    /// </summary>
    public class ServiceFixture : IDisposable
    {
        public static readonly string Repo = Path.GetFullPath(Path.Combine(Path.GetDirectoryName(typeof(ServiceFixture).Assembly.Location), "../../../.."));
        private readonly Process host;

        public ServiceFixture()
        {
            Directory.CreateDirectory(Path.Combine(Repo, "run"));
            Run("bash", "db/create.sh run/callbiz.db");
            host = Process.Start(new ProcessStartInfo("bash", "start.sh") { WorkingDirectory = Repo, UseShellExecute = false });
            for (int i = 0; i < 240 && !Listening(); i++)
            {
                Thread.Sleep(500);
            }
        }

        public static void Run(string program, string arguments)
        {
            Process.Start(new ProcessStartInfo(program, arguments) { WorkingDirectory = Repo, UseShellExecute = false }).WaitForExit();
        }

        private static bool Listening()
        {
            try
            {
                using (new TcpClient("127.0.0.1", 8731))
                {
                    return true;
                }
            }
            catch (SocketException)
            {
                return false;
            }
        }

        public ICBInternalService Client()
        {
            BasicHttpBinding binding = new BasicHttpBinding { MaxReceivedMessageSize = int.MaxValue };
            binding.ReaderQuotas.MaxStringContentLength = int.MaxValue;
            return new ChannelFactory<ICBInternalService>(binding, new EndpointAddress("http://127.0.0.1:8731/CBInternalService")).CreateChannel();
        }

        public void Dispose()
        {
            if (!host.HasExited)
            {
                host.Kill();
            }
        }
    }

    [CollectionDefinition("service")]
    public class ServiceCollection : ICollectionFixture<ServiceFixture>
    {
    }
}
