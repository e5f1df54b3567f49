// Stand-in for the game maker's HTTP server: a small HttpListener on 127.0.0.1 (point GAME_SERVER_URL at
// the address Start returns). Parameters come as a form body or a query string. Routes:
//   service/items             gameId, culture                    -> the catalogue in Server/items.json (Item[] JSON)
//   service/social/authorize  platform, gameId, appId, culture   -> {"result":"ok"} after Authorize(platform), else the error {"errcode":"401","msg":"not authorized"}
//   service/social/share      platform, message, image (base64 PNG), ... -> {"result":"ok"}; kept in Shares
//   ncsi.txt                  -> "Microsoft NCSI" (the connectivity probe of AENetworkTesting)
//   gamecenter/config.xml     -> the GameCenter ServerConfig (the in-process SmartFox stand-in's lobby)
// Other paths answer 404. More routes (leaderboard, recommend list, config files) are added with MapText/MapFile.
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Web;

namespace Stubs.Server
{
    public sealed class GameServerStandIn
    {
        readonly HttpListener listener = new HttpListener();
        readonly HashSet<string> authorized = new HashSet<string>();

        /// <summary>Path (no leading slash) to the reply for the request's parameters.</summary>
        public Dictionary<string, Func<NameValueCollection, byte[]>> Routes { get; } = new Dictionary<string, Func<NameValueCollection, byte[]>>(StringComparer.OrdinalIgnoreCase);

        /// <summary>Parameters of every share received.</summary>
        public List<NameValueCollection> Shares { get; } = new List<NameValueCollection>();

        public GameServerStandIn()
        {
            MapFile("service/items", Path.Combine(AppContext.BaseDirectory, "Server", "items.json"));
            MapText("service/social/authorize", p => IsAuthorized(p["platform"]) ? Social("ok") : "{\"errcode\":\"401\",\"msg\":\"not authorized\"}");
            MapText("service/social/share", p => { lock (Shares) Shares.Add(p); return Social("ok"); });
            MapFile("gamecenter/config.xml", Path.Combine(AppContext.BaseDirectory, "Server", "gamecenter-config.xml"));
            new LeaderboardStandIn(this);
            MapText("ncsi.txt", p => "Microsoft NCSI");
            new RecommendStandIn(this);
        }

        public Uri BaseUri { get; private set; }

        /// <summary>Starts listening on 127.0.0.1 (port 0: a free port) and returns the base address.</summary>
        public Uri Start(int port = 0)
        {
            if (port == 0)
            {
                var probe = new TcpListener(IPAddress.Loopback, 0);
                probe.Start();
                port = ((IPEndPoint)probe.LocalEndpoint).Port;
                probe.Stop();
            }
            BaseUri = new Uri("http://127.0.0.1:" + port + "/");
            listener.Prefixes.Add(BaseUri.ToString());
            listener.Start();
            System.Threading.Tasks.Task.Run(Serve);
            return BaseUri;
        }

        public void Stop() => listener.Close();

        /// <summary>Test switch: the platform counts as authorised from now on.</summary>
        public void Authorize(string platform)
        {
            lock (authorized) authorized.Add(platform);
        }

        public void MapText(string path, Func<NameValueCollection, string> reply) => Routes[path] = p => Encoding.UTF8.GetBytes(reply(p));

        public void MapFile(string path, string file) => Routes[path] = p => File.ReadAllBytes(file);

        bool IsAuthorized(string platform)
        {
            lock (authorized) return platform != null && authorized.Contains(platform);
        }

        static string Social(string result) => "{\"result\":\"" + result + "\"}";

        async System.Threading.Tasks.Task Serve()
        {
            while (listener.IsListening)
            {
                HttpListenerContext context;
                try { context = await listener.GetContextAsync(); }
                catch (Exception) { return; }
                _ = System.Threading.Tasks.Task.Run(() => Answer(context));
            }
        }

        void Answer(HttpListenerContext context)
        {
            HttpListenerResponse response = context.Response;
            try
            {
                NameValueCollection args = HttpUtility.ParseQueryString(context.Request.Url.Query);
                if (context.Request.HasEntityBody)
                    using (var reader = new StreamReader(context.Request.InputStream, Encoding.UTF8))
                        args.Add(HttpUtility.ParseQueryString(reader.ReadToEnd()));
                string path = context.Request.Url.AbsolutePath.Trim('/');
                if (Routes.TryGetValue(path, out var route))
                {
                    byte[] body = route(args);
                    response.ContentType = ContentType(path);
                    response.OutputStream.Write(body, 0, body.Length);
                }
                else
                    response.StatusCode = 404;
            }
            catch (Exception)
            {
                response.StatusCode = 500;
            }
            response.Close();
        }

        static string ContentType(string path)
        {
            switch (Path.GetExtension(path).ToLowerInvariant())
            {
                case ".png": return "image/png";
                case ".jpg": return "image/jpeg";
                case ".xml": return "text/xml; charset=utf-8";
                case ".json": return "application/json; charset=utf-8";
                default: return "text/plain; charset=utf-8";
            }
        }
    }
}
