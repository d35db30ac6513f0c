// Stand-in for the game's web servers: one HttpListener on http://127.0.0.1:<port>/ serving the HTTP API (any path whose
// last segment is an endpoint name, e.g. POST /LoadGameData with a JSON object body) and the assets under /assets/.
// Usable in-process by tests: Start(0) picks a free port; Store is the live data; Calls lists the API calls received.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using System.Web;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Backend
{
    public class ApiCall
    {
        public string Endpoint;
        public string Event;
        public JObject Parameters;
        public override string ToString() => Event == null ? Endpoint : Endpoint + " " + Event;
    }

    public class BackendServer : IDisposable
    {
        private HttpListener _listener;
        private readonly List<ApiCall> _calls = new List<ApiCall>();

        public Store Store { get; }
        public Api Api { get; }
        public AssetServer Assets { get; }
        public int Port { get; private set; }
        public string Url => $"http://127.0.0.1:{Port}/";
        public string ApiUrl => Url;
        public string AssetsUrl => Url + "assets/";
        public Action<string> Log { get; set; }
        public bool IsRunning => _listener?.IsListening == true;

        public BackendServer(Store store = null)
        {
            Store = store ?? new Store();
            Api = new Api(Store);
            Assets = new AssetServer(Store);
        }

        public static BackendServer StartNew(int port = 0, string seedPath = null)
        {
            var server = new BackendServer(new Store(seedPath));
            server.Start(port);
            return server;
        }

        public List<ApiCall> Calls { get { lock (_calls) return _calls.ToList(); } }

        // Port 0: a free loopback port, then in Port.
        public void Start(int port = 0)
        {
            for (int attempt = 0; ; attempt++)
            {
                int p = port != 0 ? port : FreePort();
                var listener = new HttpListener();
                listener.Prefixes.Add($"http://127.0.0.1:{p}/");
                try { listener.Start(); }
                catch (HttpListenerException) when (port == 0 && attempt < 10) { listener.Close(); continue; }
                _listener = listener;
                Port = p;
                break;
            }
            var l = _listener;
            Task.Run(async () =>
            {
                while (l.IsListening)
                {
                    HttpListenerContext ctx;
                    try { ctx = await l.GetContextAsync().ConfigureAwait(false); }
                    catch (Exception) { break; }
                    _ = Task.Run(() => Serve(ctx));
                }
            });
        }

        public void Stop()
        {
            var l = _listener;
            _listener = null;
            if (l == null) return;
            try { l.Stop(); l.Close(); } catch (ObjectDisposedException) { }
        }

        public void Dispose() => Stop();

        private static int FreePort()
        {
            var t = new TcpListener(IPAddress.Loopback, 0);
            t.Start();
            int port = ((IPEndPoint)t.LocalEndpoint).Port;
            t.Stop();
            return port;
        }

        private void Serve(HttpListenerContext ctx)
        {
            try
            {
                string path = Uri.UnescapeDataString(ctx.Request.Url.AbsolutePath);
                byte[] body;
                string type;
                int status = 200;
                if (path.StartsWith("/assets/", StringComparison.OrdinalIgnoreCase))
                {
                    body = Assets.Get(path.Substring(8), out type);
                    if (body == null) { status = 404; body = Array.Empty<byte>(); }
                    Log?.Invoke($"{ctx.Request.HttpMethod} {path} -> {status}");
                }
                else
                {
                    string endpoint = path.TrimEnd('/').Split('/').Last();
                    if (endpoint.EndsWith(".php", StringComparison.OrdinalIgnoreCase)) endpoint = endpoint.Substring(0, endpoint.Length - 4);
                    endpoint = Api.Endpoints.FirstOrDefault(e => string.Equals(e, endpoint, StringComparison.OrdinalIgnoreCase));
                    if (endpoint == null) status = 404;
                    var parameters = ReadParameters(ctx.Request);
                    var call = new ApiCall { Endpoint = endpoint ?? path, Event = Api.Str(parameters, "event"), Parameters = parameters };
                    lock (_calls) _calls.Add(call);
                    JToken answer = endpoint == null ? null : Api.Handle(endpoint, parameters);
                    Log?.Invoke($"{ctx.Request.HttpMethod} {path}{(call.Event != null ? " event=" + call.Event : "")} -> {status} {(answer == null ? "null" : answer.Type.ToString())}");
                    body = Encoding.UTF8.GetBytes(Api.ToJson(answer));
                    type = "application/json; charset=utf-8";
                }
                ctx.Response.StatusCode = status;
                ctx.Response.ContentType = type;
                ctx.Response.ContentLength64 = body.Length;
                ctx.Response.OutputStream.Write(body, 0, body.Length);
            }
            catch (Exception e)
            {
                Log?.Invoke("error: " + e);
                try { ctx.Response.StatusCode = 500; } catch (Exception) { }
            }
            finally
            {
                try { ctx.Response.Close(); } catch (Exception) { }
            }
        }

        // The parameters of a call: a JSON object body, or form fields, plus the query string.
        private static JObject ReadParameters(HttpListenerRequest request)
        {
            var p = new JObject();
            string text;
            using (var reader = new StreamReader(request.InputStream, request.ContentEncoding ?? Encoding.UTF8)) text = reader.ReadToEnd();
            text = text.Trim();
            if (text.StartsWith("{"))
            {
                try { p = JObject.Parse(text); } catch (JsonException) { }
            }
            else if (text.Length > 0)
            {
                var form = HttpUtility.ParseQueryString(text);
                foreach (string key in form.AllKeys.Where(k => k != null)) p[key] = form[key];
            }
            foreach (string key in request.QueryString.AllKeys.Where(k => k != null && p[k] == null)) p[key] = request.QueryString[key];
            return p;
        }
    }
}
