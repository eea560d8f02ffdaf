// Stands in for the game's REST server (the account, installation, storage and leaderboard service
// that src/TELRONEXManager.cs, TELRONEXAccountManager.cs, TELRONEXPlayerProfilerManager.cs,
// RaceLeaderboard.cs and LikeUsOnFacebook.cs call under m_TELRONEXServerURL + "/rest/api/..."):
// a plain HttpListener on 127.0.0.1 that keeps everything in memory. This file holds the state,
// start/stop, the routing and the answer format; the routes are in Accounts.cs and Leaderboards.cs.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Server
{
    public partial class GameServer : IDisposable
    {
        /// <summary>The values written in TELRONEXManager (m_GameID, m_APIKey).</summary>
        public const string DefaultGameId = "YOUR_GAME_ID";
        public const string DefaultApiKey = "YOUR_API_KEY";

        readonly object m_Lock = new object();
        HttpListener m_Listener;
        Thread m_Thread;

        /// <summary>"http://127.0.0.1:PORT" while running, else null.</summary>
        public string Url { get; private set; }
        public int Port { get; private set; }
        /// <summary>How long an access token lives after registration or renew.</summary>
        public TimeSpan TokenLifetime = TimeSpan.FromHours(1);
        /// <summary>Added to the real clock: moves the server's time (timestamps, token expiry).</summary>
        public TimeSpan ClockOffset = TimeSpan.Zero;
        public DateTime Now { get { return DateTime.UtcNow + ClockOffset; } }

        public readonly Dictionary<string, Game> Games = new Dictionary<string, Game>();
        public readonly Dictionary<string, Installation> Installations = new Dictionary<string, Installation>();
        public readonly Dictionary<string, Player> Players = new Dictionary<string, Player>();
        public readonly List<Mail> Mails = new List<Mail>();
        /// <summary>One line per answered request: "METHOD /path?query STATUS".</summary>
        public readonly List<string> RequestLog = new List<string>();
        /// <summary>Raised with each RequestLog line (on the server's thread).</summary>
        public event Action<string> RequestHandled;
        /// <summary>Raised with each mail the server would have sent (on the server's thread).</summary>
        public event Action<Mail> MailSent;
        /// <summary>Requests change the state under this lock; hold it to read the state while running.</summary>
        public object SyncRoot { get { return m_Lock; } }

        public Game AddGame(string gameId, string apiKey)
        {
            lock (m_Lock)
            {
                Game g = new Game { Id = gameId, ApiKey = apiKey };
                Games[gameId] = g;
                return g;
            }
        }

        public Leaderboard AddLeaderboard(string gameId, string friendlyId, bool lowerIsBetter)
        {
            lock (m_Lock)
            {
                Game g = Games[gameId];
                Leaderboard lb = new Leaderboard { Id = NewId(), FriendlyId = friendlyId, LowerIsBetter = lowerIsBetter };
                g.Leaderboards.Add(lb);
                return lb;
            }
        }

        /// <summary>
        /// The boards the client names: the profile totals (MonsterProfileManager.cs, largest first)
        /// and one race-time board per tier and track type (RaceManager.cs uploads to Tier + Type,
        /// fastest first), for the tiers and types the game's code names.
        /// </summary>
        public void AddStandardLeaderboards(string gameId)
        {
            foreach (string name in new[] { "ProfileTotalCash", "ProfileTotalGold", "ProfileTotalWins", "ProfileTotalDistance" })
                AddLeaderboard(gameId, name, false);
            foreach (string tier in new[] { "Tier01", "Tier02", "Tier03" })
                foreach (string type in new[] { "Training", "League", "Ladder", "Challenge", "BigJump", "Friend", "Daily" })
                    AddLeaderboard(gameId, tier + type, true);
        }

        /// <summary>Writes a player's server-issued codes, read by the client as storage object "ibcodes".</summary>
        public void IssueCodes(string playerId, params string[] codes)
        {
            lock (m_Lock)
            {
                Player p = Players[playerId];
                JArray arr = new JArray();
                string old;
                if (p.Storage.TryGetValue("ibcodes", out old))
                {
                    JObject o = JObject.Parse(old);
                    if (o["codesArray"] is JArray a) arr = a;
                }
                foreach (string c in codes) arr.Add(c);
                p.Storage["ibcodes"] = new JObject { ["codesArray"] = arr }.ToString(Formatting.None);
            }
        }

        /// <summary>The client's checksum: lowercase hex HMAC-SHA1 of the message keyed with the API key.</summary>
        public static string Checksum(string apiKey, string message)
        {
            using (HMACSHA1 hmac = new HMACSHA1(Encoding.UTF8.GetBytes(apiKey)))
            {
                byte[] mac = hmac.ComputeHash(Encoding.UTF8.GetBytes(message));
                StringBuilder sb = new StringBuilder();
                foreach (byte b in mac) sb.Append(b.ToString("x2"));
                return sb.ToString();
            }
        }

        /// <summary>Starts on a free loopback port.</summary>
        public void Start()
        {
            for (int attempt = 0; ; attempt++)
            {
                TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
                probe.Start();
                int port = ((IPEndPoint)probe.LocalEndpoint).Port;
                probe.Stop();
                try
                {
                    Start(port);
                    return;
                }
                catch (HttpListenerException)
                {
                    if (attempt >= 4) throw;
                }
            }
        }

        public void Start(int port)
        {
            if (m_Listener != null) throw new InvalidOperationException("already running on " + Url);
            HttpListener listener = new HttpListener();
            listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
            listener.Start();
            m_Listener = listener;
            Port = port;
            Url = "http://127.0.0.1:" + port;
            m_Thread = new Thread(Serve) { IsBackground = true, Name = "GameServer" };
            m_Thread.Start();
        }

        public void Stop()
        {
            HttpListener listener = m_Listener;
            if (listener == null) return;
            m_Listener = null;
            listener.Close();
            if (m_Thread != null && m_Thread != Thread.CurrentThread) m_Thread.Join(5000);
            m_Thread = null;
            Url = null;
        }

        public void Dispose() { Stop(); }

        void Serve()
        {
            HttpListener listener = m_Listener;
            while (listener != null && listener.IsListening)
            {
                HttpListenerContext ctx;
                try
                {
                    ctx = listener.GetContext();
                }
                catch (Exception)
                {
                    break;
                }
                try
                {
                    Handle(ctx);
                }
                catch (Exception)
                {
                    // The client went away while its answer was written.
                }
            }
        }

        /// <summary>A request as the routes see it: the method after the override header, the path split.</summary>
        public class Request
        {
            public string Method;
            public string[] Path;
            public Dictionary<string, string> Query = new Dictionary<string, string>();
            public Dictionary<string, string> Headers = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            public string Body = "";

            public string Header(string name)
            {
                string v;
                return Headers.TryGetValue(name, out v) ? v : null;
            }

            public string Arg(string name)
            {
                string v;
                return Query.TryGetValue(name, out v) ? v : null;
            }
        }

        public class Response
        {
            public int Status = 200;
            public string Body = "";
            public string ContentType = "application/json";
            /// <summary>Sent as the TELRONEX-ERROR-CODE header ("FTP-" + code), which the client reads.</summary>
            public int ErrorCode;
        }

        /// <summary>Thrown by a route to answer with an error status and the client's error-code header.</summary>
        public class ApiError : Exception
        {
            public int Status;
            public int Code;
            public ApiError(int status, int code, string message) : base(message) { Status = status; Code = code; }
        }

        void Handle(HttpListenerContext ctx)
        {
            Request req = new Request();
            req.Method = ctx.Request.HttpMethod.ToUpperInvariant();
            foreach (string key in ctx.Request.Headers.AllKeys)
                if (key != null) req.Headers[key] = ctx.Request.Headers[key];
            string overrideMethod = req.Header("Telronex-Http-Method-Override");
            if (!string.IsNullOrEmpty(overrideMethod)) req.Method = overrideMethod.Trim().ToUpperInvariant();
            string[] raw = ctx.Request.Url.AbsolutePath.Split(new[] { '/' }, StringSplitOptions.RemoveEmptyEntries);
            req.Path = new string[raw.Length];
            for (int i = 0; i < raw.Length; i++) req.Path[i] = Uri.UnescapeDataString(raw[i]);
            req.Query = ParseForm(ctx.Request.Url.Query.TrimStart('?'));
            using (StreamReader reader = new StreamReader(ctx.Request.InputStream, Encoding.UTF8))
                req.Body = reader.ReadToEnd();

            Response res;
            string line;
            lock (m_Lock)
            {
                try
                {
                    res = Route(req);
                }
                catch (ApiError e)
                {
                    res = Error(e.Status, e.Code, e.Message);
                }
                catch (Exception e)
                {
                    res = Error(500, 50000, e.GetType().Name + ": " + e.Message);
                }
                line = req.Method + " " + ctx.Request.Url.PathAndQuery + " " + res.Status;
                RequestLog.Add(line);
            }

            byte[] bytes = Encoding.UTF8.GetBytes(res.Body ?? "");
            ctx.Response.StatusCode = res.Status;
            ctx.Response.ContentType = res.ContentType + "; charset=utf-8";
            if (res.ErrorCode != 0) ctx.Response.AddHeader("TELRONEX-ERROR-CODE", "FTP-" + res.ErrorCode);
            ctx.Response.ContentLength64 = bytes.Length;
            ctx.Response.OutputStream.Write(bytes, 0, bytes.Length);
            ctx.Response.Close();

            Action<string> handled = RequestHandled;
            if (handled != null) handled(line);
        }

        Response Route(Request req)
        {
            string[] p = req.Path;
            if (p.Length < 3 || p[0] != "rest" || p[1] != "api") throw NoRoute(req);
            string[] s = new string[p.Length - 2];
            Array.Copy(p, 2, s, 0, s.Length);

            switch (s[0])
            {
                case "timestamp":
                    if (s.Length == 1) return Expect(req, "GET", Timestamp);
                    break;
                case "games":
                    if (s.Length == 3 && s[2] == "installations") return Expect(req, "POST", r => RegisterInstallation(r, s[1]));
                    if (s.Length == 5 && s[2] == "installations" && s[4] == "renew") return Expect(req, "POST", r => RenewInstallation(r, s[1], s[3]));
                    break;
                case "players":
                    return RoutePlayers(req, s);
                case "storage":
                    if (s.Length == 4 && s[1] == "object" && s[2] == "me")
                    {
                        if (req.Method == "GET") return ReadObject(req, s[3]);
                        if (req.Method == "PUT") return WriteObject(req, s[3]);
                        throw WrongMethod(req);
                    }
                    break;
                case "leaderboards":
                    if (s.Length == 1) return Expect(req, "GET", ListLeaderboards);
                    if (s.Length == 3 && s[2] == "scores")
                    {
                        if (req.Method == "GET") return ReadScores(req, s[1]);
                        if (req.Method == "POST") return UploadScore(req, s[1]);
                        throw WrongMethod(req);
                    }
                    if (s.Length == 5 && s[2] == "scores" && s[3] == "global") return Expect(req, "GET", r => ReadPlayerScore(r, s[1], s[4]));
                    break;
            }
            throw NoRoute(req);
        }

        Response RoutePlayers(Request req, string[] s)
        {
            string sub = string.Join("/", s, 1, s.Length - 1);
            switch (sub)
            {
                case "me": return Expect(req, "GET", PlayerMe);
                case "registration": return Expect(req, "POST", RegisterPlayer);
                case "registration/resend": return Expect(req, "POST", ResendConfirmation);
                case "registration/confirm": return Expect(req, "GET", ConfirmRegistration);
                case "password/recovery/begin": return Expect(req, "POST", BeginPasswordRecovery);
                case "password/recovery/end": return Expect(req, "POST", EndPasswordRecovery);
                case "login": return Expect(req, "POST", Login);
                case "login/facebook": return Expect(req, "POST", LoginFacebook);
                case "logout": return Expect(req, "POST", Logout);
                case "me/facebook/link": return Expect(req, "POST", LinkFacebook);
                case "me/facebook/unlink": return Expect(req, "POST", UnlinkFacebook);
                case "me/facebook/friends": return Expect(req, "POST", UploadFacebookFriends);
            }
            throw NoRoute(req);
        }

        static Response Expect(Request req, string method, Func<Request, Response> route)
        {
            if (req.Method != method) throw WrongMethod(req);
            return route(req);
        }

        static ApiError NoRoute(Request req)
        {
            return new ApiError(404, 40400, "no route /" + string.Join("/", req.Path));
        }

        static ApiError WrongMethod(Request req)
        {
            return new ApiError(405, 40500, req.Method + " not allowed on /" + string.Join("/", req.Path));
        }

        /// <summary>Milliseconds since the Unix epoch as plain text, as OnTestInternetConnection parses it.</summary>
        Response Timestamp(Request req)
        {
            long ms = (long)(Now - new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc)).TotalMilliseconds;
            return new Response { Body = ms.ToString(System.Globalization.CultureInfo.InvariantCulture), ContentType = "text/plain" };
        }

        // ---- helpers shared by the routes

        static Response Json(JToken body)
        {
            return new Response { Body = body.ToString(Formatting.None) };
        }

        static Response Error(int status, int code, string message)
        {
            JObject body = new JObject { ["code"] = "FTP-" + code, ["message"] = message };
            return new Response { Status = status, ErrorCode = code, Body = body.ToString(Formatting.None) };
        }

        /// <summary>Splits "a=1&amp;b=2" (form bodies and query strings), decoding each part.</summary>
        static Dictionary<string, string> ParseForm(string text)
        {
            Dictionary<string, string> d = new Dictionary<string, string>();
            if (string.IsNullOrEmpty(text)) return d;
            foreach (string pair in text.Split('&'))
            {
                if (pair.Length == 0) continue;
                int eq = pair.IndexOf('=');
                string k = eq < 0 ? pair : pair.Substring(0, eq);
                string v = eq < 0 ? "" : pair.Substring(eq + 1);
                d[WebUtility.UrlDecode(k)] = WebUtility.UrlDecode(v);
            }
            return d;
        }

        static Dictionary<string, string> Form(Request req)
        {
            return ParseForm(req.Body.Trim());
        }

        static JToken ParseJson(Request req)
        {
            try
            {
                return JToken.Parse(req.Body);
            }
            catch (JsonException e)
            {
                throw new ApiError(400, 40001, "body is not JSON: " + e.Message);
            }
        }

        static JObject JsonObject(Request req)
        {
            JObject o = ParseJson(req) as JObject;
            if (o == null) throw new ApiError(400, 40001, "body is not a JSON object");
            return o;
        }

        static string Required(Dictionary<string, string> form, string name)
        {
            string v;
            if (!form.TryGetValue(name, out v) || string.IsNullOrEmpty(v)) throw new ApiError(400, 40001, "missing " + name);
            return v;
        }

        static string Required(JObject o, string name)
        {
            JToken t = o[name];
            string v = t != null && t.Type != JTokenType.Null ? (string)t : null;
            if (string.IsNullOrEmpty(v)) throw new ApiError(400, 40001, "missing " + name);
            return v;
        }

        static string NewId()
        {
            return Guid.NewGuid().ToString("N");
        }

        static string NewToken()
        {
            return Convert.ToHexString(RandomNumberGenerator.GetBytes(24)).ToLowerInvariant();
        }

        /// <summary>UTC with a Z, which DateTime.TryParse on the client reads back as local time.</summary>
        static string FormatTime(DateTime utc)
        {
            return utc.ToString("yyyy-MM-dd'T'HH:mm:ss.fff'Z'", System.Globalization.CultureInfo.InvariantCulture);
        }

        /// <summary>The installation whose live token the request carries in "telronex-access-token".</summary>
        Installation Authorize(Request req)
        {
            string token = req.Header("telronex-access-token");
            if (string.IsNullOrEmpty(token)) throw new ApiError(401, 40100, "access token missing");
            foreach (Installation inst in Installations.Values)
            {
                if (inst.AccessToken != token) continue;
                if (Now >= inst.AccessTokenExpiry) throw new ApiError(401, 40101, "access token expired");
                return inst;
            }
            throw new ApiError(401, 40100, "unknown access token");
        }

        /// <summary>The player logged in on the request's installation ("me").</summary>
        Player Me(Request req, out Installation inst)
        {
            inst = Authorize(req);
            Player p = LoggedIn(inst);
            if (p == null) throw new ApiError(401, 40106, "no player logged in on this installation");
            return p;
        }

        Player LoggedIn(Installation inst)
        {
            Player p;
            return inst.PlayerId != null && Players.TryGetValue(inst.PlayerId, out p) ? p : null;
        }

        /// <summary>The player fields the client reads; every key present ("" when unset).</summary>
        static JObject PlayerJson(Player p)
        {
            return new JObject
            {
                ["id"] = p != null ? p.Id : "",
                ["displayName"] = p != null ? p.DisplayName ?? "" : "",
                ["facebookId"] = p != null ? p.FacebookId ?? "" : "",
            };
        }
    }
}
