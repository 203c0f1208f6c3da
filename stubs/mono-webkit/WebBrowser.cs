// Stand-in for a browser engine behind Mono's WinForms WebBrowser (Debian has none): not a browser or renderer, it only fetches a page over HTTP and hands its text on.
using System;
using System.Net;
using Mono.WebBrowser;
using Mono.WebBrowser.DOM;

namespace Mono.WebKit
{
    /// <summary>
    /// Loaded by Mono.WebBrowser.Manager when MONO_BROWSER_ENGINE is webkit. Navigation.Go fetches
    /// the page (through the proxy setting), decodes it in the response's charset and raises
    /// LoadStarted, LoadCommited and LoadFinished; every other member does nothing.
    /// </summary>
    public class WebBrowser : IWebBrowser, INavigation
    {
        private Page _page;

        public IDocument Document { get { return _page; } }
        public bool Initialized { get { return true; } }
        public INavigation Navigation { get { return this; } }
        public bool Offline { get; set; }
        /// <summary>
        /// Gives null in this stub, unlike a real engine, which gives the window of the loaded
        /// page.
        /// </summary>
        public IWindow Window { get { return null; } }
        public bool CanGoBack { get { return false; } }
        public bool CanGoForward { get { return false; } }
        public int HistoryCount { get { return _page == null ? 0 : 1; } }

        public event AlertEventHandler Alert;
        public event ContextMenuEventHandler ContextMenuShown;
        public event CreateNewWindowEventHandler CreateNewWindow;
        public event EventHandler Focus;
        public event NodeEventHandler KeyDown;
        public event NodeEventHandler KeyPress;
        public event NodeEventHandler KeyUp;
        public event LoadCommitedEventHandler LoadCommited;
        public event LoadFinishedEventHandler LoadFinished;
        public event LoadStartedEventHandler LoadStarted;
        public event NodeEventHandler MouseClick;
        public event NodeEventHandler MouseDoubleClick;
        public event NodeEventHandler MouseDown;
        public event NodeEventHandler MouseEnter;
        public event NodeEventHandler MouseLeave;
        public event NodeEventHandler MouseMove;
        public event NodeEventHandler MouseUp;
        public event NavigationRequestedEventHandler NavigationRequested;
        public event ProgressChangedEventHandler ProgressChanged;
        public event SecurityChangedEventHandler SecurityChanged;
        public event StatusChangedEventHandler StatusChanged;

        /// <summary>
        /// The page is fetched on the calling thread, and all three events fire before Go returns,
        /// with no ProgressChanged or StatusChanged. A real engine loads in the background and
        /// reports later.
        /// </summary>
        public void Go(string url)
        {
            LoadStartedEventArgs started = new LoadStartedEventArgs(url, string.Empty);
            if (LoadStarted != null)
            {
                LoadStarted(this, started);
            }
            if (started.Cancel)
            {
                return;
            }
            using (WebClient client = new WebClient())
            {
                byte[] body = client.DownloadData(url);
                string contentType = client.ResponseHeaders[HttpResponseHeader.ContentType] ?? string.Empty;
                int charset = contentType.IndexOf("charset=", StringComparison.OrdinalIgnoreCase);
                System.Text.Encoding encoding = charset < 0 ? System.Text.Encoding.UTF8 : System.Text.Encoding.GetEncoding(contentType.Substring(charset + 8).Trim());
                _page = new Page(url, encoding.GetString(body));
            }
            if (LoadCommited != null)
            {
                LoadCommited(this, new LoadCommitedEventArgs(url));
            }
            if (LoadFinished != null)
            {
                LoadFinished(this, new LoadFinishedEventArgs(url));
            }
        }

        public void Go(string url, LoadFlags flags) { Go(url); }
        public void Reload() { if (_page != null) Go(_page.Url); }
        public void Reload(ReloadOption option) { Reload(); }
        public bool Back() { return false; }
        public bool Forward() { return false; }
        public void Go(int index) { }
        public void Go(int index, bool relative) { }
        public void Home() { }
        public void Stop() { }
        public void Activate() { }
        public void Deactivate() { }
        /// <summary>
        /// Does nothing here, so no page script ever runs, unlike in a browser engine.
        /// </summary>
        public void ExecuteScript(string script) { }
        public void FocusIn(FocusOption focus) { }
        public void FocusOut() { }
        public bool Load(IntPtr handle, int width, int height) { return true; }
        public void Render(byte[] data) { }
        public void Render(string html) { }
        public void Render(string html, string uri, string contentType) { }
        public void Resize(int width, int height) { }
        public void Shutdown() { }
    }

    /// <summary>
    /// A loaded page: the document and, as its DocumentElement, its root element, whose OuterHTML
    /// is the page text.
    /// </summary>
    public class Page : IDocument, IElement
    {
        private readonly string _html;

        public Page(string url, string html)
        {
            Url = url;
            _html = html;
        }

        public string Url { get; private set; }
        public IElement DocumentElement { get { return this; } }
        /// <summary>
        /// The text is the downloaded page as it came, not markup written back from a parsed tree.
        /// Setting it is ignored.
        /// </summary>
        public string OuterHTML { get { return _html; } set { } }
        public string InnerHTML { get { return _html; } set { } }

        public IElement Active { get { return null; } }
        public string ActiveLinkColor { get; set; }
        public IElementCollection Anchors { get { return null; } }
        public IElementCollection Applets { get { return null; } }
        public string BackColor { get; set; }
        public string Background { get; set; }
        /// <summary>
        /// Null here, though a loaded page in a real engine has a body element.
        /// </summary>
        public IElement Body { get { return null; } }
        public string Charset { get; set; }
        public string Cookie { get; set; }
        public IDocumentType DocType { get { return null; } }
        public string Domain { get { return null; } }
        public string ForeColor { get; set; }
        public IElementCollection Forms { get { return null; } }
        public IElementCollection Images { get { return null; } }
        public IDOMImplementation Implementation { get { return null; } }
        public string LinkColor { get; set; }
        public IElementCollection Links { get { return null; } }
        public IStylesheetList Stylesheets { get { return null; } }
        public string Title { get; set; }
        public string VisitedLinkColor { get; set; }
        public IWindow Window { get { return null; } }
        public IElementCollection All { get { return null; } }
        public IElementCollection Children { get { return null; } }
        public int ClientHeight { get { return 0; } }
        public int ClientWidth { get { return 0; } }
        public System.IO.Stream ContentStream { get { return null; } }
        public bool Disabled { get; set; }
        public string InnerText { get; set; }
        public int OffsetHeight { get { return 0; } }
        public int OffsetLeft { get { return 0; } }
        public IElement OffsetParent { get { return null; } }
        public int OffsetTop { get { return 0; } }
        public int OffsetWidth { get { return 0; } }
        public string OuterText { get; set; }
        public int ScrollHeight { get { return 0; } }
        public int ScrollLeft { get; set; }
        public int ScrollTop { get; set; }
        public int ScrollWidth { get { return 0; } }
        public string Style { get; set; }
        public int TabIndex { get; set; }
        public string TagName { get { return "HTML"; } }
        public IntPtr AccessibleObject { get { return IntPtr.Zero; } }
        public IAttributeCollection Attributes { get { return null; } }
        public INodeList ChildNodes { get { return null; } }
        public INode FirstChild { get { return null; } }
        public INode LastChild { get { return null; } }
        public string LocalName { get { return null; } }
        public INode Next { get { return null; } }
        public IDocument Owner { get { return this; } }
        public INode Parent { get { return null; } }
        public INode Previous { get { return null; } }
        public NodeType Type { get { return NodeType.Document; } }
        public string Value { get; set; }

        public event EventHandler LoadStopped;
        public event NodeEventHandler Click;
        public event NodeEventHandler DoubleClick;
        public event NodeEventHandler KeyDown;
        public event NodeEventHandler KeyPress;
        public event NodeEventHandler KeyUp;
        public event NodeEventHandler MouseDown;
        public event NodeEventHandler MouseEnter;
        public event NodeEventHandler MouseLeave;
        public event NodeEventHandler MouseMove;
        public event NodeEventHandler MouseOver;
        public event NodeEventHandler MouseUp;
        public event NodeEventHandler OnBlur;
        public event NodeEventHandler OnFocus;

        public IAttribute CreateAttribute(string name) { return null; }
        public IElement CreateElement(string tagName) { return null; }
        public IElement GetElement(int x, int y) { return null; }
        /// <summary>
        /// These lookups give null in this stub, where a real document returns the matching
        /// elements of its tree.
        /// </summary>
        public IElement GetElementById(string id) { return null; }
        public IElementCollection GetElementsByTagName(string id) { return null; }
        public string InvokeScript(string script) { return null; }
        public void Write(string text) { }
        public IElement AppendChild(IElement child) { return null; }
        public void Blur() { }
        public void Focus() { }
        public string GetAttribute(string name) { return null; }
        public bool HasAttribute(string name) { return false; }
        public void ScrollIntoView(bool alignWithTop) { }
        public void SetAttribute(string name, string value) { }
        public INode AppendChild(INode child) { return null; }
        public void AttachEventHandler(string eventName, Delegate handler) { }
        public void AttachEventHandler(string eventName, EventHandler handler) { }
        public void DetachEventHandler(string eventName, Delegate handler) { }
        public void DetachEventHandler(string eventName, EventHandler handler) { }
        public void FireEvent(string eventName) { }
        public INode InsertBefore(INode newChild, INode refChild) { return null; }
        public INode RemoveChild(INode child) { return null; }
        public INode ReplaceChild(INode newChild, INode oldChild) { return null; }
    }
}
