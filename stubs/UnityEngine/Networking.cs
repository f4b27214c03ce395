// Stand-in for the Unity engine: UnityWebRequest, WWW and WWWForm; real HTTP, run synchronously when sent.
using System;
using System.Globalization;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Net.Sockets;
using System.Text;
using UnityEngine.Networking;

namespace UnityEngine
{
    /// <summary>
    /// Unlike Unity, where a request runs in the background over several frames, each request here
    /// has its result, error, response code and handler data set before SendWebRequest returns, so
    /// a WWW is complete as soon as it is constructed and the returned operation reports done at
    /// once.
    /// </summary>
    public class WWWForm
    {
        readonly StringBuilder body = new StringBuilder();
        public void AddField(string fieldName, string value)
        {
            if (body.Length > 0) body.Append('&');
            body.Append(WebUtility.UrlEncode(fieldName)).Append('=').Append(WebUtility.UrlEncode(value ?? ""));
        }
        public void AddField(string fieldName, int i) => AddField(fieldName, i.ToString(CultureInfo.InvariantCulture));
        public byte[] data => Encoding.UTF8.GetBytes(body.ToString());
    }

    public class WWW : CustomYieldInstruction
    {
        readonly UnityWebRequest request;
        public WWW(string url, WWWForm form) { request = UnityWebRequest.Post(url, form); request.SendWebRequest(); }
        public override bool keepWaiting => false;
        public bool isDone => true;
        public string error => request.error;
        public string text => request.downloadHandler.text;
        public byte[] bytes => request.downloadHandler.data;
    }
}

namespace UnityEngine.Networking
{
    public class UnityWebRequest : IDisposable
    {
        public enum Result { InProgress, Success, ConnectionError, ProtocolError, DataProcessingError }

        /// <summary>
        /// Every HTTP request gets this fixed 5-second limit and there is no per-request timeout
        /// property, whereas Unity's UnityWebRequest.timeout defaults to 0, meaning no limit.
        /// </summary>
        static readonly HttpClient client = new HttpClient(new SocketsHttpHandler { UseProxy = false }) { Timeout = TimeSpan.FromSeconds(5) };
        byte[] body;
        string contentType;

        public string url { get; set; }
        public string method { get; set; }
        public DownloadHandler downloadHandler { get; set; }
        public Result result { get; private set; } = Result.InProgress;
        public string error { get; private set; }
        public bool isDone { get; private set; }
        public long responseCode { get; private set; }

        public UnityWebRequest(string url, string method) { this.url = url; this.method = method; }

        public static UnityWebRequest Get(string uri) => new UnityWebRequest(uri, "GET") { downloadHandler = new DownloadHandlerBuffer() };
        public static UnityWebRequest Post(string uri, WWWForm form) => new UnityWebRequest(uri, "POST")
        {
            downloadHandler = new DownloadHandlerBuffer(), body = form.data, contentType = "application/x-www-form-urlencoded"
        };
        public static string EscapeURL(string s) => WebUtility.UrlEncode(s);

        // The request runs here, to the end (5 s timeout), so the caller's yield resumes next frame.
        public UnityWebRequestAsyncOperation SendWebRequest()
        {
            byte[] data = Array.Empty<byte>();
            try
            {
                if (url.StartsWith("file://", StringComparison.OrdinalIgnoreCase))
                {
                    string path = url.Substring(7);
                    if (!File.Exists(path)) path = Uri.UnescapeDataString(path);
                    data = File.ReadAllBytes(path);
                    responseCode = 200;
                }
                else
                {
                    using var req = new HttpRequestMessage(new HttpMethod(method), Redirect(url));
                    if (body != null)
                    {
                        req.Content = new ByteArrayContent(body);
                        req.Content.Headers.ContentType = MediaTypeHeaderValue.Parse(contentType);
                    }
                    using var resp = client.Send(req);
                    data = resp.Content.ReadAsByteArrayAsync().GetAwaiter().GetResult();
                    responseCode = (long)resp.StatusCode;
                    if (responseCode >= 400)
                    {
                        result = Result.ProtocolError;
                        error = "HTTP/1.1 " + responseCode + " " + resp.ReasonPhrase;
                    }
                }
            }
            catch (Exception e)
            {
                result = Result.ConnectionError;
                error = e is System.Threading.Tasks.TaskCanceledException ? "Request timeout"
                    : e.InnerException is SocketException se && se.SocketErrorCode == SocketError.HostNotFound ? "Cannot resolve destination host"
                    : "Cannot connect to destination host";
            }
            if (result == Result.InProgress) result = Result.Success;
            downloadHandler?.Receive(data, result == Result.Success);
            isDone = true;
            return new UnityWebRequestAsyncOperation(this);
        }

        // With Host.Server set, http(s) requests go to that server, keeping path and query.
        static string Redirect(string url)
        {
            string server = Host.Server;
            int i = url.IndexOf("://", StringComparison.Ordinal);
            if (string.IsNullOrEmpty(server) || i < 0) return url;
            string scheme = url.Substring(0, i).ToLowerInvariant();
            if (scheme != "http" && scheme != "https") return url;
            int p = url.IndexOfAny(new[] { '/', '?' }, i + 3);
            string rest = p < 0 ? "/" : url[p] == '?' ? "/" + url.Substring(p) : url.Substring(p);
            return server.TrimEnd('/') + rest;
        }

        /// <summary>
        /// Dispose does nothing here, whereas Unity's releases the request's native resources.
        /// </summary>
        public void Dispose() { }
    }

    public class UnityWebRequestAsyncOperation : AsyncOperation
    {
        public UnityWebRequest webRequest { get; }
        internal UnityWebRequestAsyncOperation(UnityWebRequest request) { webRequest = request; }
        public override bool isDone => webRequest.isDone;
    }

    public class DownloadHandler : IDisposable
    {
        public byte[] data { get; private set; } = Array.Empty<byte>();
        public string text => Encoding.UTF8.GetString(data);
        internal virtual void Receive(byte[] bytes, bool success) { data = bytes; }
        public void Dispose() { }
    }

    public class DownloadHandlerBuffer : DownloadHandler { }

    public class DownloadHandlerAudioClip : DownloadHandler
    {
        /// <summary>
        /// Both arguments are ignored here, whereas Unity uses the audio type to decode the
        /// download into a playable clip.
        /// </summary>
        public DownloadHandlerAudioClip(string uri, AudioType audioType) { }
        public AudioClip audioClip { get; private set; }

        internal override void Receive(byte[] bytes, bool success)
        {
            base.Receive(bytes, success);
            // The clip gets only an estimated length and a load state, with no sample data,
            // whereas Unity decodes the audio into the clip.
            audioClip = new AudioClip { length = Mp3Length(bytes), loadState = success ? AudioDataLoadState.Loaded : AudioDataLoadState.Failed };
        }

        public static AudioClip GetContent(UnityWebRequest www) => (www.downloadHandler as DownloadHandlerAudioClip)?.audioClip;

        // Seconds of a constant-bitrate MP3 from its first layer III frame header (bytes * 8 / bitrate); 0 for anything else.
        static float Mp3Length(byte[] d)
        {
            for (int i = 0; i + 2 < d.Length; i++)
                if (d[i] == 0xFF && (d[i + 1] & 0xE6) == 0xE2)
                {
                    int[] kbps = (d[i + 1] & 0x08) != 0
                        ? new[] { 0, 32, 40, 48, 56, 64, 80, 96, 112, 128, 160, 192, 224, 256, 320, 0 }
                        : new[] { 0, 8, 16, 24, 32, 40, 48, 56, 64, 80, 96, 112, 128, 144, 160, 0 };
                    int rate = kbps[d[i + 2] >> 4];
                    return rate == 0 ? 0f : d.Length * 8f / (rate * 1000f);
                }
            return 0f;
        }
    }

    public static class UnityWebRequestMultimedia
    {
        public static UnityWebRequest GetAudioClip(string uri, AudioType audioType)
            => new UnityWebRequest(uri, "GET") { downloadHandler = new DownloadHandlerAudioClip(uri, audioType) };
    }
}
