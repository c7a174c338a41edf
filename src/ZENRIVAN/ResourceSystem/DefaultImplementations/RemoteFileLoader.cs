/*
 * Downloads URLs to local paths through a queue, with at most _maxRequestsCount WebClients active
 * at once and a retry budget for each request. LoadFile queues a request and LoadNextRequest
 * starts it when a slot is free, downloading to a ".tmp" file next to the target. Progress and
 * completion handlers find the request by its WebClient in _activeRequests. A finished download is
 * moved over the target, and a failed one is retried until attempts run out. _lock guards the
 * queue and the active-request map.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Net;
using ZENRIVAN.Common.Net;
using ZENRIVAN.Common.Responses;
using ZENRIVAN.ResourceSystem.Common;
using ZENRIVAN.ResourceSystem.Infrastructure;
using UnityEngine;
using Debug = UnityEngine.Debug;

namespace ZENRIVAN.ResourceSystem.DefaultImplementations
{
    public class RemoteFileLoader : IFileLoader
    {
        private readonly short _maxRequestsCount;
        private readonly short _maxAttempts;
        private readonly int _connectionTimeout;
        private readonly Dictionary<WebClient, DownloadFileRequest> _activeRequests;
        private readonly Queue<DownloadFileRequest> _queue;
        private readonly object _lock = new object();

        private class DownloadFileRequest
        {
            public DownloadFileRequest(Uri uri, string localPath, OnProgress progress, Action<SimpleResponse> onResponse, short attemptsLeft)
            {
                Uri = uri;
                LocalPath = localPath;
                Progress = progress;
                OnResponse = onResponse;
                AttemptsLeft = attemptsLeft;
            }

            public Uri Uri { get; private set; }
            public string LocalPath { get; private set; }
            /// <summary>
            /// Downloads land here first, so a partial file never replaces LocalPath; "a.bin"
            /// downloads to "a.bin.tmp".
            /// </summary>
            public string LocalTempPath { get { return string.Format("{0}.tmp", LocalPath); } }
            public OnProgress Progress { get; private set; }
            public Action<SimpleResponse> OnResponse { get; private set; }
            /// <summary>
            /// Decremented at the start of each attempt; with the default of 5 a request gets five
            /// tries.
            /// </summary>
            public short AttemptsLeft { get; set; }
            public ExWebClient WebClient { get; set; }
            /// <summary>
            /// Updated by progress events; completion counts as success only when it is 0.
            /// </summary>
            public long BytesLeft { get; set; }
        }

        public RemoteFileLoader(short maxRequestsCount = 10, short maxAttempts = 5, int connectionTimeout = 10*1000)
        {
            _maxRequestsCount = maxRequestsCount;
            _maxAttempts = maxAttempts;
            _connectionTimeout = connectionTimeout;
            _queue = new Queue<DownloadFileRequest>();
            _activeRequests = new Dictionary<WebClient, DownloadFileRequest>();
        }

        public void LoadFile(string url, string path, OnProgress onProgress, Action<SimpleResponse> onResponse)
        {
            Debug.Log(string.Format("Download url '{0}' to '{1}'", url, path));
            Uri uri;
            try
            {
                uri = new Uri(url);
            }
            catch(Exception ex)
            {
                // A malformed URL is reported at once through onResponse and never enters the
                // queue.
                onResponse.Call(ex);
                return;
            }
            var request = new DownloadFileRequest(uri, path, onProgress, onResponse, _maxAttempts);
            lock (_lock)
            {
                _queue.Enqueue(request);
            }
            // Called after every enqueue; it starts nothing while all slots are busy.
            LoadNextRequest();
        }

        private void LoadNextRequest()
        {
            lock (_lock)
            {
                // Starts at most one request per call, so each completion calls it again to drain
                // the queue.
                if (_queue.Count == 0 || _activeRequests.Count >= _maxRequestsCount)
                {
                    return;
                }
                var request = _queue.Dequeue();
                var webClient = CreateWebClient();
                request.WebClient = webClient;
                // The WebClient is the key that the event handlers use to find their request.
                _activeRequests.Add(webClient, request);
                DownloadFile(request);
            }
        }

        private void DownloadFile(DownloadFileRequest request)
        {
            request.AttemptsLeft--;

            // The target directory is created if missing before each attempt.
            string dir = Path.GetDirectoryName(request.LocalTempPath);
            if (!Directory.Exists(dir))
            {
                Directory.CreateDirectory(dir);
            }

            request.WebClient.DownloadFileAsync(request.Uri, request.LocalTempPath);
        }

        private ExWebClient CreateWebClient()
        {
            var webClient = new ExWebClient{Timeout = _connectionTimeout};
            webClient.DownloadProgressChanged += OnProgressChanged;
            webClient.DownloadFileCompleted += OnDownloadFileComplete;
            return webClient;
        }

        private void OnProgressChanged(object sender, DownloadProgressChangedEventArgs e)
        {
            var webClient = (WebClient) sender;
            DownloadFileRequest request;
            // Progress events arrive on pool threads in any order: one that comes after its
            // download's completion finds no request, and is skipped.
            lock (_lock)
            {
                if (!_activeRequests.TryGetValue(webClient, out request))
                    return;
            }
            // A negative total means the size is unknown: no progress is reported and BytesLeft is
            // 0; otherwise 300 of 1200 bytes reports 0.25 and leaves BytesLeft at 900.
            if (e.TotalBytesToReceive >= 0)
            {
                request.Progress.Invoke(e.BytesReceived*1f/e.TotalBytesToReceive);
            }
            request.BytesLeft = e.TotalBytesToReceive < 0 ? 0 : (e.TotalBytesToReceive - e.BytesReceived);
        }

        private void OnDownloadFileComplete(object sender, AsyncCompletedEventArgs eventArgs)
        {
            var webClient = (WebClient) sender;
            var request = _activeRequests[webClient];

            var error = eventArgs.Error;

            // A download that ends with bytes still expected counts as failed even without an
            // error.
            var ok = !eventArgs.Cancelled && eventArgs.Error == null && request.BytesLeft == 0;

            if (ok)
            {
                // The slot is freed before the move, so the next queued download can start
                // meanwhile.
                RemoveActiveRequest(request);
                LoadNextRequest();

                try
                {
                    // The old file is deleted first, since File.Move fails when the destination
                    // exists.
                    File.Delete(request.LocalPath);
                    string dir = Path.GetDirectoryName(request.LocalPath);
                    if (!Directory.Exists(dir))
                    {
                        Directory.CreateDirectory(dir);
                    }
                    File.Move(request.LocalTempPath, request.LocalPath);
                    request.OnResponse.Call();
                    return;
                }
                catch(Exception ex)
                {
                    error = ex;
                }
            }

            // Retries after a failed download reuse the same WebClient and its dictionary entry;
            // after a failed move the request, already removed, is queued again.
            if (request.AttemptsLeft > 0)
            {
                if (ok)
                {
                    lock (_lock)
                    {
                        _queue.Enqueue(request);
                    }
                    LoadNextRequest();
                }
                else
                {
                    // A failed download is retried right away on its own WebClient.
                    DownloadFile(request);
                }
            }
            else
            {
                // With attempts exhausted, the temp file is removed, the slot freed and the last
                // error passed to the callback.
                File.Delete(request.LocalTempPath);
                RemoveActiveRequest(request);
                LoadNextRequest();
                request.OnResponse.Call(error);
            }
        }

        private void RemoveActiveRequest(DownloadFileRequest request)
        {
            lock (_lock)
            {
                // Handlers are detached so the dropped WebClient no longer calls back into the
                // loader.
                _activeRequests.Remove(request.WebClient);
                request.WebClient.DownloadProgressChanged -= OnProgressChanged;
                request.WebClient.DownloadFileCompleted -= OnDownloadFileComplete;
            }

        }
    }
}
