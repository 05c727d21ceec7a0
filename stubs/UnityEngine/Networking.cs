// Stand-in for UnityEngine.Networking: UnityWebRequest over System.Net.Http.HttpClient. A request
// is sent when the script yields it, and is done by the next frame.
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading.Tasks;

namespace UnityEngine
{
    public class WWWForm
    {
        internal readonly List<(string field, byte[] data, string file, string mime)> parts = new List<(string, byte[], string, string)>();
        public void AddBinaryData(string fieldName, byte[] contents, string fileName = null, string mimeType = null) =>
            parts.Add((fieldName, contents, fileName ?? "file.dat", mimeType ?? "application/octet-stream"));
    }
}

namespace UnityEngine.Networking
{
    public class DownloadHandler
    {
        public byte[] data { get; internal set; }
        public string text => data == null ? "" : System.Text.Encoding.UTF8.GetString(data);
    }

    public class DownloadHandlerBuffer : DownloadHandler { }

    public class UploadHandler
    {
        public byte[] data { get; protected set; }
        public string contentType { get; set; }
    }

    public class UploadHandlerRaw : UploadHandler
    {
        public UploadHandlerRaw(byte[] data) { this.data = data; }
    }

    public class UnityWebRequestAsyncOperation : AsyncOperation { }

    public class UnityWebRequest : IDisposable
    {
        public enum Result { InProgress, Success, ConnectionError, ProtocolError, DataProcessingError }

        /// <summary>
        /// Every request here has a fixed 10-second timeout. In Unity a request's timeout defaults
        /// to 0, meaning none.
        /// </summary>
        static readonly HttpClient client = new HttpClient { Timeout = TimeSpan.FromSeconds(10) };
        readonly Dictionary<string, string> headers = new Dictionary<string, string>();
        WWWForm form;

        public string url { get; set; }
        public string method { get; set; }
        public DownloadHandler downloadHandler { get; set; }
        public UploadHandler uploadHandler { get; set; }
        public Result result { get; private set; } = Result.InProgress;
        public string error { get; private set; }

        public UnityWebRequest(string url, string method) { this.url = url; this.method = method; }

        public static UnityWebRequest Post(string uri, WWWForm formData) =>
            new UnityWebRequest(uri, "POST") { form = formData, downloadHandler = new DownloadHandlerBuffer() };

        public void SetRequestHeader(string name, string value) => headers[name] = value;

        /// <summary>
        /// The request is sent and the whole response read synchronously on the calling thread, so
        /// the returned operation is already done. Unity's request runs in the background and
        /// finishes on a later frame.
        /// </summary>
        public UnityWebRequestAsyncOperation SendWebRequest()
        {
            var msg = new HttpRequestMessage(new HttpMethod(method), url);
            if (form != null)
            {
                var multi = new MultipartFormDataContent();
                foreach (var p in form.parts)
                {
                    var part = new ByteArrayContent(p.data);
                    part.Headers.ContentType = MediaTypeHeaderValue.Parse(p.mime);
                    multi.Add(part, p.field, p.file);
                }
                msg.Content = multi;
            }
            else if (uploadHandler != null)
            {
                msg.Content = new ByteArrayContent(uploadHandler.data);
                if (uploadHandler.contentType != null) msg.Content.Headers.ContentType = MediaTypeHeaderValue.Parse(uploadHandler.contentType);
            }
            foreach (var h in headers)
            {
                if (h.Key.Equals("Content-Type", StringComparison.OrdinalIgnoreCase))
                {
                    if (msg.Content != null) msg.Content.Headers.ContentType = MediaTypeHeaderValue.Parse(h.Value);
                }
                else msg.Headers.TryAddWithoutValidation(h.Key, h.Value);
            }
            try
            {
                using var resp = client.Send(msg);
                                byte[] body = resp.Content.ReadAsByteArrayAsync().GetAwaiter().GetResult();
                if (downloadHandler != null) downloadHandler.data = body;
                if (resp.IsSuccessStatusCode) result = Result.Success;
                else
                {
                    result = Result.ProtocolError;
                    error = $"HTTP/1.1 {(int)resp.StatusCode} {resp.ReasonPhrase}";
                }
            }
            catch (Exception e) when (e is HttpRequestException || e is TaskCanceledException || e is InvalidOperationException)
            {
                result = Result.ConnectionError;
                error = "Cannot connect to destination host";
            }
            return new UnityWebRequestAsyncOperation { isDone = true };
        }

        public void Dispose() { }
    }
}
