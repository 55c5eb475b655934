// Stand-in for the Unity engine: UnityWebRequest doing real HTTP with the framework's HttpWebRequest on a worker thread.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;
using System.Threading;

namespace UnityEngine.Networking
{
    public class DownloadHandler : IDisposable
    {
        public byte[] data { get; internal set; }
        public string text => data == null ? null : Encoding.UTF8.GetString(data);
        public void Dispose() { }
    }

    public class UnityWebRequestAsyncOperation : AsyncOperation
    {
        public UnityWebRequest webRequest { get; internal set; }
    }

    public class UnityWebRequest : IDisposable
    {
        static UnityWebRequest()
        {
            ServicePointManager.DefaultConnectionLimit = 32;
            ServicePointManager.Expect100Continue = false;
        }

        readonly Dictionary<string, string> headers = new Dictionary<string, string>();
        byte[] body;
        public string url { get; set; }
        public string method { get; set; }
        public int timeout { get; set; }
        /// <summary>
        /// Stored but never read: a body is always sent unchunked with a fixed Content-Length,
        /// whatever this is set to.
        /// </summary>
        public bool chunkedTransfer { get; set; }
        public DownloadHandler downloadHandler { get; set; } = new DownloadHandler();
        public long responseCode { get; private set; }
        public string error { get; private set; }
        public bool isNetworkError { get; private set; }
        public bool isHttpError => responseCode >= 400;

        public UnityWebRequest(string url, string method) { this.url = url; this.method = method; }
        public static UnityWebRequest Get(string uri) => new UnityWebRequest(uri, "GET");
        public static UnityWebRequest Put(string uri, string bodyData) => new UnityWebRequest(uri, "PUT") { body = Encoding.UTF8.GetBytes(bodyData ?? "") };
        public void SetRequestHeader(string name, string value) => headers[name] = value;

        public UnityWebRequestAsyncOperation SendWebRequest()
        {
            var op = new UnityWebRequestAsyncOperation { webRequest = this };
            new Thread(() => { Perform(); op.progress = 1f; op.done = true; }) { IsBackground = true }.Start();
            return op;
        }

        void Perform()
        {
            try
            {
                var r = (HttpWebRequest)WebRequest.Create(url);
                r.Method = method;
                // The phone here reaches this machine only: any other host answers as no network.
                if (!r.RequestUri.IsLoopback) throw new WebException("No network to " + r.RequestUri.Host);
                r.Proxy = null;
                if (timeout > 0) r.Timeout = r.ReadWriteTimeout = timeout * 1000;
                foreach (var h in headers)
                    if (h.Key.Equals("Content-Type", StringComparison.OrdinalIgnoreCase)) r.ContentType = h.Value;
                    else if (h.Key.Equals("User-Agent", StringComparison.OrdinalIgnoreCase)) r.UserAgent = h.Value;
                    else if (h.Key.Equals("Accept", StringComparison.OrdinalIgnoreCase)) r.Accept = h.Value;
                    else r.Headers[h.Key] = h.Value;
                if (body != null)
                {
                    r.SendChunked = false;
                    r.ContentLength = body.Length;
                    using (var s = r.GetRequestStream()) s.Write(body, 0, body.Length);
                }
                using (var resp = (HttpWebResponse)r.GetResponse()) Read(resp);
            }
            catch (WebException ex) when (ex.Response is HttpWebResponse resp)
            {
                try { error = "HTTP/1.1 " + (int)resp.StatusCode + " " + resp.StatusDescription; Read(resp); }
                catch (Exception e) { error = e.Message; }
                finally { resp.Close(); }
            }
            catch (Exception ex)
            {
                isNetworkError = true;
                responseCode = 0;
                error = ex is WebException w && w.Status == WebExceptionStatus.Timeout ? "Request timeout" : ex.Message;
            }
        }

        void Read(HttpWebResponse resp)
        {
            responseCode = (long)resp.StatusCode;
            if (downloadHandler == null) downloadHandler = new DownloadHandler();
            using (var s = resp.GetResponseStream())
            using (var m = new MemoryStream()) { s.CopyTo(m); downloadHandler.data = m.ToArray(); }
        }

        /// <summary>
        /// Does nothing here; a worker thread started by SendWebRequest keeps running and still
        /// fills in the results.
        /// </summary>
        public void Dispose() { }
    }
}
