using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using Xunit;

namespace Tests
{
    /// <summary>
    /// Starts the site stand-in on a free port with the pages of stubs/sites and points every
    /// WebRequest of the test run at it.
    /// </summary>
    public sealed class Sites : IDisposable
    {
        private readonly SiteStandIn.SiteStandIn _standIn;

        public Sites()
        {
            TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();

            string folder = AppDomain.CurrentDomain.BaseDirectory;
            while (!Directory.Exists(Path.Combine(folder, "stubs", "sites")))
            {
                folder = Path.GetDirectoryName(folder.TrimEnd(Path.DirectorySeparatorChar));
            }
            _standIn = new SiteStandIn.SiteStandIn(port, Path.Combine(folder, "stubs", "sites"));
            WebRequest.DefaultWebProxy = new WebProxy("http://127.0.0.1:" + port);
        }

        public void Dispose()
        {
            _standIn.Dispose();
        }
    }

    [CollectionDefinition("sites")]
    public class SitesCollection : ICollectionFixture<Sites>
    {
    }
}
