using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using Gateway;
using ZENSALIX_DataLayer;

namespace ZalsaTix.Tests
{
    /// <summary>
    /// A temporary ZENSALIX database, named by ConnectionStrings__DatabaseConnection as the
    /// programs read it, with its tables made through DatabaseContext.
    /// </summary>
    public sealed class TempDatabase : IDisposable
    {
        private readonly string _path = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".db");

        public TempDatabase()
        {
            Environment.SetEnvironmentVariable("ConnectionStrings__DatabaseConnection", $"Data Source={_path};Pooling=False");
            using var context = new DatabaseContext();
            context.Database.EnsureCreated();
        }

        public void Dispose() => File.Delete(_path);
    }

    public static class TestGateway
    {
        /// <summary>
        /// Starts the gateway stand-in on a free loopback port; url is its DoWebTrans address.
        /// </summary>
        public static HttpListener Start(out string url)
        {
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            url = $"http://127.0.0.1:{port}/apis/servlet/DoWebTrans";
            return GatewayStandIn.Start($"http://127.0.0.1:{port}/", "<WORKING_KEY>");
        }
    }
}
