using System;
using System.Data.SQLite;
using System.Diagnostics;
using System.IO;
using System.Net.Sockets;
using System.ServiceModel;
using System.Threading;
using Xunit;

namespace DorvoFen.Tests
{
    /// <summary>
    /// Starts the service as the README does, on a new database, and hands out WCF clients. One
    /// test run at a time holds the machine's service ports: a run waits for the lock folder. It
    /// stops only what it started: its host and the stand-in server whose id start.sh wrote.
    /// </summary>
    public class ServiceFixture : IDisposable
    {
        public static readonly string Repo = Path.GetFullPath(Path.Combine(Path.GetDirectoryName(typeof(ServiceFixture).Assembly.Location), "../../../.."));
        private static readonly string Lock = Path.Combine(Path.GetTempPath(), "cbinternalservice-tests.lock");
        private readonly Process host;

        public ServiceFixture()
        {
            while (Run("mkdir", Lock) != 0)
            {
                if (Directory.GetCreationTime(Lock) < DateTime.Now.AddMinutes(-20))
                {
                    Directory.Delete(Lock);
                }
                Thread.Sleep(1000);
            }
            // A test reads the service's message queues through the same provider as the host.
            Environment.SetEnvironmentVariable("MONO_MESSAGING_PROVIDER", "Mono.Messaging.RabbitMQ.RabbitMQMessagingProvider,Mono.Messaging.RabbitMQ");
            Directory.CreateDirectory(Path.Combine(Repo, "run"));
            Run("rm", "-rf run/standin run/standin.pid run/sms run/files");
            Run("bash", "db/create.sh run/callbiz.db");
            host = Process.Start(new ProcessStartInfo("bash", "start.sh") { WorkingDirectory = Repo, UseShellExecute = false });
            for (int i = 0; i < 240 && !Listening(); i++)
            {
                Thread.Sleep(500);
            }
        }

        public static int Run(string program, string arguments)
        {
            using (Process process = Process.Start(new ProcessStartInfo(program, arguments) { WorkingDirectory = Repo, UseShellExecute = false, RedirectStandardError = true }))
            {
                process.StandardError.ReadToEnd();
                process.WaitForExit();
                return process.ExitCode;
            }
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

        /// <summary>
        /// Runs SQL on the service's database, with the values as @p0, @p1...; seeds the rows that
        /// no operation creates. Returns the first column of the first row, if any.
        /// </summary>
        public object Sql(string sql, params object[] values)
        {
            using (SQLiteConnection connection = new SQLiteConnection("Data Source=" + Path.Combine(Repo, "run/callbiz.db")))
            using (SQLiteCommand command = new SQLiteCommand(sql, connection))
            {
                connection.Open();
                for (int i = 0; i < values.Length; i++)
                {
                    command.Parameters.AddWithValue("@p" + i, values[i] ?? DBNull.Value);
                }
                return command.ExecuteScalar();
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
            string standIn = Path.Combine(Repo, "run/standin.pid");
            if (File.Exists(standIn))
            {
                Run("kill", File.ReadAllText(standIn).Trim());
            }
            Directory.Delete(Lock);
        }
    }

    [CollectionDefinition("service")]
    public class ServiceCollection : ICollectionFixture<ServiceFixture>
    {
    }
}
