// Stand-in for the Unity engine (UnityEngine.Networking): UnityWebRequest with its upload and download
// handlers, doing real HTTP through System.Net.Http. Send() starts the request; the operation it
// returns is done on the first frame after the reply has come.
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace UnityEngine.Networking
{
    public class UnityWebRequest
    {
        static readonly HttpClient Client = new HttpClient { Timeout = Timeout.InfiniteTimeSpan };

        readonly Dictionary<string, string> _headers = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);

        readonly string _url;

        public UnityWebRequest(string url, string method)
        {
            _url = url;
            this.method = method;
        }

        public string method { get; set; }
        public UploadHandler uploadHandler { get; set; }
        public DownloadHandler downloadHandler { get; set; }
        public long responseCode { get; private set; }
        public string error { get; private set; }
        public bool isError { get { return error != null; } }

        public static UnityWebRequest Put(string uri, byte[] bodyData)
        {
            var request = new UnityWebRequest(uri, "PUT");
            request.uploadHandler = new UploadHandlerRaw(bodyData);
            request.downloadHandler = new DownloadHandlerBuffer();
            return request;
        }

        // As the engine does, a string body is URL-escaped and sent as a form.
        public static UnityWebRequest Post(string uri, string postData)
        {
            var request = new UnityWebRequest(uri, "POST");
            var upload = new UploadHandlerRaw(Encoding.UTF8.GetBytes(WWW.EscapeURL(postData)));
            upload.contentType = "application/x-www-form-urlencoded";
            request.uploadHandler = upload;
            request.downloadHandler = new DownloadHandlerBuffer();
            return request;
        }

        public void SetRequestHeader(string name, string value)
        {
            _headers[name] = value;
        }

        /// <summary>
        /// Every call starts a fresh request from the current settings; Unity allows a request to
        /// be sent only once and throws on a second call.
        /// </summary>
        public AsyncOperation Send()
        {
            var operation = new UnityWebRequestAsyncOperation();
            operation.Watch(Run());
            return operation;
        }

        async Task Run()
        {
            try
            {
                var request = new HttpRequestMessage(new HttpMethod(method), _url);
                if (uploadHandler != null && uploadHandler.data != null)
                {
                    request.Content = new ByteArrayContent(uploadHandler.data);
                    if (uploadHandler.contentType != null)
                        request.Content.Headers.TryAddWithoutValidation("Content-Type", uploadHandler.contentType);
                }
                foreach (var header in _headers)
                {
                    if (request.Headers.TryAddWithoutValidation(header.Key, header.Value))
                        continue;
                    if (request.Content != null)
                    {
                        // A header set on the request wins over the upload handler's content type.
                        request.Content.Headers.Remove(header.Key);
                        request.Content.Headers.TryAddWithoutValidation(header.Key, header.Value);
                    }
                }

                using (var response = await Client.SendAsync(request).ConfigureAwait(false))
                {
                    byte[] body = await response.Content.ReadAsByteArrayAsync().ConfigureAwait(false);
                    responseCode = (long)response.StatusCode;
                    if (downloadHandler != null)
                        downloadHandler.data = body;
                }
            }
            catch (Exception)
            {
                error = WWW.CannotConnect;
            }
        }
    }

    public class UnityWebRequestAsyncOperation : AsyncOperation
    {
        // The reply comes on another thread; the operation completes on the engine's own thread.
        internal void Watch(Task request)
        {
            EngineLoop.AtFrameStart(() =>
            {
                if (request.IsCompleted)
                    Complete();
                else
                    Watch(request);
            });
        }
    }

    public abstract class UploadHandler
    {
        public byte[] data { get; protected set; }
        public string contentType { get; set; }
    }

    public sealed class UploadHandlerRaw : UploadHandler
    {
        public UploadHandlerRaw(byte[] data)
        {
            this.data = data;
        }
    }

    public abstract class DownloadHandler
    {
        public byte[] data { get; internal set; }

        public string text
        {
            get { return data != null ? WWW.Decode(data) : null; }
        }
    }

    public sealed class DownloadHandlerBuffer : DownloadHandler
    {
    }
}
