/*
 * Holds one detail page for the site parsers: its URL, its raw HTML, the same HTML parsed into an
 * HtmlDocument, and whether it came from a browser. The spider path downloads the page, and the
 * browser path reads the shown document. Both feed the private constructor, so Html and
 * HtmlDocument always describe the same text.
 */
using System.IO;
using System.Net;
using System.Text;
using System.Windows.Forms;
using HtmlDocument = Openlab.Utils.Html.HtmlDocument;

namespace HouseClient
{
    /// <summary>
    /// A detail page to parse: downloaded by a spider, or shown in a browser.
    /// </summary>
    public class CollectContext
    {
        public CollectContext(RemindHouseInfo info, Encoding encoding)
            : this(info.PageURL, Download(info.PageURL, encoding), false)
        {
        }

        /// <summary>
        /// browser.Url must already be set, i.e. a page has been navigated to.
        /// </summary>
        public CollectContext(WebBrowser browser, Encoding encoding)
            : this(browser.Url.ToString(), ReadDocument(browser, encoding), true)
        {
        }

        private CollectContext(string pageUrl, string html, bool isBrowser)
        {
            PageUrl = pageUrl;
            Html = html;
            HtmlDocument = HtmlDocument.Create(html);
            IsBrowser = isBrowser;
        }

        public string PageUrl { get; private set; }

        public string Html { get; private set; }

        public HtmlDocument HtmlDocument { get; private set; }

        public bool IsBrowser { get; private set; }

        public static string Download(string url, Encoding encoding)
        {
            using (WebClient client = new WebClient())
            {
                // The whole response is decoded with the given encoding; any charset the server
                // declares is not consulted.
                return encoding.GetString(client.DownloadData(url));
            }
        }

        private static string ReadDocument(WebBrowser browser, Encoding encoding)
        {
            // With no document stream, DocumentText is returned as the control decoded it, so the
            // encoding argument is not applied.
            Stream stream = browser.DocumentStream;
            if (stream == null)
            {
                return browser.DocumentText;
            }
            using (StreamReader reader = new StreamReader(stream, encoding))
            {
                return reader.ReadToEnd();
            }
        }
    }
}
