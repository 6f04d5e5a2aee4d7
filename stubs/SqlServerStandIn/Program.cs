// Stand-in for SQL Server's network side (TDS) that hands every call to PostgreSQL;
// used because SQL Server cannot be had here.
// Program.cs: settings and the listener; one thread per client connection.
using System;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace SqlServerStandIn
{
    static class Program
    {
        static int Main(string[] args)
        {
            Encoding.RegisterProvider(CodePagesEncodingProvider.Instance);
            int port = int.Parse(Environment.GetEnvironmentVariable("STANDIN_PORT") ?? "14330");
            for (int i = 0; i + 1 < args.Length; i++)
                if (args[i] == "--port") port = int.Parse(args[i + 1]);
            string pgHost = Environment.GetEnvironmentVariable("PGHOST") ?? "127.0.0.1";
            int pgPort = int.Parse(Environment.GetEnvironmentVariable("PGPORT") ?? "5432");

            var listener = new TcpListener(IPAddress.Loopback, port);
            listener.Start();
            Console.WriteLine($"SqlServerStandIn listening on 127.0.0.1:{port}, PostgreSQL at {pgHost}:{pgPort}");
            while (true)
            {
                var client = listener.AcceptTcpClient();
                client.NoDelay = true;
                new Thread(() => new Session(client.GetStream(), pgHost, pgPort).Run()) { IsBackground = true }.Start();
            }
        }
    }
}
