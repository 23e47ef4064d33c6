// Stand-in for the game's server: the framing of SocketConnector (a 4-byte big-endian length, then UTF-8 JSON;
// one reply frame a request, in one write). It keeps each player's progress in memory and answers
// authentication/start, player/sync and friends/get_best_friends.
using System;
using System.Buffers.Binary;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using JArr = System.Text.Json.Nodes.JsonArray;
using JNode = System.Text.Json.Nodes.JsonNode;
using JObj = System.Text.Json.Nodes.JsonObject;

namespace Servers
{
    public class GameServer : IDisposable
    {
        class Player
        {
            public string Ppid, Type, FirstName = "", LastName = "";
            public string[] Friends = new string[0];
            public readonly SortedDictionary<int, SortedDictionary<int, JObj>> Levels = new SortedDictionary<int, SortedDictionary<int, JObj>>();
            public readonly SortedSet<int> Unlocked = new SortedSet<int>();
            public int Registered;
        }

        readonly TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
        readonly Dictionary<string, Player> players = new Dictionary<string, Player>();

        /// <summary>Requests answered so far, method names in order.</summary>
        public readonly List<string> Requests = new List<string>();

        public int Port { get; private set; }

        /// <summary>Holds the next reply back this many milliseconds, as a slow server would.</summary>
        public int DelayNextReplyMs;

        public GameServer()
        {
            listener.Start();
            Port = ((IPEndPoint)listener.LocalEndpoint).Port;
            Task.Run(AcceptLoop);
        }

        /// <summary>Gives a player a stored result, as earlier games of theirs would have left.</summary>
        public void Seed(string ppid, int season, int level, int score, int stars)
        {
            lock (players) Store(Get(ppid), season, level, new JObj { ["moves"] = 0, ["score"] = score, ["stars"] = stars, ["time"] = 0 });
        }

        async Task AcceptLoop()
        {
            while (true)
            {
                TcpClient client;
                try { client = await listener.AcceptTcpClientAsync(); }
                catch (Exception) { return; }
                _ = Task.Run(() => Serve(client));
            }
        }

        async Task Serve(TcpClient client)
        {
            using (client)
            {
                NetworkStream stream = client.GetStream();
                Player bound = null;
                byte[] head = new byte[4];
                try
                {
                    while (true)
                    {
                        await stream.ReadExactlyAsync(head);
                        byte[] body = new byte[BinaryPrimitives.ReadUInt32BigEndian(head)];
                        await stream.ReadExactlyAsync(body);
                        JObj request = JNode.Parse(Encoding.UTF8.GetString(body)).AsObject();
                        JObj reply;
                        lock (players) reply = Answer(request, ref bound);
                        byte[] data = Encoding.UTF8.GetBytes(reply.ToJsonString());
                        byte[] frame = new byte[4 + data.Length];
                        BinaryPrimitives.WriteUInt32BigEndian(frame, (uint)data.Length);
                        data.CopyTo(frame, 4);
                        int delay = Interlocked.Exchange(ref DelayNextReplyMs, 0);
                        if (delay > 0) await Task.Delay(delay);
                        await stream.WriteAsync(frame);
                    }
                }
                catch (Exception) { }
            }
        }

        JObj Answer(JObj request, ref Player bound)
        {
            string method = (string)request["method"];
            JObj args = request["params"] as JObj ?? new JObj();
            Requests.Add(method);
            JObj reply = new JObj { ["success"] = true, ["requestId"] = request["requestId"]?.GetValue<int>() ?? 0, ["serverTimer"] = (int)DateTimeOffset.UtcNow.ToUnixTimeSeconds() };
            switch (method)
            {
                case "authentication/start":
                case "player/sync":
                    string ppid = (string)args["ppid"];
                    if (string.IsNullOrEmpty(ppid)) return Fail(reply);
                    bound = Sync(Get(ppid), args);
                    reply["data"] = new JObj { ["sync_success"] = true, ["player"] = Describe(bound), ["friends_last_levels"] = LastLevels(bound) };
                    return reply;
                case "friends/get_best_friends":
                    if (bound == null) return Fail(reply);
                    int season = args["season"]?.GetValue<int>() ?? 0, level = args["level"]?.GetValue<int>() ?? 0;
                    JArr scores = new JArr();
                    foreach (string friend in bound.Friends)
                        if (players.TryGetValue(friend, out Player p) && p.Levels.TryGetValue(season, out var levels) && levels.TryGetValue(level, out JObj result))
                            scores.Add(new JObj { ["ppid"] = friend, ["data"] = result.DeepClone() });
                    reply["data"] = scores;
                    return reply;
                default:
                    return Fail(reply);
            }
        }

        static JObj Fail(JObj reply)
        {
            reply["success"] = false;
            reply["data"] = new JObj();
            return reply;
        }

        Player Get(string ppid)
        {
            if (!players.TryGetValue(ppid, out Player p))
                players[ppid] = p = new Player { Ppid = ppid, Registered = (int)DateTimeOffset.UtcNow.ToUnixTimeSeconds() };
            return p;
        }

        static void Store(Player p, int season, int level, JObj result)
        {
            if (!p.Levels.TryGetValue(season, out var levels)) p.Levels[season] = levels = new SortedDictionary<int, JObj>();
            int score = result["score"]?.GetValue<int>() ?? 0;
            if (!levels.TryGetValue(level, out JObj old) || (old["score"]?.GetValue<int>() ?? 0) < score)
                levels[level] = new JObj { ["moves"] = Int(result, "moves"), ["score"] = score, ["stars"] = Int(result, "stars"), ["time"] = Int(result, "time") };
        }

        static int Int(JObj o, string key) { return o[key]?.GetValue<int>() ?? 0; }

        static Player Sync(Player p, JObj args)
        {
            p.Type = (string)args["type"] ?? p.Type;
            p.FirstName = (string)args["first_name"] ?? p.FirstName;
            p.LastName = (string)args["last_name"] ?? p.LastName;
            if (args["friends"] is JArr friends) p.Friends = friends.Select(f => (string)f).Where(f => f != null).ToArray();
            if (args["seasons"] is JObj seasons)
                foreach (var s in seasons)
                    if (int.TryParse(s.Key, out int season) && s.Value?["levels"] is JObj levels)
                        foreach (var l in levels)
                            if (int.TryParse(l.Key, out int level) && l.Value is JObj result) Store(p, season, level, result);
            if (args["unlocked_levels"] is JObj unlocked)
                foreach (var u in unlocked)
                    if (int.TryParse(u.Key, out int season) && u.Value?["39"]?.GetValue<bool>() == true) p.Unlocked.Add(season);
            return p;
        }

        static JObj Describe(Player p)
        {
            JObj seasons = new JObj();
            foreach (var s in p.Levels)
            {
                JObj levels = new JObj();
                foreach (var l in s.Value) levels[l.Key.ToString()] = l.Value.DeepClone();
                seasons[s.Key.ToString()] = new JObj { ["points"] = s.Value.Values.Sum(r => Int(r, "score")), ["friends"] = new JArr(), ["levels"] = levels, ["bonus_levels"] = new JObj() };
            }
            JObj unlocked = new JObj();
            foreach (int season in p.Unlocked) unlocked[season.ToString()] = new JObj { ["39"] = true };
            var last = LastLevel(p);
            return new JObj
            {
                ["_id"] = p.Type + ":" + p.Ppid, ["ppid"] = p.Ppid, ["first_name"] = p.FirstName, ["last_name"] = p.LastName,
                ["coins"] = 0, ["lives"] = 0, ["last_visit"] = (int)DateTimeOffset.UtcNow.ToUnixTimeSeconds(), ["type"] = p.Type ?? "",
                ["unlim_lives"] = false, ["unlim_lives_time_end"] = 0, ["quest_complete"] = false,
                ["boosters"] = new JObj { ["pitchfork"] = 0, ["plow"] = 0, ["tornado"] = 0 },
                ["seasons"] = seasons, ["registration_date"] = p.Registered, ["lives_last_use"] = 0, ["level_last_end"] = 0,
                ["stock_moves"] = 0, ["friends"] = new JArr(p.Friends.Select(f => (JNode)f).ToArray()),
                ["current_season"] = last.season, ["current_level"] = last.level, ["current_level_isBonus"] = false,
                ["sex"] = 0, ["age"] = 0, ["transactions"] = 0, ["sessions_today"] = 0, ["total_sessions"] = 0,
                ["last_referral"] = "", ["first_referral"] = "", ["app_version"] = 0, ["enviroment"] = "", ["unlocked_levels"] = unlocked
            };
        }

        static (int season, int level, JObj result) LastLevel(Player p)
        {
            var s = p.Levels.LastOrDefault();
            if (s.Value == null || s.Value.Count == 0) return (0, 0, null);
            var l = s.Value.Last();
            return (s.Key, l.Key, l.Value);
        }

        JArr LastLevels(Player p)
        {
            JArr list = new JArr();
            foreach (string friend in p.Friends)
                if (players.TryGetValue(friend, out Player f) && LastLevel(f).result is JObj result)
                {
                    var last = LastLevel(f);
                    list.Add(new JObj { ["ppid"] = friend, ["season"] = last.season, ["level"] = last.level, ["score"] = Int(result, "score"), ["stars"] = Int(result, "stars"), ["isLost"] = false, ["isStuck"] = false });
                }
            return list;
        }

        public void Dispose() { listener.Stop(); }
    }
}
