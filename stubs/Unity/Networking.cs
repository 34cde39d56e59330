// Stand-in for UnityEngine.Networking: web requests and texture downloads, done with HttpClient.
// The request runs in the background; a coroutine that yields its operation resumes in a frame.
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace UnityEngine.Networking
{
    public class UploadHandler { internal byte[] data; }
    public class UploadHandlerRaw : UploadHandler { public UploadHandlerRaw(byte[] data) { this.data = data; } }

    public class DownloadHandler
    {
        public byte[] data { get; internal set; }
        public string text => data == null ? null : Encoding.UTF8.GetString(data);
    }
    public class DownloadHandlerBuffer : DownloadHandler { }

    public class DownloadHandlerTexture : DownloadHandler
    {
        /// <summary>The picture's size is read from a PNG header; anything else gives no texture.</summary>
        public static Texture2D GetContent(UnityWebRequest www)
        {
            var d = www.downloadHandler.data;
            // Only the width and height are read from a PNG header, and JPEG data gives null;
            // Unity decodes PNG and JPEG into a texture with pixels.
            if (d == null || d.Length < 24 || d[1] != 'P' || d[2] != 'N' || d[3] != 'G') return null;
            int Read(int at) => d[at] << 24 | d[at + 1] << 16 | d[at + 2] << 8 | d[at + 3];
            return new Texture2D(Read(16), Read(20)) { name = www.url };
        }
    }

    public static class UnityWebRequestTexture
    {
        public static UnityWebRequest GetTexture(string uri) => new UnityWebRequest(uri, "GET") { downloadHandler = new DownloadHandlerTexture() };
    }

    public class UnityWebRequestAsyncOperation : AsyncOperation { }

    public class UnityWebRequest
    {
        public enum Result { InProgress, Success, ConnectionError, ProtocolError }
        /// <summary>
        /// One shared client gives every request a fixed 10-second timeout, while
        /// UnityWebRequest.timeout defaults to 0, meaning no timeout.
        /// </summary>
        static readonly HttpClient client = new HttpClient { Timeout = TimeSpan.FromSeconds(10) };
        readonly Dictionary<string, string> headers = new Dictionary<string, string>();
        public string url, method;
        public UploadHandler uploadHandler;
        public DownloadHandler downloadHandler;
        public long responseCode { get; private set; }
        public string error { get; private set; }
        public Result result { get; private set; }

        public UnityWebRequest(string url, string method) { this.url = url; this.method = method; }
        public static UnityWebRequest Get(string uri) => new UnityWebRequest(uri, "GET") { downloadHandler = new DownloadHandlerBuffer() };
        public void SetRequestHeader(string name, string value) => headers[name] = value;

        public UnityWebRequestAsyncOperation SendWebRequest()
        {
            var op = new UnityWebRequestAsyncOperation();
            Task.Run(async () =>
            {
                try
                {
                    var message = new HttpRequestMessage(new HttpMethod(method), url);
                    if (uploadHandler != null)
                    {
                        message.Content = new ByteArrayContent(uploadHandler.data);
                        if (headers.TryGetValue("Content-Type", out var type)) message.Content.Headers.TryAddWithoutValidation("Content-Type", type);
                    }
                    foreach (var h in headers)
                        if (h.Key != "Content-Type") message.Headers.TryAddWithoutValidation(h.Key, h.Value);
                    var response = await client.SendAsync(message);
                    responseCode = (long)response.StatusCode;
                    if (downloadHandler != null) downloadHandler.data = await response.Content.ReadAsByteArrayAsync();
                    error = response.IsSuccessStatusCode ? null : "HTTP/1.1 " + responseCode + " " + response.ReasonPhrase;
                    result = response.IsSuccessStatusCode ? Result.Success : Result.ProtocolError;
                }
                catch (Exception e)
                {
                    error = "Cannot connect to destination host: " + e.Message;
                    result = Result.ConnectionError;
                }
                op.isDone = true;
            });
            return op;
        }
    }
}
