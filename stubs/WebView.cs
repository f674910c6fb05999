// Stand-in for Android's web view on Jint: an HTML response becomes the page and runs its inline
// scripts, any other is a download. WEBVIEW_ORIGIN is the origin every URL is fetched from.
using System.Net.Http;
using System.Text.RegularExpressions;
using Android.OS;
using Jint;
using Jint.Native.Json;

namespace Android.Webkit
{
    public interface IDownloadListener
    {
        void OnDownloadStart(string url, string userAgent, string contentDisposition, string mimetype, long contentLength);
    }

    // The stand-in has no storage, files or windows: only JavaScriptEnabled acts.
    public class WebSettings
    {
        public bool JavaScriptEnabled { get; set; }
        public bool DomStorageEnabled { get; set; }
        public bool AllowFileAccess { get; set; }

        public void SetSupportMultipleWindows(bool support)
        {
        }
    }

    public class WebView : Java.Lang.Object
    {
        private const string UserAgent = "Mozilla/5.0 (Linux; Android 14; wv) stand-in";
        private static readonly HttpClient Http = new();
        private IDownloadListener? _downloadListener;
        private Engine? _engine;

        public WebSettings Settings { get; } = new();
        public string? Url { get; private set; }

        public void SetDownloadListener(IDownloadListener listener) => _downloadListener = listener;

        public void LoadUrl(string url) => Looper.MainLooper.Post(async () =>
        {
            var origin = Environment.GetEnvironmentVariable("WEBVIEW_ORIGIN");
            var fetched = string.IsNullOrEmpty(origin) ? url : origin.TrimEnd('/') + new System.Uri(url).PathAndQuery;
            using var response = await Http.GetAsync(fetched);
            var content = response.Content.Headers;
            if (content.ContentType?.MediaType != "text/html")
            {
                _downloadListener?.OnDownloadStart(url, UserAgent, content.ContentDisposition?.ToString() ?? "",
                    content.ContentType?.MediaType ?? "", content.ContentLength ?? -1);
                return;
            }

            var html = await response.Content.ReadAsStringAsync();
            Url = url;
            _engine = new Engine();
            _engine.SetValue("window", _engine.Global);
            _engine.SetValue("console", new { log = new Action<object>(Console.WriteLine) });
            if (!Settings.JavaScriptEnabled)
            {
                return;
            }

            // Only bare script tags without attributes run, in page order; Android's WebView also
            // runs scripts that carry attributes and fetches external src scripts.
            foreach (Match script in Regex.Matches(html, "<script>(.*?)</script>", RegexOptions.Singleline))
            {
                _engine.Execute(script.Groups[1].Value);
            }
        });

        // What Android's evaluateJavascript hands its callback: the result as JSON, null for undefined.
        public string EvaluateJavascript(string script)
        {
            // The result is returned at once, whereas Android's evaluateJavascript returns nothing
            // and hands the result to a callback later.
            if (_engine == null || !Settings.JavaScriptEnabled)
            {
                return "null";
            }

            var json = new JsonSerializer(_engine).Serialize(_engine.Evaluate(script));
            return json.IsUndefined() ? "null" : json.ToString();
        }
    }
}
