// Stand-in for the outside web: the Facebook Graph API, the VK REST API and photo upload, the OK OAuth pages and
// REST API, the picture and server-address files of the game's static host, the game's picture service (its share
// pictures are one blank placeholder, share.png), and the analytics event tracker. Its users and friendships come
// from social.json beside it; it issues tokens, answers by them, and records posts, requests, invites and events.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Text;
using System.Threading.Tasks;
using UnityEngine;
using JArr = System.Text.Json.Nodes.JsonArray;
using JNode = System.Text.Json.Nodes.JsonNode;
using JObj = System.Text.Json.Nodes.JsonObject;

namespace Servers
{
    public class SocialWebServer : IDisposable
    {
        readonly HttpListener listener = new HttpListener();
        readonly JObj data;
        readonly string folder;
        readonly Dictionary<string, string> codes = new Dictionary<string, string>();
        readonly Dictionary<string, (int server, string hash, string owner, byte[] picture)> uploads = new Dictionary<string, (int, string, string, byte[])>();
        static readonly HttpClient client = new HttpClient();
        int savedPhotos;

        /// <summary>Where the game server listens; the address file points there.</summary>
        public int GamePort;

        /// <summary>While set, every token is refused, as after the network revoked the session.</summary>
        public bool RefuseTokens;

        /// <summary>Wall posts, app requests and invites received: the network, then the fields sent.</summary>
        public readonly List<(string network, Dictionary<string, string> fields)> Posts = new List<(string, Dictionary<string, string>)>();
        public readonly List<(string network, Dictionary<string, string> fields)> Requests = new List<(string, Dictionary<string, string>)>();

        /// <summary>The analytics events posted to the tracker, as JSON.</summary>
        public readonly List<string> Events = new List<string>();

        public int Port { get; private set; }
        string Local { get { return "http://127.0.0.1:" + Port + "/"; } }
        public string Player { get { return (string)data["player"]; } }
        string Secret { get { return (string)data["ok_secret"]; } }

        public SocialWebServer(int gamePort, string folder = null)
        {
            GamePort = gamePort;
            this.folder = folder ?? Path.Combine(AppContext.BaseDirectory, "Servers");
            data = JNode.Parse(File.ReadAllText(Path.Combine(this.folder, "social.json"))).AsObject();
            TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            Port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            listener.Prefixes.Add(Local);
            listener.Start();
            Task.Run(Loop);
        }

        /// <summary>Sends the game's outside addresses to this server through the WWW host table.</summary>
        public void Route(string trackerUrl)
        {
            string local = Local;
            WWW.Redirects["https://graph.facebook.com/"] = local + "fb/";
            WWW.Redirects["https://api.vk.com/"] = local + "vk/";
            WWW.Redirects["https://www.odnoklassniki.ru/"] = local + "okwww/";
            WWW.Redirects["https://api.odnoklassniki.ru/"] = local + "okapi/";
            WWW.Redirects["https://connect.ok.ru/"] = local + "okconnect/";
            WWW.Redirects["http://static.example/"] = local + "static/";
            WWW.Redirects["http://images.example/"] = local + "images/";
            WWW.Redirects["http://logos.static.example/"] = local + "logos/";
            WWW.Redirects["http://logos.static.candy-game.example/"] = local + "logos/";
            WWW.Redirects[trackerUrl] = local + "tracker/";
        }

        /// <summary>
        /// A token for this device's account, as the network's sign-in would give: it names the network, the
        /// account and a fresh nonce, and carries their signature, so a later start of the server still knows it.
        /// </summary>
        public string IssueToken(string network)
        {
            string stem = network + "-" + Player + "-" + Guid.NewGuid().ToString("N");
            return stem + "-" + Signature(stem);
        }

        string Signature(string stem) { return Md5(stem + (string)data["token_key"]); }

        async Task Loop()
        {
            while (listener.IsListening)
            {
                HttpListenerContext context;
                try { context = await listener.GetContextAsync(); }
                catch (Exception) { return; }
                _ = Task.Run(() =>
                {
                    try { Handle(context); }
                    catch (Exception ex) { Reply(context, 500, "text/plain", ex.Message); }
                });
            }
        }

        void Handle(HttpListenerContext context)
        {
            HttpListenerRequest request = context.Request;
            string raw = request.RawUrl;
            int q = raw.IndexOf('?');
            string path = q < 0 ? raw : raw.Substring(0, q);
            Dictionary<string, string> args = Parse(q < 0 ? "" : raw.Substring(q + 1), false);
            if (path.StartsWith("/vkupload/")) { Upload(context, path.Substring(10)); return; }
            if (request.HasEntityBody)
                foreach (var p in Parse(new StreamReader(request.InputStream).ReadToEnd(), true)) args[p.Key] = p.Value;
            string[] parts = path.Trim('/').Split('/');
            switch (parts[0])
            {
                case "fb": Facebook(context, string.Join("/", parts.Skip(1)), args); break;
                case "vk": Vk(context, string.Join("/", parts.Skip(1)), args); break;
                case "okwww": OkAuthorize(context, args); break;
                case "okapi": Ok(context, string.Join("/", parts.Skip(1)), args); break;
                case "okconnect": OkPost(context, args); break;
                case "static": Static(context, string.Join("/", parts.Skip(1))); break;
                case "images": PostImage(context, args); break;
                case "logos": Picture(context, Path.Combine(folder, "share.png")); break;
                case "tracker": lock (Events) Events.Add(args.TryGetValue("event", out string e) ? e : ""); Json(context, new JObj { ["ok"] = true }); break;
                default: Reply(context, 404, "text/plain", "not found"); break;
            }
        }

        static Dictionary<string, string> Parse(string query, bool form)
        {
            Dictionary<string, string> result = new Dictionary<string, string>();
            foreach (string pair in query.Split('&', StringSplitOptions.RemoveEmptyEntries))
            {
                int eq = pair.IndexOf('=');
                string key = eq < 0 ? pair : pair.Substring(0, eq), value = eq < 0 ? "" : pair.Substring(eq + 1);
                result[key] = form ? WebUtility.UrlDecode(value) : Uri.UnescapeDataString(value);
            }
            return result;
        }

        string UserOf(Dictionary<string, string> args)
        {
            if (RefuseTokens || !args.TryGetValue("access_token", out string t) || t == null) return null;
            int sig = t.LastIndexOf('-');
            string[] parts = t.Split('-');
            return parts.Length == 4 && Signature(t.Substring(0, sig)) == t.Substring(sig + 1) ? parts[1] : null;
        }

        JObj User(string id) { return data["users"].AsArray().Select(u => u.AsObject()).First(u => (string)u["id"] == id); }
        IEnumerable<string> Friends(string id) { return (data["friends"][id] as JArr)?.Select(f => (string)f) ?? Enumerable.Empty<string>(); }
        bool Installed(string id) { return User(id)["installed"]?.GetValue<bool>() == true; }
        string Picture(string id) { return "http://static.example/avatars/" + id + ".png"; }

        void Facebook(HttpListenerContext context, string path, Dictionary<string, string> args)
        {
            if (path == "standin/login") { Json(context, new JObj { ["access_token"] = IssueToken("fb"), ["user_id"] = Player }); return; }
            string me = UserOf(args);
            if (me == null) { Json(context, new JObj { ["error"] = new JObj { ["message"] = "Invalid OAuth access token.", ["code"] = 190 } }, 400); return; }
            switch (path)
            {
                case "v2.2/me": Json(context, FacebookProfile(me)); break;
                // Every friend who has the game comes back in one page with an empty paging
                // object, so the client never gets a next link, unlike the Graph API's paged
                // lists.
                case "v2.2/me/friends": Json(context, new JObj { ["data"] = new JArr(Friends(me).Where(Installed).Select(f => (JNode)FacebookProfile(f)).ToArray()), ["paging"] = new JObj() }); break;
                // Each invitable friend carries the plain user id, whereas the Graph API gave
                // invitable friends an invite token in place of their id.
                case "v2.2/me/invitable_friends": Json(context, new JObj { ["data"] = new JArr(Friends(me).Where(f => !Installed(f)).Select(f => (JNode)FacebookProfile(f)).ToArray()), ["paging"] = new JObj() }); break;
                case "v2.2/me/feed": lock (Posts) Posts.Add(("fb", args)); Json(context, new JObj { ["id"] = me + "_" + Posts.Count }); break;
                case "v2.2/me/apprequests":
                    lock (Requests) Requests.Add(("fb", args));
                    Json(context, new JObj { ["request"] = "req" + Requests.Count, ["to"] = new JArr(args["to"].Split(',', StringSplitOptions.RemoveEmptyEntries).Select(t => (JNode)t).ToArray()) });
                    break;
                default: Reply(context, 404, "text/plain", "unknown path"); break;
            }
        }

        JObj FacebookProfile(string id)
        {
            JObj u = User(id);
            return new JObj
            {
                ["id"] = id, ["name"] = u["first_name"] + " " + u["last_name"], ["first_name"] = (string)u["first_name"], ["last_name"] = (string)u["last_name"],
                ["gender"] = (string)u["gender"], ["installed"] = Installed(id), ["birthday"] = (string)u["birthday"],
                ["picture"] = new JObj { ["data"] = new JObj { ["url"] = Picture(id), ["is_silhouette"] = false } },
                ["location"] = new JObj { ["name"] = u["city"] + ", " + u["country"] }
            };
        }

        void Vk(HttpListenerContext context, string path, Dictionary<string, string> args)
        {
            if (path == "standin/login")
            {
                if (RefuseTokens) Json(context, new JObj { ["error"] = "access denied" }, 401);
                else Json(context, new JObj { ["access_token"] = IssueToken("vk"), ["user_id"] = Player });
                return;
            }
            string method = path.StartsWith("method/") ? path.Substring(7) : path;
            // No membership is kept, so this answers 1 whether or not the user joined, unlike VK,
            // which answers 0 for a non-member.
            if (method == "groups.isMember") { Json(context, new JObj { ["response"] = 1 }); return; }
            string me = UserOf(args);
            if (me == null) { Json(context, new JObj { ["error"] = new JObj { ["error_code"] = 5, ["error_msg"] = "User authorization failed" } }); return; }
            switch (method)
            {
                case "users.get":
                    IEnumerable<string> ids = args.TryGetValue("user_ids", out string list) && list != "" ? list.Split(',') : new[] { me };
                    Json(context, new JObj { ["response"] = new JArr(ids.Select(i => (JNode)VkProfile(i)).ToArray()) });
                    break;
                case "friends.getAppUsers": Json(context, new JObj { ["response"] = new JArr(Friends(me).Where(Installed).Select(f => (JNode)int.Parse(f)).ToArray()) }); break;
                case "friends.get": Json(context, new JObj { ["response"] = new JArr(Friends(me).Select(f => (JNode)int.Parse(f)).ToArray()) }); break;
                case "wall.post": lock (Posts) Posts.Add(("vk", args)); Json(context, new JObj { ["response"] = new JObj { ["post_id"] = Posts.Count } }); break;
                case "apps.sendRequest": lock (Requests) Requests.Add(("vk", args)); Json(context, new JObj { ["response"] = Requests.Count }); break;
                case "groups.join": Json(context, new JObj { ["response"] = 1 }); break;
                case "photos.getWallUploadServer": Json(context, new JObj { ["response"] = new JObj { ["upload_url"] = Local + "vkupload/" + me, ["mid"] = int.Parse(me) } }); break;
                case "photos.saveWallPhoto": SaveWallPhoto(context, me, args); break;
                default: Json(context, new JObj { ["error"] = new JObj { ["error_code"] = 3, ["error_msg"] = "Unknown method passed" } }); break;
            }
        }

        /// <summary>The game's picture service: takes the picture at src, sends it to dst and answers what dst answered.</summary>
        void PostImage(HttpListenerContext context, Dictionary<string, string> args)
        {
            byte[] picture = client.GetByteArrayAsync(WWW.Resolve(args["src"])).Result;
            HttpResponseMessage sent = client.PostAsync(WWW.Resolve(args["dst"]), new ByteArrayContent(picture)).Result;
            Reply(context, (int)sent.StatusCode, "application/json", sent.Content.ReadAsStringAsync().Result);
        }

        /// <summary>A VK upload address: keeps the picture and answers where it lies and its hash.</summary>
        void Upload(HttpListenerContext context, string owner)
        {
            // The whole request body is kept as the picture; VK's upload address takes the picture
            // as a multipart form field named photo, which this stub never unwraps.
            MemoryStream body = new MemoryStream();
            context.Request.InputStream.CopyTo(body);
            byte[] picture = body.ToArray();
            if (picture.Length == 0) { Json(context, new JObj { ["error"] = "no picture" }, 400); return; }
            string photo = Guid.NewGuid().ToString("N"), hash = Md5(picture);
            lock (uploads) uploads[photo] = (Port, hash, owner, picture);
            Json(context, new JObj { ["server"] = Port, ["photo"] = photo, ["hash"] = hash });
        }

        void SaveWallPhoto(HttpListenerContext context, string me, Dictionary<string, string> args)
        {
            bool known;
            lock (uploads) known = args.TryGetValue("photo", out string photo) && uploads.TryGetValue(photo, out var upload) && upload.owner == me
                && args.GetValueOrDefault("server") == upload.server.ToString() && args.GetValueOrDefault("hash") == upload.hash;
            if (!known) { Json(context, new JObj { ["error"] = new JObj { ["error_code"] = 100, ["error_msg"] = "One of the parameters specified was missing or invalid" } }); return; }
            int pid = System.Threading.Interlocked.Increment(ref savedPhotos);
            Json(context, new JObj { ["response"] = new JArr(new JObj { ["id"] = "photo" + me + "_" + pid, ["pid"] = pid, ["owner_id"] = int.Parse(me) }) });
        }

        JObj VkProfile(string id)
        {
            JObj u = User(id);
            DateTime birthday = DateTime.ParseExact((string)u["birthday"], "MM/dd/yyyy", null);
            // Any gender but female becomes sex 2, so no profile gets VK's 0 for an unset sex.
            return new JObj
            {
                ["id"] = int.Parse(id), ["first_name"] = (string)u["first_name"], ["last_name"] = (string)u["last_name"], ["photo_medium"] = Picture(id),
                ["sex"] = (string)u["gender"] == "female" ? 1 : 2, ["bdate"] = birthday.Day + "." + birthday.Month + "." + birthday.Year,
                ["city"] = new JObj { ["title"] = (string)u["city"] }, ["country"] = new JObj { ["title"] = (string)u["country"] }
            };
        }

        void OkAuthorize(HttpListenerContext context, Dictionary<string, string> args)
        {
            // A code for this device's player is handed out at once, with no sign-in or consent
            // page, unlike OK's authorization page.
            string code = "code" + Guid.NewGuid().ToString("N").Substring(0, 8);
            lock (codes) codes[code] = Player;
            string redirect = args.TryGetValue("redirect_uri", out string r) ? r : "";
            context.Response.Redirect(redirect + (redirect.Contains("?") ? "&" : "?") + "code=" + code);
            context.Response.Close();
        }

        void Ok(HttpListenerContext context, string path, Dictionary<string, string> args)
        {
            if (path == "oauth/token.do")
            {
                bool known;
                // While RefuseTokens is off, any refresh_token value passes with the right client
                // secret, whereas OK accepts only a refresh token it issued.
                lock (codes) known = args.TryGetValue("client_secret", out string secret) && secret == Secret
                    && (args.TryGetValue("code", out string code) && codes.Remove(code) || args.ContainsKey("refresh_token") && !RefuseTokens);
                if (!known) { Json(context, new JObj { ["error"] = "invalid_grant" }, 400); return; }
                Json(context, new JObj { ["access_token"] = IssueToken("ok"), ["refresh_token"] = "ok-refresh-" + Player });
                return;
            }
            string me = UserOf(args);
            if (me == null || !SignatureHolds(args)) { Json(context, new JObj { ["error_code"] = 102, ["error_msg"] = "PARAM_SESSION_EXPIRED" }); return; }
            switch (args.TryGetValue("method", out string method) ? method : "")
            {
                case "users.getCurrentUser": Json(context, OkProfile(me)); break;
                case "friends.getAppUsers": Json(context, new JObj { ["uids"] = new JArr(Friends(me).Where(Installed).Select(f => (JNode)f).ToArray()) }); break;
                case "friends.get": Json(context, new JArr(Friends(me).Select(f => (JNode)f).ToArray())); break;
                case "users.getInfo": Json(context, new JArr(args["uids"].Split(',').Select(u => (JNode)OkProfile(u)).ToArray())); break;
                default: Json(context, new JObj { ["error_code"] = 3, ["error_msg"] = "METHOD : unknown" }); break;
            }
        }

        bool SignatureHolds(Dictionary<string, string> args)
        {
            string joined = string.Concat(args.Where(p => p.Key != "access_token" && p.Key != "sig").Select(p => p.Key + "=" + p.Value).OrderBy(s => s, StringComparer.Ordinal));
            return args.TryGetValue("sig", out string sig) && sig == Md5(joined + Md5(args["access_token"] + Secret));
        }

        static string Md5(string s) { return Md5(Encoding.UTF8.GetBytes(s)); }
        static string Md5(byte[] bytes) { return Convert.ToHexString(MD5.HashData(bytes)).ToLowerInvariant(); }

        JObj OkProfile(string id)
        {
            JObj u = User(id);
            DateTime birthday = DateTime.ParseExact((string)u["birthday"], "MM/dd/yyyy", null);
            return new JObj
            {
                ["uid"] = id, ["name"] = u["first_name"] + " " + u["last_name"], ["first_name"] = (string)u["first_name"], ["last_name"] = (string)u["last_name"],
                ["gender"] = (string)u["gender"], ["birthday"] = birthday.ToString("yyyy-MM-dd"), ["age"] = (int)((DateTime.Today - birthday).TotalDays / 365.25),
                ["pic_1"] = Picture(id), ["pic_2"] = Picture(id), ["has_email"] = false,
                ["location"] = new JObj { ["city"] = (string)u["city"], ["country"] = (string)u["country"] }
            };
        }

        void OkPost(HttpListenerContext context, Dictionary<string, string> args)
        {
            // The post is recorded and reported as a success at once, with no dialog for the user
            // to confirm or cancel, unlike OK's posting page.
            lock (Posts) Posts.Add(("ok", args));
            string back = args.TryGetValue("st.return", out string r) ? r : "";
            context.Response.Redirect(back + "?result=" + Uri.EscapeDataString("{\"type\":\"success\"}"));
            context.Response.Close();
        }

        void Static(HttpListenerContext context, string path)
        {
            if (path == "mobile/server_address.txt") { Reply(context, 200, "text/plain", "127.0.0.1:" + GamePort); return; }
            string file = Path.Combine(folder, path.Replace('/', Path.DirectorySeparatorChar));
            if (!path.StartsWith("avatars/") || !File.Exists(file)) { Reply(context, 404, "text/plain", "not found"); return; }
            Picture(context, file);
        }

        static void Picture(HttpListenerContext context, string file)
        {
            byte[] bytes = File.ReadAllBytes(file);
            context.Response.ContentType = "image/png";
            context.Response.OutputStream.Write(bytes);
            context.Response.Close();
        }

        static void Json(HttpListenerContext context, JNode body, int status = 200) { Reply(context, status, "application/json", body.ToJsonString()); }

        static void Reply(HttpListenerContext context, int status, string type, string text)
        {
            byte[] bytes = Encoding.UTF8.GetBytes(text);
            context.Response.StatusCode = status;
            context.Response.ContentType = type;
            context.Response.OutputStream.Write(bytes);
            context.Response.Close();
        }

        /// <summary>Gives the game server the results the users file holds for the players.</summary>
        public void SeedProgress(GameServer game)
        {
            foreach (JObj u in data["users"].AsArray().Select(n => n.AsObject()))
                if (u["progress"] is JArr progress)
                    foreach (JArr r in progress.Select(p => p.AsArray()))
                        game.Seed((string)u["id"], r[0].GetValue<int>(), r[1].GetValue<int>(), r[2].GetValue<int>(), r[3].GetValue<int>());
        }

        public void Dispose() { listener.Stop(); listener.Close(); }
    }
}
