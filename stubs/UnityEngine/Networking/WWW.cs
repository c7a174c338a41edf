// Stand-in for the Unity engine (UnityEngine): WWW (with ThreadPriority, and AssetBundle and
// AssetBundleRequest, which find nothing), doing real HTTP through System.Net.Http (and
// reading file:// URLs from disk, jar:file:// URLs from the APK's zip). The request starts when
// the object is made; isDone turns true when the reply has come; text, bytes, error and responseHeaders then hold the reply, as the
// engine gives them (header names in upper case, HTTP failures as "404 Not Found").
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace UnityEngine
{
    public class WWW : CustomYieldInstruction, IDisposable
    {
        internal const string CannotConnect = "Cannot connect to destination host";
        const string JarFile = "jar:file://";

        static readonly HttpClient Client = new HttpClient { Timeout = Timeout.InfiniteTimeSpan };

        readonly string _url;
        readonly CancellationTokenSource _cancel = new CancellationTokenSource();
        readonly Task _request;
        byte[] _bytes = new byte[0];
        string _error;
        Dictionary<string, string> _responseHeaders = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);

        public WWW(string url) : this(url, null, null)
        {
        }

        public WWW(string url, byte[] postData) : this(url, postData, null)
        {
        }

        public WWW(string url, byte[] postData, Dictionary<string, string> headers)
        {
            _url = url;
            _request = Run(url, postData, headers);
        }

        public string url { get { return _url; } }
        public bool isDone { get { return _request.IsCompleted; } }
        /// <summary>
        /// Only 0 or 1 here; Unity reports the fraction downloaded while the request runs.
        /// </summary>
        public float progress { get { return isDone ? 1f : 0f; } }
        /// <summary>
        /// Stored but never read, so it changes nothing; in Unity it sets the priority of asset
        /// bundle decompression.
        /// </summary>
        public ThreadPriority threadPriority { get; set; }

        public byte[] bytes { get { return isDone ? _bytes : new byte[0]; } }
        public string text { get { return isDone ? Decode(_bytes) : ""; } }
        public string error { get { return isDone ? _error : null; } }

        public Dictionary<string, string> responseHeaders
        {
            get { return isDone ? _responseHeaders : new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase); }
        }

        // A new texture each time it is read, holding the reply's image, as the engine gives it.
        public Texture2D texture
        {
            get
            {
                var result = new Texture2D(2, 2);
                if (isDone)
                    result.LoadImage(_bytes);
                return result;
            }
        }

        // Bundles are the engine's own format, which cannot be read here.
        public AssetBundle assetBundle { get { return null; } }

        public override bool keepWaiting { get { return !isDone; } }

        public void Dispose()
        {
            if (!isDone)
                _cancel.Cancel();
        }

        // The engine's URL escaping: spaces become '+', and bytes outside printable ASCII or among
        // the reserved characters become %xx with lower-case hex.
        public static string EscapeURL(string s)
        {
            if (s == null)
                return null;
            const string forbidden = "@&;:<>=?\"'/\\!#%+$,{}|^[]`";
            var result = new StringBuilder();
            foreach (byte b in Encoding.UTF8.GetBytes(s))
            {
                if (b == ' ')
                    result.Append('+');
                else if (b < 32 || b > 126 || forbidden.IndexOf((char)b) >= 0)
                    result.Append('%').Append(b.ToString("x2"));
                else
                    result.Append((char)b);
            }
            return result.ToString();
        }

        async Task Run(string url, byte[] postData, Dictionary<string, string> headers)
        {
            try
            {
                // A file inside the APK (Android's streaming assets): jar:file://<apk>!/<entry>.
                int inApk = url.IndexOf("!/", StringComparison.Ordinal);
                if (url.StartsWith(JarFile, StringComparison.Ordinal) && inApk > 0)
                {
                    using (var apk = ZipFile.OpenRead(url.Substring(JarFile.Length, inApk - JarFile.Length)))
                    {
                        ZipArchiveEntry entry = apk.GetEntry(url.Substring(inApk + 2));
                        if (entry == null)
                            _error = "Couldn't open file " + url;
                        else
                            using (var read = entry.Open())
                            using (var copy = new MemoryStream())
                            {
                                await read.CopyToAsync(copy, _cancel.Token).ConfigureAwait(false);
                                _bytes = copy.ToArray();
                            }
                    }
                    return;
                }

                Uri uri;
                if (Uri.TryCreate(url, UriKind.Absolute, out uri) && uri.IsFile)
                {
                    string path = uri.LocalPath;
                    if (File.Exists(path))
                        _bytes = await File.ReadAllBytesAsync(path, _cancel.Token).ConfigureAwait(false);
                    else
                        _error = "Couldn't open file " + path;
                    return;
                }

                var request = new HttpRequestMessage(postData != null ? HttpMethod.Post : HttpMethod.Get, url);
                if (postData != null)
                    request.Content = new ByteArrayContent(postData);
                if (headers != null)
                {
                    foreach (var header in headers)
                    {
                        if (!request.Headers.TryAddWithoutValidation(header.Key, header.Value) && request.Content != null)
                        {
                            request.Content.Headers.Remove(header.Key);
                            request.Content.Headers.TryAddWithoutValidation(header.Key, header.Value);
                        }
                    }
                }

                using (var response = await Client.SendAsync(request, _cancel.Token).ConfigureAwait(false))
                {
                    _bytes = await response.Content.ReadAsByteArrayAsync().ConfigureAwait(false);
                    var received = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
                    received["STATUS"] = string.Format("HTTP/{0} {1} {2}", response.Version, (int)response.StatusCode, response.ReasonPhrase);
                    foreach (var header in response.Headers)
                        received[header.Key.ToUpperInvariant()] = string.Join(", ", header.Value);
                    foreach (var header in response.Content.Headers)
                        received[header.Key.ToUpperInvariant()] = string.Join(", ", header.Value);
                    _responseHeaders = received;
                    if ((int)response.StatusCode >= 400)
                        _error = string.Format("{0} {1}", (int)response.StatusCode, response.ReasonPhrase);
                }
            }
            catch (OperationCanceledException)
            {
                _error = "Request aborted";
            }
            catch (Exception)
            {
                _error = CannotConnect;
            }
        }

        internal static string Decode(byte[] data)
        {
            if (data.Length >= 3 && data[0] == 0xEF && data[1] == 0xBB && data[2] == 0xBF)
                return Encoding.UTF8.GetString(data, 3, data.Length - 3);
            return Encoding.UTF8.GetString(data);
        }
    }

    public enum ThreadPriority
    {
        Low = 0,
        BelowNormal = 1,
        Normal = 2,
        High = 4
    }

    public class AssetBundle : Object
    {
    }

    public class AssetBundleRequest : AsyncOperation
    {
        /// <summary>
        /// Always null here; in Unity it holds the loaded asset once the request has finished.
        /// </summary>
        public Object asset { get { return null; } }
    }
}
