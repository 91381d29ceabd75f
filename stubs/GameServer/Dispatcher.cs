// Stand-in for the game server's actions: one answer per action the game sends (GameAPI ACTION_*), from the data files and the player state.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace GameServer
{
    /// <summary>An error status for the envelope (601 no character yet, 1011 forced update, others: a trans key).</summary>
    public sealed class ApiError : Exception
    {
        public readonly int Code;
        public ApiError(int code) : base("status " + code) { Code = code; }
    }

    /// <summary>Lookups into the master data the answers need.</summary>
    public sealed class MasterTables
    {
        public readonly JObject Data;
        public MasterTables(JObject data) { Data = data; }
        public JObject Table(string name) { return Data[name] as JObject ?? new JObject(); }
        public JObject LevelTable { get { return Data["user_level_data"] as JObject; } }
        public string CharFrag(string id) { return (string)Table("character_data")[id]?["frag"]; }
        public int CharRarity(string id) { return (int?)Table("character_data")[id]?["rarity"] ?? 1; }
    }

    public sealed class Dispatcher
    {
        // Status codes the game reads.
        public const int NoCharacter = 601, NotEnough = 1001, BadRequest = 1002;

        readonly string dir;
        readonly JObject replies;
        public readonly MasterTables Master;
        readonly string masterText, transText, masterVersion, transVersion;
        public readonly PlayerState Player;
        readonly Dictionary<string, Func<JObject, JObject>> actions;
        /// <summary>platform_id + "|" + server of every account that has a character.</summary>
        readonly HashSet<string> accounts = new HashSet<string>();
        string session = "";

        public Dispatcher(string dataDir)
        {
            dir = dataDir;
            masterText = File.ReadAllText(Path.Combine(dir, "master_data.json"));
            transText = File.ReadAllText(Path.Combine(dir, "trans_data.json"));
            masterVersion = Hash(masterText);
            transVersion = Hash(transText);
            Master = new MasterTables(JObject.Parse(masterText));
            replies = Load("replies.json");
            Player = new PlayerState(Load("player.json")) { Master = Master };
            actions = Actions();
        }

        JObject Load(string file) { return JObject.Parse(File.ReadAllText(Path.Combine(dir, file))); }

        static string Hash(string text)
        {
            return Convert.ToHexString(MD5.HashData(Encoding.UTF8.GetBytes(text))).Substring(0, 8).ToLowerInvariant();
        }

        /// <summary>The decrypted reply text for one request: the envelope with the payload keys at top level.</summary>
        public string Answer(string action, string requestJson, string sessionKey)
        {
            JObject req = string.IsNullOrWhiteSpace(requestJson) ? new JObject() : JObject.Parse(requestJson);
            JObject env = new JObject { ["status"] = 200, ["message"] = "" };
            JObject payload;
            try
            {
                if (actions.TryGetValue(action, out Func<JObject, JObject> act)) payload = act(req);
                else payload = Static(action);
            }
            catch (ApiError e)
            {
                env["status"] = e.Code;
                payload = null;
            }
            if (payload != null) foreach (JProperty p in payload.Properties()) env[p.Name] = p.Value;
            JObject note = Player.TakeNotification();
            if (note != null && (int)env["status"] == 200) env["refresh_notification"] = note;
            return env.ToString(Formatting.None);
        }

        /// <summary>The answer kept in replies.json for an action (a copy), or an empty payload.</summary>
        JObject Static(string action)
        {
            return replies[action] is JObject o ? (JObject)o.DeepClone() : new JObject();
        }

        JObject Static(string action, Action<JObject> change)
        {
            JObject o = Static(action);
            change(o);
            return o;
        }

        JObject P { get { return Player.Data; } }

        /// <summary>Copies of the named player-state keys.</summary>
        JObject Of(params string[] keys)
        {
            JObject o = new JObject();
            foreach (string k in keys) o[k] = P[k]?.DeepClone();
            return o;
        }

        static void Need(bool ok, int code = NotEnough) { if (!ok) throw new ApiError(code); }

        static string S(JObject req, string key) { return (string)req[key] ?? ""; }
        static int I(JObject req, string key) { JToken t = req[key]; return t == null || t.Type == JTokenType.Null ? 0 : (int)t; }

        /// <summary>The CDN asset list (see NOTES-server.md): every path in assets.json, each a blank bundle with its MD5.</summary>
        public string AssetList()
        {
            JObject src = Load("assets.json");
            string md5 = Convert.ToHexString(MD5.HashData(Server.BlankBundle)).ToLowerInvariant();
            List<string> paths = src["paths"].Select(t => (string)t).ToList();
            foreach (JProperty each in ((JObject)src["each"]).Properties())
            {
                IEnumerable<string> ids = Master.Table(each.Name).Properties().Select(p => p.Name);
                foreach (string id in ids)
                    foreach (string pattern in each.Value) paths.Add(pattern.Replace("{id}", id));
            }
            JArray list = new JArray(paths.Distinct().Select(p => new JObject
            {
                ["path"] = p, ["fullPath"] = "Assets/AssetBundles/" + p, ["file"] = "Assets/AssetBundles/" + p + ".unity3d",
                ["md5"] = md5, ["size"] = Server.BlankBundle.Length, ["type"] = p.EndsWith(".unity") ? "Scene" : "Asset",
                ["category"] = p.Split('/')[0], ["tags"] = new JArray()
            }));
            return new JObject { ["env"] = src["env"], ["entries"] = list }.ToString(Formatting.None);
        }

        Dictionary<string, Func<JObject, JObject>> Actions()
        {
            var a = new Dictionary<string, Func<JObject, JObject>>();

            // ---- boot and login ----
            a["ab_version"] = r => Static("ab_version");
            a["master_version"] = r => Static("master_version", o => { o["master_version"] = masterVersion; o["trans_version"] = transVersion; });
            a["master_data"] = r => JObject.Parse(masterText);
            a["editor_data"] = r => JObject.Parse(masterText);
            a["trans_data"] = r => JObject.Parse(transText);
            a["server_list"] = r => Static("server_list", o =>
            {
                string pid = S(r, "platform_id");
                JObject last = new JObject();
                foreach (string acc in accounts.Where(x => x.StartsWith(pid + "|")))
                {
                    string server = acc.Substring(pid.Length + 1);
                    last[server] = o["server_list_data"][server]?.DeepClone() ?? new JObject();
                }
                // No character yet: the first server is shown as the last one (the server popup reads a key from it).
                if (last.Count == 0) last["S1"] = o["server_list_data"]["S1"].DeepClone();
                o["server_last_login"] = last;
            });
            a["login"] = r =>
            {
                Need(accounts.Contains(S(r, "platform_id") + "|" + S(r, "server_number")), NoCharacter);
                session = Guid.NewGuid().ToString("N");
                return new JObject { ["uid"] = Player.Uid, ["master_version"] = masterVersion, ["session"] = session };
            };
            a["player/create"] = r =>
            {
                Need(S(r, "platform_id") != "" && S(r, "server_number") != "", BadRequest);
                accounts.Add(S(r, "platform_id") + "|" + S(r, "server_number"));
                return new JObject();
            };
            return a;
        }
    }
}
