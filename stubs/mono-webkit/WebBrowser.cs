// Stand-in for the browser engine (a renderer, not rebuilt here) of Windows Forms' WebBrowser under
// Mono: it fetches http:// and file:// pages, keeps a back/forward history, raises the load events,
// shows the page's title and text, and runs the page's inline <script> blocks (no DOM) with Jint so
// that InvokeScript reaches the page's own functions. Members nothing calls throw NotSupportedException.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using Mono.WebBrowser;
using Mono.WebBrowser.DOM;
using Exception = System.Exception;

namespace Mono.WebKit
{
    public class WebBrowser : IWebBrowser, INavigation
    {
        private Control view;
        private readonly List<string> history = new List<string>();
        private int index = -1;
        private Document document;
        private readonly Window window = new Window();

        internal static Exception NotSupported()
        {
            return new NotSupportedException();
        }

        public bool Load(IntPtr handle, int width, int height)
        {
            view = Control.FromHandle(handle);
            view.Paint += Paint;
            return true;
        }

        private void Paint(object sender, PaintEventArgs e)
        {
            if (document == null) return;
            e.Graphics.Clear(Color.White);
            using (Font title = new Font(view.Font.FontFamily, 16, FontStyle.Bold))
                e.Graphics.DrawString(document.Title, title, Brushes.Black, 10, 10);
            e.Graphics.DrawString(document.Text, view.Font, Brushes.Black, new RectangleF(10, 45, view.Width - 20, view.Height - 55));
        }

        private void Open(string url, int historyIndex)
        {
            url = new Uri(url).AbsoluteUri;
            LoadStartedEventArgs started = new LoadStartedEventArgs(url, string.Empty);
            if (LoadStarted != null) LoadStarted(this, started);
            if (started.Cancel) return;
            // The page is fetched at once, and the load events are posted behind the caller's work,
            // so that they are handled before the caller's next timer tick.
            string html;
            try
            {
                Uri uri = new Uri(url);
                if (uri.IsFile) html = File.ReadAllText(uri.LocalPath);
                else using (WebClient client = new WebClient { Encoding = Encoding.UTF8 }) html = client.DownloadString(uri);
            }
            catch (WebException ex)
            {
                html = ex.Response == null ? "<title>" + ex.Message + "</title>" : new StreamReader(ex.Response.GetResponseStream()).ReadToEnd();
            }
            catch (Exception ex)
            {
                // Any other failure becomes a page titled with the exception message, where a real
                // engine shows its own error page.
                html = "<title>" + ex.Message + "</title>";
            }
            view.BeginInvoke((MethodInvoker)delegate
            {
                if (historyIndex < 0)
                {
                    history.RemoveRange(index + 1, history.Count - index - 1);
                    history.Add(url);
                    index = history.Count - 1;
                }
                else index = historyIndex;
                window.Raise("Unload");
                document = new Document(url, html, window);
                if (LoadCommited != null) LoadCommited(this, new LoadCommitedEventArgs(url));
                if (LoadFinished != null) LoadFinished(this, new LoadFinishedEventArgs(url));
                window.Raise("Load");
                view.Invalidate();
            });
        }

        public void Go(string url) { Open(url, -1); }
        /// <summary>
        /// The LoadFlags are ignored here, unlike a real engine, which applies them to the load.
        /// </summary>
        public void Go(string url, LoadFlags flags) { Open(url, -1); }
        public bool Back()
        {
            if (!CanGoBack) return false;
            Open(history[index - 1], index - 1);
            return true;
        }
        public bool Forward()
        {
            if (!CanGoForward) return false;
            Open(history[index + 1], index + 1);
            return true;
        }
        public void Reload() { Reload(ReloadOption.None); }
        /// <summary>
        /// The option is ignored, so every reload that gets past the check below fetches the page
        /// again.
        /// </summary>
        public void Reload(ReloadOption option)
        {
            if (index < 0) return;
            // Mono's Windows Forms repaints a control whose Enabled changes (a modal box opens or
            // closes) through Refresh(), which its WebBrowser turns into a reload. IE keeps the page
            // then, so the loaded page is handed back as it is.
            if (document != null && new System.Diagnostics.StackTrace().ToString().Contains("OnEnabledChanged"))
            {
                if (LoadFinished != null) LoadFinished(this, new LoadFinishedEventArgs(document.Url));
                return;
            }
            Open(history[index], index);
        }
        public bool CanGoBack { get { return index > 0; } }
        public bool CanGoForward { get { return index >= 0 && index < history.Count - 1; } }
        public int HistoryCount { get { return history.Count; } }
        /// <summary>
        /// Numbered history moves and Home throw here, whereas a real engine navigates.
        /// </summary>
        public void Go(int index) { throw NotSupported(); }
        public void Go(int index, bool relative) { throw NotSupported(); }
        public void Home() { throw NotSupported(); }
        /// <summary>
        /// Stop does nothing here, because Open fetches the whole page before returning; a real
        /// engine cancels a load in progress.
        /// </summary>
        public void Stop() { }

        public IDocument Document { get { return document; } }
        public IWindow Window { get { return window; } }
        public INavigation Navigation { get { return this; } }
        public bool Initialized { get { return true; } }
        public bool Offline { get { return false; } set { throw NotSupported(); } }
        public void Resize(int width, int height) { if (view != null) view.Invalidate(); }
        public void Activate() { }
        public void Deactivate() { }
        public void FocusIn(FocusOption focus) { }
        public void FocusOut() { }
        public void Shutdown() { }
        public void ExecuteScript(string script) { throw NotSupported(); }
        public void Render(byte[] data) { throw NotSupported(); }
        public void Render(string html) { throw NotSupported(); }
        public void Render(string html, string uri, string contentType) { throw NotSupported(); }

        /// <summary>
        /// Of the engine events, only LoadStarted, LoadCommited and LoadFinished are ever raised
        /// here. Alerts, progress, status, navigation requests and input events never fire, unlike
        /// in a real engine.
        /// </summary>
        public event AlertEventHandler Alert;
        public event ContextMenuEventHandler ContextMenuShown;
        public event CreateNewWindowEventHandler CreateNewWindow;
        public event EventHandler Focus;
        public event NodeEventHandler KeyDown, KeyPress, KeyUp, MouseClick, MouseDoubleClick, MouseDown, MouseEnter, MouseLeave, MouseMove, MouseUp;
        public event LoadCommitedEventHandler LoadCommited;
        public event LoadFinishedEventHandler LoadFinished;
        public event LoadStartedEventHandler LoadStarted;
        public event NavigationRequestedEventHandler NavigationRequested;
        public event ProgressChangedEventHandler ProgressChanged;
        public event SecurityChangedEventHandler SecurityChanged;
        public event StatusChangedEventHandler StatusChanged;
    }

    public class Window : IWindow
    {
        /// <summary>
        /// Raise fires only Load or Unload; Error, OnBlur, OnFocus and Scroll are never raised
        /// here.
        /// </summary>
        public event EventHandler Error, Load, Unload, OnBlur, OnFocus, Scroll;

        internal void Raise(string name)
        {
            EventHandler handler = name == "Load" ? Load : Unload;
            if (handler != null) handler(this, EventArgs.Empty);
        }

        public void AttachEventHandler(string eventName, EventHandler handler) { throw WebBrowser.NotSupported(); }
        public void DetachEventHandler(string eventName, EventHandler handler) { throw WebBrowser.NotSupported(); }
        public void Focus() { throw WebBrowser.NotSupported(); }
        public void Open(string url) { throw WebBrowser.NotSupported(); }
        public void ScrollTo(int x, int y) { throw WebBrowser.NotSupported(); }
        public IDocument Document { get { throw WebBrowser.NotSupported(); } }
        public IWindowCollection Frames { get { throw WebBrowser.NotSupported(); } }
        public IHistory History { get { throw WebBrowser.NotSupported(); } }
        public string Name { get { throw WebBrowser.NotSupported(); } set { throw WebBrowser.NotSupported(); } }
        public IWindow Parent { get { throw WebBrowser.NotSupported(); } }
        public string StatusText { get { throw WebBrowser.NotSupported(); } }
        public IWindow Top { get { throw WebBrowser.NotSupported(); } }
    }

    public class Document : IDocument
    {
        private readonly Jint.Engine engine = new Jint.Engine();
        private readonly IWindow window;

        public Document(string url, string html, IWindow window)
        {
            Url = url;
            this.window = window;
            Match title = Regex.Match(html, "<title>(.*?)</title>", RegexOptions.IgnoreCase | RegexOptions.Singleline);
            Title = WebUtility.HtmlDecode(title.Groups[1].Value);
            Match body = Regex.Match(html, "<body[^>]*>(.*)</body>", RegexOptions.IgnoreCase | RegexOptions.Singleline);
            Text = WebUtility.HtmlDecode(Regex.Replace(body.Success ? body.Groups[1].Value : string.Empty, "<[^>]+>", " ")).Trim();
            // Only inline script text runs. A script's src file is never fetched, unlike in a
            // browser, and script errors are swallowed.
            foreach (Match script in Regex.Matches(html, "<script[^>]*>(.*?)</script>", RegexOptions.IgnoreCase | RegexOptions.Singleline))
            {
                try { engine.Execute(script.Groups[1].Value); }
                catch (Exception) { }
            }
        }

        internal string Text { get; private set; }
        public string Url { get; private set; }
        public string Title { get; set; }
        public IWindow Window { get { return window; } }

        // Windows Forms hands over calls as "eval ('Save()');"; the result comes back as a string, or
        // null when the page has no such function or it returns nothing.
        public string InvokeScript(string script)
        {
            try
            {
                Jint.Native.JsValue result = engine.Execute(script).GetCompletionValue();
                return result.IsNull() || result.IsUndefined() ? null : result.ToString();
            }
            catch (Exception)
            {
                return null;
            }
        }

        public IAttribute CreateAttribute(string name) { throw WebBrowser.NotSupported(); }
        public IElement CreateElement(string tagName) { throw WebBrowser.NotSupported(); }
        public IElement GetElement(int x, int y) { throw WebBrowser.NotSupported(); }
        public IElement GetElementById(string id) { throw WebBrowser.NotSupported(); }
        public IElementCollection GetElementsByTagName(string id) { throw WebBrowser.NotSupported(); }
        public void Write(string text) { throw WebBrowser.NotSupported(); }
        public IElement Active { get { throw WebBrowser.NotSupported(); } }
        public string ActiveLinkColor { get { throw WebBrowser.NotSupported(); } set { throw WebBrowser.NotSupported(); } }
        public IElementCollection Anchors { get { throw WebBrowser.NotSupported(); } }
        public IElementCollection Applets { get { throw WebBrowser.NotSupported(); } }
        public string BackColor { get { throw WebBrowser.NotSupported(); } set { throw WebBrowser.NotSupported(); } }
        public string Background { get { throw WebBrowser.NotSupported(); } set { throw WebBrowser.NotSupported(); } }
        public IElement Body { get { throw WebBrowser.NotSupported(); } }
        public string Charset { get { throw WebBrowser.NotSupported(); } set { throw WebBrowser.NotSupported(); } }
        public string Cookie { get { throw WebBrowser.NotSupported(); } set { throw WebBrowser.NotSupported(); } }
        public IDocumentType DocType { get { throw WebBrowser.NotSupported(); } }
        public IElement DocumentElement { get { throw WebBrowser.NotSupported(); } }
        public string Domain { get { throw WebBrowser.NotSupported(); } }
        public string ForeColor { get { throw WebBrowser.NotSupported(); } set { throw WebBrowser.NotSupported(); } }
        public IElementCollection Forms { get { throw WebBrowser.NotSupported(); } }
        public IElementCollection Images { get { throw WebBrowser.NotSupported(); } }
        public IDOMImplementation Implementation { get { throw WebBrowser.NotSupported(); } }
        public string LinkColor { get { throw WebBrowser.NotSupported(); } set { throw WebBrowser.NotSupported(); } }
        public IElementCollection Links { get { throw WebBrowser.NotSupported(); } }
        public IStylesheetList Stylesheets { get { throw WebBrowser.NotSupported(); } }
        public string VisitedLinkColor { get { throw WebBrowser.NotSupported(); } set { throw WebBrowser.NotSupported(); } }
        /// <summary>
        /// LoadStopped is never raised here.
        /// </summary>
        public event EventHandler LoadStopped;

        public INode AppendChild(INode child) { throw WebBrowser.NotSupported(); }
        public void AttachEventHandler(string eventName, Delegate handler) { throw WebBrowser.NotSupported(); }
        public void AttachEventHandler(string eventName, EventHandler handler) { throw WebBrowser.NotSupported(); }
        public void DetachEventHandler(string eventName, Delegate handler) { throw WebBrowser.NotSupported(); }
        public void DetachEventHandler(string eventName, EventHandler handler) { throw WebBrowser.NotSupported(); }
        public void FireEvent(string eventName) { throw WebBrowser.NotSupported(); }
        public INode InsertBefore(INode newChild, INode refChild) { throw WebBrowser.NotSupported(); }
        public INode RemoveChild(INode child) { throw WebBrowser.NotSupported(); }
        public INode ReplaceChild(INode newChild, INode oldChild) { throw WebBrowser.NotSupported(); }
        public IntPtr AccessibleObject { get { throw WebBrowser.NotSupported(); } }
        public IAttributeCollection Attributes { get { throw WebBrowser.NotSupported(); } }
        public INodeList ChildNodes { get { throw WebBrowser.NotSupported(); } }
        public INode FirstChild { get { throw WebBrowser.NotSupported(); } }
        public INode LastChild { get { throw WebBrowser.NotSupported(); } }
        public string LocalName { get { throw WebBrowser.NotSupported(); } }
        public INode Next { get { throw WebBrowser.NotSupported(); } }
        public IDocument Owner { get { throw WebBrowser.NotSupported(); } }
        public INode Parent { get { throw WebBrowser.NotSupported(); } }
        public INode Previous { get { throw WebBrowser.NotSupported(); } }
        public NodeType Type { get { throw WebBrowser.NotSupported(); } }
        public string Value { get { throw WebBrowser.NotSupported(); } set { throw WebBrowser.NotSupported(); } }
        public event NodeEventHandler Click, DoubleClick, KeyDown, KeyPress, KeyUp, MouseDown, MouseEnter, MouseLeave, MouseMove, MouseOver, MouseUp, OnBlur, OnFocus;
    }
}
