using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;

namespace TeltaTia.Tests
{
    /// <summary>
    /// Starts the SQL Server stand-in (stubs/SqlServer) on a free loopback port with a data file
    /// of its own, and stops it on Dispose.
    /// </summary>
    public sealed class SqlServerFixture : IDisposable
    {
        private readonly Process process;

        public int Port { get; private set; }

        public string DataFile { get; private set; }

        public string ConnectionString
        {
            get { return string.Format("Data Source=127.0.0.1,{0};Initial Catalog=Repository;User ID=sa;Password=x", Port); }
        }

        public SqlServerFixture()
        {
            TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            Port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();

            DataFile = Path.Combine(TestEnvironment.Root, "repository-" + Guid.NewGuid().ToString("N") + ".xml");
            string server = Path.Combine(Path.GetDirectoryName(typeof(SqlServerFixture).Assembly.Location), "SqlServer.exe");
            process = Process.Start(new ProcessStartInfo("mono", string.Format("\"{0}\" {1} \"{2}\"", server, Port, DataFile)) { UseShellExecute = false });

            for (int i = 0; i < 100; i++)
            {
                try
                {
                    using (TcpClient client = new TcpClient())
                    {
                        client.Connect(IPAddress.Loopback, Port);
                        return;
                    }
                }
                catch (SocketException)
                {
                    Thread.Sleep(100);
                }
            }
            throw new TimeoutException("The SQL Server stand-in did not start.");
        }

        public void Dispose()
        {
            if (!process.HasExited)
                process.Kill();
            process.WaitForExit(5000);
            process.Dispose();
            // A later fixture may get the same port: no pooled connection to this server may
            // outlive it.
            System.Data.SqlClient.SqlConnection.ClearAllPools();
        }
    }
}
