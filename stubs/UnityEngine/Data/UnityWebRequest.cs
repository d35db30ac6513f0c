// Stand-in for the Unity engine (UnityEngine.Networking.UnityWebRequest): real HTTP through HttpClient, to loopback hosts
// only (127.0.0.0/8, localhost, ::1). Any other host fails at once with ConnectionError, without being contacted.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace UnityEngine.Networking
{
    public class UnityWebRequest : IDisposable
    {
        public enum Result { InProgress, Success, ConnectionError, ProtocolError, DataProcessingError }

        private const string CannotConnect = "Cannot connect to destination host";
        private static readonly HttpClient Client = new HttpClient(new SocketsHttpHandler { UseProxy = false, AllowAutoRedirect = false })
        {
            Timeout = Timeout.InfiniteTimeSpan
        };

        private readonly Dictionary<string, string> _requestHeaders = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        private Dictionary<string, string> _responseHeaders;
        private UnityWebRequestAsyncOperation _operation;
        private Task<Response> _task;
        private CancellationTokenSource _cancel;
        private bool _aborted;

        public UnityWebRequest() : this(null, "GET") { }
        public UnityWebRequest(string url) : this(url, "GET") { }
        public UnityWebRequest(string url, string method) : this(url, method, null, null) { }
        public UnityWebRequest(string url, string method, DownloadHandler downloadHandler, UploadHandler uploadHandler)
        {
            this.url = url;
            this.method = method;
            this.downloadHandler = downloadHandler;
            this.uploadHandler = uploadHandler;
        }

        public string url { get; set; }
        public string method { get; set; }
        public int timeout { get; set; }
        public DownloadHandler downloadHandler { get; set; }
        public UploadHandler uploadHandler { get; set; }
        public Result result { get; private set; } = Result.InProgress;
        public string error { get; private set; }
        public long responseCode { get; private set; }
        public bool isDone { get; private set; }

        public void SetRequestHeader(string name, string value) => _requestHeaders[name] = value;
        public string GetResponseHeader(string name) => _responseHeaders != null && _responseHeaders.TryGetValue(name, out var v) ? v : null;

        public static UnityWebRequest Get(string uri) => new UnityWebRequest(uri, "GET", new DownloadHandlerBuffer(), null);

        // As Unity 2020-2021: the string is URL-encoded and sent as application/x-www-form-urlencoded.
        public static UnityWebRequest Post(string uri, string postData)
            => Post(uri, Encoding.UTF8.GetBytes(Uri.EscapeDataString(postData ?? "")), "application/x-www-form-urlencoded");
        public static UnityWebRequest Post(string uri, string postData, string contentType)
            => Post(uri, Encoding.UTF8.GetBytes(postData ?? ""), contentType);
        public static UnityWebRequest Post(string uri, WWWForm formData)
            => Post(uri, formData.data, formData.headers["Content-Type"]);
        public static UnityWebRequest Post(string uri, Dictionary<string, string> formFields)
            => Post(uri, WWWForm.Encode(formFields), "application/x-www-form-urlencoded");
        private static UnityWebRequest Post(string uri, byte[] body, string contentType)
            => new UnityWebRequest(uri, "POST", new DownloadHandlerBuffer(), new UploadHandlerRaw(body) { contentType = contentType });

        public static UnityWebRequest Put(string uri, string bodyData) => Put(uri, Encoding.UTF8.GetBytes(bodyData ?? ""));
        public static UnityWebRequest Put(string uri, byte[] bodyData)
            => new UnityWebRequest(uri, "PUT", new DownloadHandlerBuffer(), new UploadHandlerRaw(bodyData) { contentType = "application/octet-stream" });

        public UnityWebRequestAsyncOperation SendWebRequest()
        {
            if (_operation != null) throw new InvalidOperationException("UnityWebRequest has already been sent; its state cannot be changed");
            _cancel = new CancellationTokenSource();
            if (timeout > 0) _cancel.CancelAfter(TimeSpan.FromSeconds(timeout));
            Uri uri = Uri.TryCreate(url, UriKind.Absolute, out var u) ? u : null;
            _task = IsLoopback(uri)
                ? Send(uri, method ?? "GET", new Dictionary<string, string>(_requestHeaders), uploadHandler?.data, uploadHandler?.contentType, _cancel.Token)
                : Task.FromResult(new Response { Error = CannotConnect });
            _operation = new UnityWebRequestAsyncOperation(this);
            return _operation;
        }

        internal static bool IsLoopback(Uri uri)
        {
            if (uri == null || (uri.Scheme != Uri.UriSchemeHttp && uri.Scheme != Uri.UriSchemeHttps)) return false;
            string host = uri.DnsSafeHost;
            if (string.Equals(host, "localhost", StringComparison.OrdinalIgnoreCase)) return true;
            return IPAddress.TryParse(host, out var ip) && IPAddress.IsLoopback(ip);
        }

        private class Response
        {
            public long Code;
            public string Reason;
            public byte[] Body;
            public Dictionary<string, string> Headers;
            public string Error;
        }

        // Runs off the frame loop; the outcome is applied to the request by Finish(), on the frame loop.
        private static async Task<Response> Send(Uri uri, string method, Dictionary<string, string> headers, byte[] body,
            string contentType, CancellationToken token)
        {
            try
            {
                for (int redirects = 0; ; redirects++)
                {
                    using (var message = new HttpRequestMessage(new HttpMethod(method), uri))
                    {
                        if (body != null)
                        {
                            message.Content = new ByteArrayContent(body);
                            if (!string.IsNullOrEmpty(contentType)) message.Content.Headers.TryAddWithoutValidation("Content-Type", contentType);
                        }
                        foreach (var h in headers)
                        {
                            if (message.Content != null && h.Key.StartsWith("Content-", StringComparison.OrdinalIgnoreCase))
                            {
                                message.Content.Headers.Remove(h.Key);
                                message.Content.Headers.TryAddWithoutValidation(h.Key, h.Value);
                            }
                            else message.Headers.TryAddWithoutValidation(h.Key, h.Value);
                        }
                        using (var response = await Client.SendAsync(message, token).ConfigureAwait(false))
                        {
                            int code = (int)response.StatusCode;
                            var location = response.Headers.Location;
                            if (code >= 300 && code < 400 && location != null && redirects < 32)
                            {
                                uri = location.IsAbsoluteUri ? location : new Uri(uri, location);
                                if (!IsLoopback(uri)) return new Response { Error = CannotConnect };
                                if (code != 307 && code != 308) { method = "GET"; body = null; }
                                continue;
                            }
                            var result = new Response
                            {
                                Code = code,
                                Reason = response.ReasonPhrase,
                                Body = await response.Content.ReadAsByteArrayAsync(token).ConfigureAwait(false),
                                Headers = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase)
                            };
                            foreach (var h in response.Headers.Concat(response.Content.Headers)) result.Headers[h.Key] = string.Join(", ", h.Value);
                            return result;
                        }
                    }
                }
            }
            catch (OperationCanceledException)
            {
                return new Response { Error = "Request timeout" };
            }
            catch (Exception)
            {
                // Any other failure, such as a refused connection or a TLS error, yields this one
                // message here, whereas Unity reports some of them with their own messages.
                return new Response { Error = CannotConnect };
            }
        }

        // Called by the operation on the frame loop: true once the request has its outcome.
        internal bool Finish()
        {
            if (isDone) return true;
            if (_aborted) { Fail(Result.ConnectionError, "Request aborted"); return true; }
            if (_task == null || !_task.IsCompleted) return false;
            var r = _task.Result;
            if (r.Error != null) { Fail(Result.ConnectionError, r.Error); return true; }
            responseCode = r.Code;
            _responseHeaders = r.Headers;
            string processingError = downloadHandler?.Receive(r.Body ?? Array.Empty<byte>(), r.Code < 400);
            if (r.Code >= 400) Fail(Result.ProtocolError, $"HTTP/1.1 {r.Code} {r.Reason}");
            else if (processingError != null) Fail(Result.DataProcessingError, processingError);
            else { result = Result.Success; isDone = true; }
            return true;
        }

        private void Fail(Result failure, string message)
        {
            result = failure;
            error = message;
            isDone = true;
        }

        public void Abort()
        {
            if (isDone) return;
            _aborted = true;
            _cancel?.Cancel();
        }

        public void Dispose()
        {
            if (!isDone) Abort();
            downloadHandler?.Dispose();
            uploadHandler?.Dispose();
        }
    }

    public class UnityWebRequestAsyncOperation : AsyncOperation
    {
        internal UnityWebRequestAsyncOperation(UnityWebRequest request) { webRequest = request; }

        public UnityWebRequest webRequest { get; }

        protected internal override void Poll()
        {
            if (webRequest.Finish()) Complete();
        }
    }
}
