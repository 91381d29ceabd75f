// Stand-in for UnityEngine.Networking.UnityWebRequest and UnityEngine.WWW (Unity engine): real HTTP through one shared
// HttpClient on a background task; GAME_HOSTS maps host names to 127.0.0.1:PORT; results land on the main thread each frame.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace UnityEngine.Networking
{
    public class UploadHandler : IDisposable
    {
        internal byte[] m_Data;
        public byte[] data { get { return m_Data; } }
        public void Dispose() { }
    }

    public sealed class UploadHandlerRaw : UploadHandler
    {
        public UploadHandlerRaw(byte[] data) { m_Data = data; }
    }

    public class DownloadHandler : IDisposable
    {
        internal byte[] m_Data;
        public byte[] data { get { return m_Data; } }
        public string text { get { return m_Data == null ? "" : Encoding.UTF8.GetString(m_Data); } }
        public void Dispose() { }
    }

    public sealed class DownloadHandlerBuffer : DownloadHandler { }

    public class UnityWebRequestAsyncOperation : AsyncOperation
    {
        public UnityWebRequest webRequest { get; internal set; }
    }

    public class UnityWebRequest : IDisposable
    {
        static readonly HttpClient s_Client = new HttpClient(new SocketsHttpHandler { UseCookies = false, UseProxy = false }) { Timeout = Timeout.InfiniteTimeSpan };
        static readonly List<UnityWebRequest> s_Running = new List<UnityWebRequest>();
        static int s_Generation;

        readonly Dictionary<string, string> m_Headers = new Dictionary<string, string>();
        UnityWebRequestAsyncOperation m_Op;
        int m_Generation;
        volatile bool m_Arrived;
        string m_PendingError;
        long m_PendingCode;
        byte[] m_PendingData;

        public UnityWebRequest(string url, string method) { this.url = url; this.method = method; }

        public static UnityWebRequest Get(string uri) { return new UnityWebRequest(uri, "GET") { downloadHandler = new DownloadHandlerBuffer() }; }

        public string url { get; set; }
        public string method { get; set; }
        public int timeout { get; set; }
        public UploadHandler uploadHandler { get; set; }
        public DownloadHandler downloadHandler { get; set; }
        public string error { get; private set; }
        public long responseCode { get; private set; }
        public bool isDone { get; private set; }

        public void SetRequestHeader(string name, string value) { m_Headers[name] = value; }

        public AsyncOperation Send() { return SendWebRequest(); }
        public UnityWebRequestAsyncOperation SendWebRequest()
        {
            // A second send returns the first operation again in this stub, while Unity throws
            // InvalidOperationException when a request that was already sent is sent again.
            if (m_Op != null) return m_Op;
            m_Op = new UnityWebRequestAsyncOperation { webRequest = this };
            m_Generation = s_Generation;
            lock (s_Running) s_Running.Add(this);
            string target = Rewrite(url);
            byte[] body = uploadHandler != null ? uploadHandler.m_Data : null;
            var headers = new Dictionary<string, string>(m_Headers);
            string verb = method ?? "GET";
            int seconds = timeout;
            Task.Run(() => Fetch(target, verb, body, headers, seconds));
            return m_Op;
        }

        async Task Fetch(string target, string verb, byte[] body, Dictionary<string, string> headers, int seconds)
        {
            try
            {
                Uri uri = new Uri(target);
                if (uri.IsFile)
                {
                    m_PendingData = File.ReadAllBytes(uri.LocalPath);
                    m_PendingCode = 200;
                    return;
                }
                using (var cts = seconds > 0 ? new CancellationTokenSource(TimeSpan.FromSeconds(seconds)) : new CancellationTokenSource())
                using (var req = new HttpRequestMessage(new HttpMethod(verb), uri))
                {
                    if (body != null)
                    {
                        req.Content = new ByteArrayContent(body);
                        req.Content.Headers.TryAddWithoutValidation("Content-Type", "application/octet-stream");
                    }
                    foreach (var h in headers)
                        if (!req.Headers.TryAddWithoutValidation(h.Key, h.Value) && req.Content != null)
                            req.Content.Headers.TryAddWithoutValidation(h.Key, h.Value);
                    using (HttpResponseMessage resp = await s_Client.SendAsync(req, cts.Token))
                    {
                        m_PendingData = await resp.Content.ReadAsByteArrayAsync(cts.Token);
                        m_PendingCode = (long)resp.StatusCode;
                        if (m_PendingCode >= 400) m_PendingError = "HTTP/1.1 " + m_PendingCode + " " + resp.ReasonPhrase;
                    }
                }
            }
            catch (OperationCanceledException) { m_PendingError = "Request timeout"; m_PendingCode = 0; }
            catch (Exception e) { m_PendingError = "Cannot connect to destination host (" + e.Message + ")"; m_PendingCode = 0; }
            finally { m_Arrived = true; }
        }

        // Main thread, once a frame: finished requests become done.
        internal static void Poll()
        {
            UnityWebRequest[] running;
            lock (s_Running) running = s_Running.ToArray();
            foreach (UnityWebRequest r in running)
            {
                if (!r.m_Arrived) continue;
                lock (s_Running) s_Running.Remove(r);
                if (r.m_Generation != s_Generation) continue;
                r.Finish();
            }
        }

        void Finish()
        {
            responseCode = m_PendingCode;
            error = m_PendingError;
            if (downloadHandler != null) downloadHandler.m_Data = m_PendingData;
            isDone = true;
            m_Op.Complete();
        }

        internal static void Reset()
        {
            s_Generation++;
            lock (s_Running) s_Running.Clear();
        }

        /// <summary>
        /// Empty in this stub, while Unity aborts a request still in flight and frees its
        /// resources; here the background fetch runs on, and Poll can still complete the request
        /// afterwards.
        /// </summary>
        public void Dispose() { }

        // GAME_HOSTS: "host=127.0.0.1:5080,other=127.0.0.1:5081". A mapped host becomes http://that/ with path and query kept.
        internal static string Rewrite(string url)
        {
            string map = Environment.GetEnvironmentVariable("GAME_HOSTS");
            if (string.IsNullOrEmpty(map) || string.IsNullOrEmpty(url)) return url;
            Uri uri;
            if (!Uri.TryCreate(url, UriKind.Absolute, out uri) || uri.IsFile) return url;
            foreach (string entry in map.Split(','))
            {
                int eq = entry.IndexOf('=');
                if (eq <= 0) continue;
                if (!string.Equals(entry.Substring(0, eq).Trim(), uri.Host, StringComparison.OrdinalIgnoreCase)) continue;
                return "http://" + entry.Substring(eq + 1).Trim() + uri.PathAndQuery;
            }
            return url;
        }
    }
}

namespace UnityEngine
{
    using UnityEngine.Networking;

    public class WWW : CustomYieldInstruction, IDisposable
    {
        readonly UnityWebRequest m_Request;
        AssetBundle m_Bundle;
        Texture2D m_Texture;

        readonly string m_Url;

        public WWW(string url)
        {
            m_Url = url;
            m_Request = UnityWebRequest.Get(url);
            m_Request.SendWebRequest();
        }

        public bool isDone { get { return m_Request.isDone; } }
        /// <summary>
        /// Only 0 or 1 in this stub, while Unity reports the fraction downloaded so far.
        /// </summary>
        public float progress { get { return m_Request.isDone ? 1f : 0f; } }
        public string error { get { return m_Request.error; } }
        public byte[] bytes { get { return m_Request.isDone && m_Request.downloadHandler.data != null ? m_Request.downloadHandler.data : new byte[0]; } }
        public string text { get { return m_Request.isDone ? m_Request.downloadHandler.text : ""; } }
        public override bool keepWaiting { get { return !m_Request.isDone; } }

        public Texture2D texture
        {
            get
            {
                if (m_Texture == null)
                {
                    m_Texture = new Texture2D(2, 2) { name = System.IO.Path.GetFileNameWithoutExtension(PathOf(m_Url)) };
                    m_Texture.LoadImage(bytes);
                }
                return m_Texture;
            }
        }

        public AssetBundle assetBundle
        {
            get
            {
                if (m_Bundle == null && isDone && error == null) m_Bundle = AssetBundle.FromBytes(bytes, PathOf(m_Url));
                return m_Bundle;
            }
        }

        static string PathOf(string url)
        {
            Uri uri;
            return Uri.TryCreate(url, UriKind.Absolute, out uri) ? uri.AbsolutePath : url;
        }

        public void Dispose() { m_Request.Dispose(); }
    }
}
