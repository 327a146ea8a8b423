// Stand-in for the Unity engine's UnityWebRequest (UnityEngine.Networking): a real HTTP request through System.Net.Http
// (a file:// URL reads the local file). SendWebRequest starts it; at the first frame start after the response (or the failure) result, error and the download
// handler's data are set and the operation is done. An HTTP status of 400 or more is a ProtocolError.
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading;
using System.Threading.Tasks;

namespace UnityEngine.Networking
{
    public class UnityWebRequest : IDisposable
    {
        public enum Result
        {
            InProgress,
            Success,
            ConnectionError,
            ProtocolError,
            DataProcessingError
        }

        private static readonly HttpClient s_Client = new HttpClient { Timeout = System.Threading.Timeout.InfiniteTimeSpan };

        private readonly Dictionary<string, string> m_Headers = new Dictionary<string, string>();
        private CancellationTokenSource m_Cancel;

        public UnityWebRequest(string url, string method)
        {
            this.url = url;
            this.method = method;
        }

        public string url { get; set; }

        public string method { get; set; }

        public DownloadHandler downloadHandler { get; set; }

        public UploadHandler uploadHandler { get; set; }

        // Seconds before the request is given up; 0 waits for ever.
        public int timeout { get; set; }

        public Result result { get; private set; } = Result.InProgress;

        public string error { get; private set; }

        public static UnityWebRequest Get(string uri)
        {
            UnityWebRequest request = new UnityWebRequest(uri, "GET");
            request.downloadHandler = new DownloadHandlerBuffer();
            return request;
        }

        public static UnityWebRequest Post(string uri, WWWForm formData)
        {
            UnityWebRequest request = new UnityWebRequest(uri, "POST");
            request.uploadHandler = new UploadHandlerRaw(formData.data) { contentType = formData.contentType };
            request.downloadHandler = new DownloadHandlerBuffer();
            return request;
        }

        // Percent-encodes s for a URL, a space as '+'.
        public static string EscapeURL(string s)
        {
            return WebUtility.UrlEncode(s);
        }

        public void SetRequestHeader(string name, string value)
        {
            m_Headers[name] = value;
        }

        /// <summary>
        /// Each call here makes a new token source and starts another transfer, whereas Unity
        /// throws an InvalidOperationException when a request that has already been sent is sent
        /// again.
        /// </summary>
        public UnityWebRequestAsyncOperation SendWebRequest()
        {
            m_Cancel = timeout > 0 ? new CancellationTokenSource(TimeSpan.FromSeconds(timeout)) : new CancellationTokenSource();
            Uri uri = new Uri(url);
            Task<(HttpStatusCode status, string reason, byte[] body)> exchange = uri.IsFile ? ReadFile(uri.LocalPath, m_Cancel.Token) : Exchange(BuildMessage(), m_Cancel.Token);
            return new UnityWebRequestAsyncOperation(() =>
            {
                if (!exchange.IsCompleted)
                {
                    return false;
                }
                Finish(exchange);
                return true;
            });
        }

        private HttpRequestMessage BuildMessage()
        {
            HttpRequestMessage message = new HttpRequestMessage(new HttpMethod(method), url);
            if (uploadHandler != null)
            {
                message.Content = new ByteArrayContent(uploadHandler.data ?? new byte[0]);
                if (uploadHandler.contentType != null)
                {
                    message.Content.Headers.TryAddWithoutValidation("Content-Type", uploadHandler.contentType);
                }
            }
            foreach (KeyValuePair<string, string> header in m_Headers)
            {
                if (!message.Headers.TryAddWithoutValidation(header.Key, header.Value) && message.Content != null)
                {
                    message.Content.Headers.Remove(header.Key);
                    message.Content.Headers.TryAddWithoutValidation(header.Key, header.Value);
                }
            }
            return message;
        }

        private static async Task<(HttpStatusCode, string, byte[])> Exchange(HttpRequestMessage message, CancellationToken cancel)
        {
            using (message)
            using (HttpResponseMessage response = await s_Client.SendAsync(message, cancel).ConfigureAwait(false))
            {
                byte[] body = await response.Content.ReadAsByteArrayAsync(cancel).ConfigureAwait(false);
                return (response.StatusCode, response.ReasonPhrase, body);
            }
        }

        // A file:// URL reads the local file, as Unity does.
        private static async Task<(HttpStatusCode, string, byte[])> ReadFile(string path, CancellationToken cancel)
        {
            byte[] body = await System.IO.File.ReadAllBytesAsync(path, cancel).ConfigureAwait(false);
            return (HttpStatusCode.OK, "OK", body);
        }

        private void Finish(Task<(HttpStatusCode status, string reason, byte[] body)> exchange)
        {
            if (exchange.IsCanceled || exchange.Exception?.GetBaseException() is OperationCanceledException)
            {
                result = Result.ConnectionError;
                error = "Request timeout";
                return;
            }
            if (exchange.IsFaulted)
            {
                result = Result.ConnectionError;
                // Every fault other than a cancellation gets this one message in this stub,
                // whereas Unity reports different errors for different failures, such as a host
                // name that cannot be resolved.
                error = "Cannot connect to destination host";
                return;
            }
            (HttpStatusCode status, string reason, byte[] body) = exchange.Result;
            downloadHandler?.ReceiveData(body);
            if ((int)status >= 400)
            {
                result = Result.ProtocolError;
                error = "HTTP/1.1 " + (int)status + " " + reason;
                return;
            }
            result = Result.Success;
        }

        /// <summary>
        /// Only the transfer is cancelled and its token source released here; downloadHandler and
        /// uploadHandler are left undisposed, whereas Unity by default disposes both along with the
        /// request.
        /// </summary>
        public void Dispose()
        {
            m_Cancel?.Cancel();
            m_Cancel?.Dispose();
            m_Cancel = null;
        }
    }
}
