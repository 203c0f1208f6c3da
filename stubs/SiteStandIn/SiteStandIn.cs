// Stand-in for the listing sites, which can't be reached from here: an HTTP proxy on HttpListener that answers http://HOST/PATH?QUERY with the file HOST/PATH?QUERY of a folder of pages.
using System;
using System.IO;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;

namespace SiteStandIn
{
    /// <summary>
    /// Serves stubs/sites to clients whose HTTP proxy is set to it. A path ending in / means
    /// index.html; a page is sent in the charset that its own meta tag names; no file gives 404.
    /// </summary>
    public class SiteStandIn : IDisposable
    {
        private readonly HttpListener _listener = new HttpListener();
        private readonly string _folder;

        public SiteStandIn(int port, string folder)
        {
            _folder = folder;
            _listener.Prefixes.Add("http://*:" + port + "/");
            _listener.Start();
            new Thread(Listen) { IsBackground = true }.Start();
        }

        public static void Main(string[] args)
        {
            using (new SiteStandIn(int.Parse(args[0]), args.Length > 1 ? args[1] : Path.Combine("stubs", "sites")))
            {
                Console.WriteLine("Site stand-in on port {0}; set http_proxy=http://127.0.0.1:{0}", args[0]);
                Thread.Sleep(Timeout.Infinite);
            }
        }

        public void Dispose()
        {
            _listener.Close();
        }

        private void Listen()
        {
            while (true)
            {
                HttpListenerContext context;
                try
                {
                    context = _listener.GetContext();
                }
                catch (Exception)
                {
                    return;
                }
                // One request a connection, said in Proxy-Connection too: Mono's client, talking to a proxy, heeds
                // only that header, and would send its next request down a connection that the listener ends.
                context.Response.KeepAlive = false;
                context.Response.Headers["Proxy-Connection"] = "close";
                Serve(context.Request, context.Response);
                context.Response.Close();
            }
        }

        private void Serve(HttpListenerRequest request, HttpListenerResponse response)
        {
            Uri url = new Uri(request.RawUrl, UriKind.RelativeOrAbsolute);
            if (!url.IsAbsoluteUri)
            {
                url = new Uri("http://" + request.UserHostName + request.RawUrl);
            }
            string path = Uri.UnescapeDataString(url.AbsolutePath);
            string file = Path.Combine(_folder, url.Host, path.Substring(1) + (path.EndsWith("/") ? "index.html" : string.Empty))
                + Uri.UnescapeDataString(url.Query);
            if (!File.Exists(file))
            {
                response.StatusCode = 404;
                return;
            }
            string page = File.ReadAllText(file, Encoding.UTF8);
            Match charset = Regex.Match(page, @"<meta[^>]*charset=""?([\w-]+)", RegexOptions.IgnoreCase);
            Encoding encoding = charset.Success ? Encoding.GetEncoding(charset.Groups[1].Value) : Encoding.UTF8;
            byte[] body = encoding.GetBytes(page);
            response.ContentType = "text/html; charset=" + encoding.WebName;
            response.ContentLength64 = body.Length;
            response.OutputStream.Write(body, 0, body.Length);
        }
    }
}
