// Stand-in for the Android platform (Android.Webkit): a WebView keeps the URL or HTML it was given and calls its clients' callbacks; nothing is rendered.
using System;
using System.Collections.Generic;
using Android.Content;
using Android.Graphics;
using Android.Runtime;
using Android.Util;
using Android.Widget;
using StandIn;

namespace Android.Webkit
{
    public enum CacheModes { Default = -1 }

    public class WebSettings : Java.Lang.Object
    {
        public bool AllowFileAccess { get; set; }
        public bool AllowFileAccessFromFileURLs { get; set; }
        public bool BuiltInZoomControls { get; set; }
        public CacheModes CacheMode { get; set; }
        public bool DatabaseEnabled { get; set; }
        public bool DisplayZoomControls { get; set; }
        public bool DomStorageEnabled { get; set; }
        public bool JavaScriptCanOpenWindowsAutomatically { get; set; }
        public bool JavaScriptEnabled { get; set; }
        public bool LoadWithOverviewMode { get; set; }
        public bool UseWideViewPort { get; set; }
        public string UserAgentString { get; set; } = "Mozilla/5.0 (Linux; Android 13; StandIn)";
        public void SetAppCachePath(string appCachePath) { }
        public void SetPluginState(PluginState state) { }
        public void SetSupportMultipleWindows(bool support) { }
        public void SetSupportZoom(bool support) { }
        public sealed class PluginState : Java.Lang.Object { PluginState() { } public static PluginState On { get; } = new(); public static PluginState Off { get; } = new(); }
    }

    [AttributeUsage(AttributeTargets.Method)] public sealed class JavascriptInterfaceAttribute : Attribute { }

    public interface IWebResourceRequest : IJavaObject { Android.Net.Uri Url { get; } }
    public interface IValueCallback : IJavaObject { void OnReceiveValue(Java.Lang.Object value); }
    public interface IDownloadListener : IJavaObject { void OnDownloadStart(string url, string userAgent, string contentDisposition, string mimetype, long contentLength); }

    public class WebViewClient : Java.Lang.Object
    {
        public virtual bool ShouldOverrideUrlLoading(WebView view, IWebResourceRequest request) => ShouldOverrideUrlLoading(view, request.Url.ToString());
        public virtual bool ShouldOverrideUrlLoading(WebView view, string url) => false;
        public virtual void OnPageStarted(WebView view, string url, Bitmap favicon) { }
        public virtual void OnPageFinished(WebView view, string url) { }
        public virtual void OnPageCommitVisible(WebView view, string url) { }
        public virtual void OnLoadResource(WebView view, string url) { }
        public virtual void OnReceivedSslError(WebView view, SslErrorHandler handler, Android.Net.Http.SslError error) => handler.Cancel();
    }

    public class WebChromeClient : Java.Lang.Object
    {
        public virtual bool OnConsoleMessage(ConsoleMessage consoleMessage) => false;
        public virtual void OnPermissionRequest(PermissionRequest request) => request.Deny();
        public virtual bool OnShowFileChooser(WebView webView, IValueCallback filePathCallback, FileChooserParams fileChooserParams) => false;
        public abstract class FileChooserParams : Java.Lang.Object
        {
            public abstract Intent CreateIntent();
            public static Android.Net.Uri[] ParseResult(int resultCode, Intent data) => resultCode == (int)Android.App.Result.Ok && data?.Data != null ? new[] { data.Data } : null;
        }
    }

    public class ConsoleMessage : Java.Lang.Object { readonly string message; internal ConsoleMessage(string m) { message = m; } public string Message() => message; }

    public class PermissionRequest : Java.Lang.Object
    {
        readonly string[] resources;
        internal PermissionRequest(Android.Net.Uri origin, string[] resources) { Origin = origin; this.resources = resources; }
        public Android.Net.Uri Origin { get; }
        public string[] GetResources() => resources;
        /// <summary>
        /// Grant and Deny send nothing back to the page in this stub; on Android they deliver the
        /// answer to the page's request.
        /// </summary>
        public void Grant(string[] resources) { }
        public void Deny() { }
    }

    /// <summary>
    /// Neither call has any effect in this stub; on Android they decide whether the load goes on
    /// past the certificate error.
    /// </summary>
    public class SslErrorHandler : Android.OS.Handler { public void Cancel() { } public void Proceed() { } }

    public class CookieManager : Java.Lang.Object
    {
        public static CookieManager Instance { get; } = new();
        public void SetAcceptCookie(bool accept) { }
        public void SetAcceptThirdPartyCookies(WebView webview, bool accept) { }
        public void RemoveAllCookie() { }
        /// <summary>
        /// The callback is never called in this stub, while Android calls it once the cookies are
        /// removed; the other members here likewise keep no cookies.
        /// </summary>
        public void RemoveAllCookies(IValueCallback callback) { }
        public void Flush() { }
    }

    public static class URLUtil
    {
        public static bool IsValidUrl(string url) => url != null && (url.StartsWith("http://") || url.StartsWith("https://") || url.StartsWith("file://") || url.StartsWith("content://") || url.StartsWith("data:") || url.StartsWith("about:"));
    }

    public class MimeTypeMap : Java.Lang.Object
    {
        /// <summary>
        /// This stub knows only these extensions, and any other gives null, while Android's map
        /// covers many more types.
        /// </summary>
        static readonly Dictionary<string, string> types = new() { ["pdf"] = "application/pdf", ["jpg"] = "image/jpeg", ["jpeg"] = "image/jpeg", ["png"] = "image/png", ["gif"] = "image/gif", ["txt"] = "text/plain", ["html"] = "text/html", ["htm"] = "text/html", ["doc"] = "application/msword", ["docx"] = "application/vnd.openxmlformats-officedocument.wordprocessingml.document", ["xls"] = "application/vnd.ms-excel", ["xlsx"] = "application/vnd.openxmlformats-officedocument.spreadsheetml.sheet", ["ppt"] = "application/vnd.ms-powerpoint", ["pptx"] = "application/vnd.openxmlformats-officedocument.presentationml.presentation", ["mp4"] = "video/mp4", ["mp3"] = "audio/mpeg", ["zip"] = "application/zip", ["csv"] = "text/csv" };
        public static MimeTypeMap Singleton { get; } = new();
        public static string GetFileExtensionFromUrl(string url)
        {
            if (string.IsNullOrEmpty(url)) return "";
            url = url.Split('#')[0].Split('?')[0];
            var name = url.Substring(url.LastIndexOf('/') + 1);
            int dot = name.LastIndexOf('.');
            return dot >= 0 ? name.Substring(dot + 1) : "";
        }
        public string GetMimeTypeFromExtension(string extension) => extension != null && types.TryGetValue(extension.ToLowerInvariant(), out var t) ? t : null;
    }

    /// <summary>LoadUrl/LoadData record what was given and run the client's OnPageStarted/OnPageFinished on the UI queue; StandIn.Platform.Navigate follows a link.</summary>
    public class WebView : AbsoluteLayout
    {
        WebViewClient client;
        WebChromeClient chrome;
        public WebView(Context context) : base(context) { }
        public WebView(Context context, IAttributeSet attrs) : base(context, attrs) { }
        public WebSettings Settings { get; } = new();
        public string Url { get; private set; }
        /// <summary>The HTML given to LoadData / LoadDataWithBaseURL (null after LoadUrl).</summary>
        public string Data { get; private set; }
        internal IDownloadListener DownloadListener { get; private set; }
        internal readonly Dictionary<string, Java.Lang.Object> interfaces = new();
        internal readonly List<string> scripts = new();
        public void SetWebViewClient(WebViewClient c) => client = c;
        public void SetWebChromeClient(WebChromeClient c) => chrome = c;
        public void SetDownloadListener(IDownloadListener listener) => DownloadListener = listener;
        public void AddJavascriptInterface(Java.Lang.Object @object, string name) => interfaces[name] = @object;
        /// <summary>
        /// The script is only recorded and never run in this stub; the callback always gets the
        /// string null on the UI queue, where Android passes the script's result.
        /// </summary>
        public void EvaluateJavascript(string script, IValueCallback resultCallback) { scripts.Add(script); if (resultCallback != null) Platform.Post(() => resultCallback.OnReceiveValue(new Java.Lang.String("null"))); }
        public static void SetWebContentsDebuggingEnabled(bool enabled) { }
        public void LoadUrl(string url) { Data = null; Load(url); }
        public void LoadData(string data, string mimeType, string encoding) { Data = data; Load("data:" + mimeType); }
        public void LoadDataWithBaseURL(string baseUrl, string data, string mimeType, string encoding, string historyUrl) { Data = data; Load(baseUrl ?? "about:blank"); }
        public void StopLoading() { }
        public void ClearCache(bool includeDiskFiles) { }
        void Load(string url)
        {
            Url = url;
            Platform.Post(() => { if (Url != url) return; client?.OnPageStarted(this, url, null); client?.OnPageFinished(this, url); });
        }
        /// <summary>A link followed inside the page: the client may take it over, else the view loads it.</summary>
        internal void Navigate(string url)
        {
            if (client != null && client.ShouldOverrideUrlLoading(this, new Request(Android.Net.Uri.Parse(url)))) return;
            LoadUrl(url);
        }
        sealed class Request : Java.Lang.Object, IWebResourceRequest
        {
            public Request(Android.Net.Uri url) { Url = url; }
            public Android.Net.Uri Url { get; }
        }
    }
}

namespace Android.Net.Http
{
    public enum SslErrorType { Notyetvalid = 0, Expired = 1, Idmismatch = 2, Untrusted = 3 }
    public class SslError : Java.Lang.Object { public SslErrorType PrimaryError { get; internal set; } public string Url { get; internal set; } }
}
