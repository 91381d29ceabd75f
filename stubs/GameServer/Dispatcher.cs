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
        public const int NoCharacter = 601, NotEnough = 1001, BadRequest = 1002, NoQuartz = 1007, NoGold = 1009, EquipStarMax = 1514, EquipStarMin = 1515, UnitLevelMax = 1402, UnitLevelPlayer = 1403;

        readonly string dir;
        readonly JObject replies;
        public readonly MasterTables Master;
        readonly string masterText, transText, masterVersion, transVersion;
        public readonly PlayerState Player;
        readonly Dictionary<string, Func<JObject, JObject>> actions;
        /// <summary>platform_id + "|" + server of every account that has a character.</summary>
        readonly HashSet<string> accounts = new HashSet<string>();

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
        public string Answer(string action, string requestJson)
        {
            lock (this) return AnswerLocked(action, requestJson);
        }

        string AnswerLocked(string action, string requestJson)
        {
            JObject req = string.IsNullOrWhiteSpace(requestJson) ? new JObject() : JObject.Parse(requestJson);
            JObject env = new JObject { ["status"] = 200, ["message"] = "" };
            JObject payload;
            try
            {
                if (actions.TryGetValue(action, out Func<JObject, JObject> act)) payload = act(req);
                else
                {
                    Console.Error.WriteLine("GameServer: no action " + action);
                    payload = Static(action);
                }
            }
            catch (ApiError e)
            {
                env["status"] = e.Code;
                payload = null;
            }
            catch (Exception e) when (e is InvalidCastException || e is FormatException || e is NullReferenceException || e is ArgumentException || e is JsonException)
            {
                // A request whose keys or types the action cannot read.
                Console.Error.WriteLine("GameServer: " + action + " " + requestJson + ": " + e.Message);
                env["status"] = BadRequest;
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

        /// <summary>Spends a currency or fails with the game's code: 1007 quartz, 1009 gold, 1001 others.</summary>
        void Pay(string currency, int amount)
        {
            Need(Player.Spend(currency, amount), currency == "quartz" ? NoQuartz : currency == "gold" ? NoGold : NotEnough);
        }

        static string S(JObject req, string key) { return (string)req[key] ?? ""; }
        static int I(JObject req, string key) { JToken t = req[key]; return t == null || t.Type == JTokenType.Null ? 0 : (int)t; }

        /// <summary>The CDN asset list (see NOTES-server.md): every path in assets.json, each a blank bundle (its path as text) with its MD5.</summary>
        public string AssetList()
        {
            JObject src = Load("assets.json");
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
                ["md5"] = Convert.ToHexString(MD5.HashData(Encoding.UTF8.GetBytes(p))).ToLowerInvariant(), ["size"] = Encoding.UTF8.GetByteCount(p), ["type"] = p.EndsWith(".unity") ? "Scene" : "Asset",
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
                return new JObject { ["uid"] = Player.Uid, ["master_version"] = masterVersion, ["session"] = Guid.NewGuid().ToString("N") };
            };
            a["player/create"] = r =>
            {
                Need(S(r, "platform_id") != "" && S(r, "server_number") != "", BadRequest);
                accounts.Add(S(r, "platform_id") + "|" + S(r, "server_number"));
                return new JObject();
            };

            // ---- the player's own records (the Menu loading batch and the lobby) ----
            a["player/me"] = r =>
            {
                // The next stamina point's time (GameManager.StaminaTimer counts down to it and adds the point itself).
                if ((long)Player.User["ap_surplus_timestamp"] <= Now) Player.User["ap_surplus_timestamp"] = Now + (int)Player.User["ap_restore_sec"];
                return Of("user_data");
            };
            a["player/unit"] = r => Of("unit_data");
            a["player/party"] = r => Of("party_data", "use_party");
            a["player/item"] = r => Of("item_data");
            a["player/query_quartz"] = r => Of("quartz_data");
            a["player/guardian"] = r => Of("guardian_data");
            a["player/get_soul_list"] = r => Of("soul_data", "soul_number");
            a["player/get_lng_list"] = r => Of("lng_data", "lng_number");
            a["player/practice_query"] = r =>
            {
                // Every unit the player has, at level 0 in each of its master practice types until raised (Practice_Main reads them all).
                foreach (JProperty u in Player.Units.Properties())
                    if (P["practice_data"][u.Name] == null && Master.Table("practice_data")[u.Name]?["value_type"] is JObject types)
                        P["practice_data"][u.Name] = new JObject(types.Properties().Select(t => new JProperty(t.Name, 0)));
                return Of("practice_data");
            };
            a["player/vip_status"] = r => Of("vip_status");
            a["player/query_vip_pack"] = r => Of("query_vip_pack");
            a["player/stage_treasure_info"] = r => Of("treasure_data");
            a["player/stage"] = r => Of("stage_data");
            a["player/user_info"] = r => new JObject { ["userinfo_data"] = UserInfo(S(r, "uid")) };
            a["player/user_teaminfo"] = r => new JObject { ["teaminfo_data"] = TeamInfo(S(r, "uid")) };
            a["player/query_fate"] = r => new JObject { ["fate_data"] = Fates(I(r, "unit_id").ToString()) };
            a["player/query_buy_ap"] = r => new JObject { ["buy_ap_count"] = new JObject { ["buy_ap_count"] = P["vip_status"]["buy_ap_count"], ["vip_level"] = Player.User["vip_level"] } };
            a["player/query_buy_gold"] = r => new JObject { ["buy_gold_count"] = new JObject { ["buy_gold_count"] = P["vip_status"]["buy_gold_count"], ["vip_level"] = Player.User["vip_level"], ["first_buy_free"] = P["vip_status"]["free_gold_used"] == null ? 1 : 0 } };
            a["player/set_party"] = r => { P["party_data"][I(r, "party_num").ToString()] = r["party_data"]; return new JObject(); };
            a["player/set_party_all"] = r =>
            {
                foreach (JProperty slot in ((JObject)r["party_list"] ?? new JObject()).Properties()) P["party_data"][slot.Name] = slot.Value;
                if (r["use_party"] != null) P["use_party"] = I(r, "use_party");
                return new JObject();
            };
            a["player/set_leader"] = r => { Need(Player.Units[I(r, "unit_id").ToString()] != null, BadRequest); Player.User["leader_unit"] = I(r, "unit_id"); return new JObject(); };
            a["player/modify_nickname"] = r =>
            {
                string name = S(r, "new_nickname").Trim();
                // The rename popup allows 8 characters of up to 3 bytes each.
                Need(name.Length > 0 && Encoding.UTF8.GetByteCount(name) <= 24, BadRequest);
                if ((int)Player.User["nickname_free"] > 0) Player.User["nickname_free"] = (int)Player.User["nickname_free"] - 1;
                else Pay("quartz", RenameCost);
                P["nickname"]["str"] = name;
                Player.User["nickname"]["str"] = name;
                return new JObject();
            };
            a["player/set_signature"] = r => { P["signature"] = S(r, "signature"); return new JObject(); };
            a["player/redeem_code"] = r =>
            {
                Need(S(r, "redeem_code") == "WELCOME" && P["redeemed"] == null, BadRequest);
                P["redeemed"] = true;
                Player.Add("quartz", 100);
                return new JObject { ["receive_list"] = new JArray(Rw(PlayerState.RewardCurrency, "2", 100)) };
            };

            // ---- currencies bought with quartz ----
            // As Popup_BuyAp shows it: 120 AP for energy_charge_data[n+1] quartz, at most vip_data[vip].ap_buy_count a day.
            a["player/buy_ap"] = r =>
            {
                int n = (int)P["vip_status"]["buy_ap_count"];
                Need(n < ((int?)Master.Table("vip_data")[Player.User["vip_level"].ToString()]?["ap_buy_count"] ?? 0));
                Pay("quartz", (int?)Master.Data["energy_charge_data"]?[(n + 1).ToString()] ?? 50);
                Player.AddAp(120);
                P["vip_status"]["buy_ap_count"] = n + 1;
                return new JObject();
            };
            // As Popup_BuyGold shows it: one free purchase (money_charge_data["0"]), then paid ones at money_charge_data[n+1].
            a["player/buy_gold"] = r =>
            {
                int gained = 0;
                for (int i = 0; i < Math.Max(1, I(r, "quantity")); i++)
                {
                    JObject table = Master.Table("money_charge_data");
                    int n = (int)P["vip_status"]["buy_gold_count"];
                    bool free = P["vip_status"]["free_gold_used"] == null;
                    JObject row = (JObject)(free ? table["0"] : table[(n + 1).ToString()]);
                    Need(row != null && (free || n < ((int?)Master.Table("vip_data")[Player.User["vip_level"].ToString()]?["gold_buy_count"] ?? 0)));
                    Pay("quartz", (int)row["cost_dia"]);
                    Player.Add("gold", (int)row["money"]);
                    gained += (int)row["money"];
                    if (free) P["vip_status"]["free_gold_used"] = true;
                    else P["vip_status"]["buy_gold_count"] = n + 1;
                }
                return new JObject { ["buy_gold"] = new JObject { ["cost"] = gained } };
            };
            // As Popup_BuySkillPoint shows it: 50 quartz times the day's purchase number, refills to 20 points.
            a["player/buy_skill_point"] = r =>
            {
                int n = (int)P["vip_status"]["buy_sp_count"];
                Pay("quartz", 50 * (n + 1));
                Player.User["skill_point"] = 20;
                P["vip_status"]["buy_sp_count"] = n + 1;
                return new JObject { ["skill_point"] = 20 };
            };
            a["player/buy_vip_pack"] = r =>
            {
                string lv = I(r, "vip_lv").ToString();
                JObject pack = Master.Table("vip_pack_data")[lv] as JObject;
                Need(pack != null && (int)Player.User["vip_level"] >= I(r, "vip_lv") && !(bool)P["query_vip_pack"][lv], BadRequest);
                Pay("quartz", (int)pack["price"]);
                foreach (JObject g in pack["vip_pack"]) Player.Grant((int)g["type"], (string)g["id"], (int)g["quantity"]);
                P["query_vip_pack"][lv] = true;
                return new JObject();
            };
            a["player/buy_quartz_list"] = r => Static("player/buy_quartz_list");
            a["player/buy_quartz_order"] = r =>
            {
                JObject item = ((JObject)replies["player/buy_quartz_list"]["buy_quartz_list"]).Properties().Select(p => (JObject)p.Value).FirstOrDefault(x => (string)x["product_id"] == S(r, "id")) ?? (JObject)replies["player/buy_quartz_list"]["buy_quartz_list"][S(r, "id")];
                Need(item != null, BadRequest);
                string order = "G" + (orders.Count + 1).ToString("D6");
                orders[order] = new JObject { ["product_id"] = item["product_id"], ["quartz"] = item["quartz"], ["paid"] = false };
                return new JObject { ["buy_quartz_order"] = new JObject { ["gameorder"] = order, ["product_id"] = item["product_id"], ["server_number"] = "S1" } };
            };
            a["player/buy_quartz_result"] = r =>
            {
                // The store must have confirmed the order (PayOrder); an unpaid or unknown order is refused.
                Need(orders.TryGetValue(S(r, "gameorder"), out JObject order) && (bool)order["paid"] && order["done"] == null, NotPaid);
                order["done"] = true;
                bool first = (int)P["first_transaction"] == 0;
                P["first_transaction"] = 1;
                Player.AddPaidQuartz((int)order["quartz"]);
                return new JObject { ["is_first_topup"] = first };
            };

            // ---- shops ----
            a["player/shop_info"] = r => new JObject { ["shop_info"] = new JObject(((JArray)r["shop_type"] ?? new JArray()).Select(t => new JProperty(t.ToString(), Shop(t.ToString())))) };
            a["player/refresh_shop"] = r =>
            {
                string t = I(r, "shop_type").ToString();
                Pay("quartz", 10);
                ((JObject)P["shops"]).Remove(t);
                return new JObject { ["shop_info"] = new JObject { [t] = Shop(t) } };
            };
            a["player/buy_shop_item"] = r =>
            {
                JObject item = Shop(I(r, "shop_type").ToString())["item_list"][I(r, "item_index")] as JObject;
                Need(item != null && (int)item["item_stock"] > 0, BadRequest);
                int cur = (int)item["currency_type"];
                Pay(PlayerState.Currencies[cur], (int)item["price"]);
                item["item_stock"] = (int)item["item_stock"] - 1;
                Player.AddItem((string)item["item_id"], (int)item["item_count"]);
                return new JObject();
            };

            // ---- units ----
            a["player/unit_merge_fragment"] = r =>
            {
                string id = I(r, "unit_id").ToString();
                JObject ch = Master.Table("character_data")[id] as JObject;
                Need(ch != null && Player.Units[id] == null, BadRequest);
                Need(Player.UseItem((string)ch["frag"], (int)(float)ch["call_frag"]));
                Player.AddUnit(id);
                return new JObject();
            };
            a["player/unit_quality_up"] = r => EachUnit(r, "quality_up_list", (u, id, v) =>
            {
                JObject row = Master.Table("char_quality_data")[((int)u["quality_lv"] + 1).ToString()] as JObject;
                Need(row != null, BadRequest);
                foreach (JProperty m in ((JObject)row["material"]).Properties()) Need(Player.ItemCount(m.Name) >= (int)m.Value);
                Need(Player.ItemCount("breath") >= ((int?)row["breath_cost"] ?? 0));
                Pay("gold", (int)row["gold_cost"]);
                foreach (JProperty m in ((JObject)row["material"]).Properties()) Player.UseItem(m.Name, (int)m.Value);
                if (((int?)row["breath_cost"] ?? 0) > 0) Player.UseItem("breath", (int)row["breath_cost"]);
                u["quality_lv"] = (int)u["quality_lv"] + 1;
            });
            a["player/unit_star_up"] = r => EachUnit(r, "star_up_list", (u, id, v) =>
            {
                JObject row = Master.Table("char_rarity_data")[((int)u["star_lv"] + 1).ToString()] as JObject;
                Need(row != null, BadRequest);
                Need(Player.ItemCount(Master.CharFrag(id)) >= (int)row["frag_cost"]);
                Pay("gold", (int)row["gold_cost"]);
                Player.UseItem(Master.CharFrag(id), (int)row["frag_cost"]);
                u["star_lv"] = (int)u["star_lv"] + 1;
            });
            a["player/unit_skill_up"] = r => EachUnit(r, "skill_up_list", (u, id, v) =>
            {
                JArray skills = (JArray)u["skill_info"];
                for (int i = 0; i < ((JArray)v).Count; i++)
                {
                    int add = (int)v[i];
                    if (add <= 0) continue;
                    while (skills.Count <= i) skills.Add(1);
                    JObject row = Master.Table("skill_level_data")[((int)skills[i] + add).ToString()] as JObject;
                    Need(row != null, BadRequest);
                    Need((int)Player.User["skill_point"] >= add);
                    Pay("gold", (int?)row["gold_cost_sk" + Math.Min(i, 4)] ?? 0);
                    Player.User["skill_point"] = (int)Player.User["skill_point"] - add;
                    skills[i] = (int)skills[i] + add;
                }
            });
            a["player/unit_strengthen"] = r =>
            {
                JObject u = Unit(I(r, "unit_id"));
                Need((int)u["lv"] < (int)Player.User["level"], UnitLevelPlayer);
                Need(Master.Table("char_level_data")[((int)u["lv"] + 1).ToString()] != null, UnitLevelMax);
                int exp = 0;
                foreach (JProperty it in ((JObject)r["item_list"] ?? new JObject()).Properties())
                {
                    Need(Player.UseItem(it.Name, (int)it.Value));
                    exp += ((int?)Master.Table("item_data")[it.Name]?["exp"] ?? 0) * (int)it.Value;
                }
                UnitExp(I(r, "unit_id").ToString(), u, exp);
                return new JObject();
            };
            a["player/universal_fragment"] = r =>
            {
                foreach (JProperty c in ((JObject)r["conversion_list"] ?? new JObject()).Properties())
                {
                    Need(Master.CharFrag(c.Name) != null, BadRequest);
                    Need(Player.UseItem(UniversalFragment, (int)c.Value));
                    Player.AddItem(Master.CharFrag(c.Name), (int)c.Value);
                }
                return new JObject();
            };
            a["player/unit_intimacy_up"] = r => Intimacy(I(r, "unit_id"), 1);
            a["player/unit_intimacy_batch_up"] = r => Intimacy(I(r, "unit_id"), Math.Max(1, ((JArray)r["material_list"] ?? new JArray()).Sum(t => (int)t)));

            // ---- equipment (equip_info rows are [level, quality, star, exp], index = equip type) ----
            a["player/equip_strengthen"] = r =>
            {
                foreach (JProperty c in ((JObject)r["strengthen_list"] ?? new JObject()).Properties())
                {
                    JObject u = Unit(int.Parse(c.Name));
                    for (int t = 0; t < ((JArray)c.Value).Count; t++)
                        for (int n = 0; n < (int)c.Value[t]; n++)
                        {
                            JArray e = Equip(u, t);
                            JObject row = Master.Table("equip_level_data")[((int)e[0] + 1).ToString()] as JObject;
                            Need(row != null, BadRequest);
                            Pay("gold", t == 0 ? (int)row["gold_cost"] : (int)((int)row["gold_cost"] * 0.5f));
                            e[0] = (int)e[0] + 1;
                        }
                }
                return new JObject();
            };
            a["player/equip_quality_up"] = r =>
            {
                // quality_up_list: the steps per equip type (Equip_Upgrade sends a 1 at the type's index).
                JObject u = Unit(I(r, "unit_id"));
                JArray list = (JArray)r["quality_up_list"] ?? new JArray();
                for (int t = 0; t < list.Count; t++)
                    for (int n = 0; n < (int)list[t]; n++)
                    {
                        JArray e = Equip(u, t);
                        JObject row = Master.Table("equip_quality_data")[((int)e[1] + 1).ToString()] as JObject;
                        Need(row != null, BadRequest);
                        foreach (JProperty m in ((JObject)row["materials"]).Properties()) Need(Player.UseItem(m.Name, (int)m.Value));
                        Pay("gold", (int)row["gold_consumpt"]);
                        e[1] = (int)e[1] + 1;
                    }
                return new JObject();
            };
            a["player/equip_star_up"] = r => EquipStep(r, 2, +1, "equip_rarity_data");
            a["player/equip_star_down"] = r => EquipStep(r, 2, -1, null);
            a["player/special_equip_quality_up"] = r => EquipStep(r, 1, +1, "equip_quality_data");
            a["player/special_equip_strengthen"] = r =>
            {
                JArray e = Equip(Unit(I(r, "unit_id")), I(r, "equip_type"));
                int exp = 0;
                foreach (JProperty it in ((JObject)r["item_list"] ?? new JObject()).Properties())
                {
                    Need(Player.UseItem(it.Name, (int)it.Value));
                    exp += 10 * (int)it.Value;
                }
                e[3] = (int)e[3] + exp;
                while ((int)e[3] >= 100) { e[3] = (int)e[3] - 100; e[0] = (int)e[0] + 1; }
                return new JObject();
            };

            // ---- items ----
            a["player/item_sell"] = r =>
            {
                int q = I(r, "quantity");
                Need(q > 0 && Player.UseItem(S(r, "item_id"), q));
                Player.Add("gold", ((int?)Master.Table("item_data")[S(r, "item_id")]?["sale_price"] ?? 0) * q);
                return new JObject();
            };
            a["player/item_frag"] = r =>
            {
                int q = I(r, "quantity");
                Need(q > 0 && Player.UseItem(S(r, "item_id"), q));
                Player.Add("equip_frag_gold", q);
                return new JObject();
            };
            a["player/item_use"] = r =>
            {
                string id = S(r, "item_id");
                int q = int.TryParse(S(r, "quantity"), out int n) ? n : 1;
                Need(q > 0 && Player.UseItem(id, q));
                JArray got = new JArray();
                if (S(r, "exchange_item_idid") != "") { Player.AddItem(S(r, "exchange_item_idid"), q); got.Add(Rw(PlayerState.RewardItem, S(r, "exchange_item_idid"), q)); }
                else for (int i = 0; i < q; i++)
                {
                    // The stamina potion: the client reads stamina from refresh_notification.ap_info only (no currency id is stamina).
                    if (id == "1002") Player.AddAp(30);
                    else foreach (JObject g in GiftBox("gb_item_use")) { Player.Grant((int)g["reward_type"], (string)g["reward_id"], (int)g["quantity"]); got.Add(g); }
                }
                return new JObject { ["receive_list"] = got };
            };

            // ---- souls (soul_data) and soul weapons (lng_data); *_using 1 = put on, 2 = take off ----
            a["player/soul_equipped"] = r => Wear("soul_data", r, "soul_using");
            a["player/lng_equipped"] = r => Wear("lng_data", r, "lng_using");
            a["player/soul_expansion"] = r => Expand("soul_number", "soul_number_data", I(r, "number"));
            a["player/lng_expansion"] = r => Expand("lng_number", "soul_weapon_number_data", I(r, "number"));
            a["player/soul_frag_mixing"] = r =>
            {
                // number souls of the star, frag_ex_rate fragments (items of the soul's id) each
                int n = Math.Max(1, I(r, "number"));
                Need(Player.UseItem(S(r, "item_id"), n * Math.Max(1, (int?)Master.Table("item_data")[S(r, "item_id")]?["frag_ex_rate"] ?? 1)));
                for (int i = 0; i < n; i++) AddPiece("soul_data", new JObject { ["item_id"] = S(r, "item_id"), ["star"] = Math.Max(1, I(r, "star")), ["unit_id"] = 0, ["space"] = 0 });
                return new JObject();
            };
            a["player/soul_star_up"] = r =>
            {
                JObject souls = (JObject)P["soul_data"];
                List<JProperty> same = souls.Properties().Where(p => (string)p.Value["item_id"] == S(r, "item_id") && (int)p.Value["star"] == I(r, "star") && (int)p.Value["unit_id"] == 0).ToList();
                int n = Math.Max(1, I(r, "number"));
                Need(same.Count >= n);
                Pay("gold", 100 * n);
                foreach (JProperty p in same.Take(n)) p.Remove();
                AddPiece("soul_data", new JObject { ["item_id"] = S(r, "item_id"), ["star"] = I(r, "star") + 1, ["unit_id"] = 0, ["space"] = 0 });
                return new JObject();
            };
            a["player/lng_lv_up"] = r =>
            {
                JProperty w = ((JObject)P["lng_data"]).Properties().FirstOrDefault(p => (string)p.Value["item_id"] == S(r, "item_id") && (int)p.Value["lv"] == I(r, "lv"));
                Need(w != null, BadRequest);
                Need(Player.UseItem(S(r, "item_id"), Math.Max(1, I(r, "number"))));
                w.Value["lv"] = (int)w.Value["lv"] + 1;
                return new JObject();
            };

            // ---- guardians and training ----
            a["player/guardian_unlock"] = r =>
            {
                string id = I(r, "guardian_id").ToString();
                JObject g = Master.Table("guardian_data")[id] as JObject;
                Need(g != null && P["guardian_data"][id] == null, BadRequest);
                Need(Player.UseItem((string)g["lock_item"], 1));
                P["guardian_data"][id] = new JObject { ["guardian_using"] = 0, ["lv"] = 1, ["is_unlock"] = true };
                return new JObject();
            };
            a["player/guardian_lv_up"] = r =>
            {
                JObject g = P["guardian_data"][I(r, "guardian_id").ToString()] as JObject;
                Need(g != null, BadRequest);
                JObject row = Master.Table("guardian_lv_data")[((int)g["lv"] + 1).ToString()] as JObject;
                Need(row != null, BadRequest);
                Pay("gold", (int)row["cost_gold"]);
                g["lv"] = (int)g["lv"] + 1;
                return new JObject();
            };
            a["player/guardian_using"] = r =>
            {
                string id = I(r, "guardian_id").ToString();
                Need(P["guardian_data"][id] != null, BadRequest);
                foreach (JProperty g in ((JObject)P["guardian_data"]).Properties()) g.Value["guardian_using"] = g.Name == id ? 1 : 0;
                return new JObject();
            };
            a["player/practice_lv_up"] = r =>
            {
                string unit = I(r, "unit_id").ToString(), type = I(r, "type").ToString();
                Need(Player.Units[unit] != null, BadRequest);
                JObject row = Master.Table("practice_data")[unit]?["value_type"]?[type] as JObject;
                Need(row != null, BadRequest);
                JObject pr = P["practice_data"][unit] as JObject ?? (JObject)(P["practice_data"][unit] = new JObject());
                // Practice_Main's price: (level + 1) x lingling_consumption soul mine items.
                Need(Player.UseItem("practice_item_1", (((int?)pr[type] ?? 0) + 1) * (int)row["lingling_consumption"]));
                pr[type] = ((int?)pr[type] ?? 0) + 1;
                return new JObject();
            };

            // ---- stages: enter spends AP and shows the loot, victory gives it and opens the next stages ----
            a["player/enter_stage"] = r =>
            {
                string id = S(r, "stage_id");
                JObject stage = Master.Table("stage_data")[id] as JObject;
                Need(stage != null && StageEntry(id) != null, BadRequest);
                Need((int)Player.User["ap"] >= (int)stage["ap_cost"]);
                Player.SpendAp((int)stage["ap_cost"]);
                JArray loot = StageLoot(id);
                P["current_stage"] = new JObject { ["stage_id"] = id, ["loot"] = loot };
                string helper = S(r, "support_uid");
                JObject npc = helper != "" ? replies["npc"][helper] as JObject : null;
                JObject support = new JObject
                {
                    ["unit_id"] = npc != null ? npc["leader_unit"] : "", ["lv"] = npc != null ? npc["level"] : 0, ["star_lv"] = 1, ["quality_lv"] = 1, ["favorite_lv"] = 1,
                    ["skill_info"] = new JArray(1, 1, 1, 1), ["equip_info"] = new JArray(Enumerable.Range(0, 6).Select(_ => new JArray(1, 1, 0, 0))), ["addition_ability_info"] = new JObject()
                };
                return new JObject { ["stage_loot"] = loot.DeepClone(), ["support_unit_data"] = support };
            };
            a["player/stage_victory"] = r =>
            {
                JObject cur = P["current_stage"] as JObject;
                Need(cur != null, BadRequest);
                string id = (string)cur["stage_id"];
                P["current_stage"] = null;
                Player.Grant((JArray)cur["loot"]);
                JObject stage = (JObject)Master.Table("stage_data")[id];
                Player.AddExp((int)stage["exp"]);
                JObject entry = StageEntry(id);
                // evaluate: one 0/1 per star condition; the best of each is kept, as is the best score.
                JArray eval = new JArray(((JArray)r["evaluate"] ?? new JArray()).Select(t => t.Type == JTokenType.Boolean ? ((bool)t ? 1 : 0) : (int)t));
                JArray best = entry["evaluate"] as JArray ?? new JArray();
                entry["evaluate"] = new JArray(Enumerable.Range(0, Math.Max(eval.Count, best.Count)).Select(i => Math.Max(i < eval.Count ? (int)eval[i] : 0, i < best.Count ? (int)best[i] : 0)));
                entry["score"] = Math.Max((int?)entry["score"] ?? 0, I(r, "score"));
                entry["is_finished"] = true;
                foreach (JToken next in (JArray)stage["next_stage"] ?? new JArray()) OpenStage((string)next);
                CountMission("m1", 1);
                return new JObject { ["shop_mystic_is_active"] = CallMerchant(), ["stage_loot"] = cur["loot"] };
            };
            a["player/stage_sweep"] = r =>
            {
                string id = S(r, "stage_id");
                JObject entry = StageEntry(id);
                JObject stage = Master.Table("stage_data")[id] as JObject;
                int count = Math.Max(1, I(r, "count"));
                Need(stage != null && entry != null && (bool)entry["is_finished"], BadRequest);
                Need((int)Player.User["ap"] >= (int)stage["ap_cost"] * count);
                Player.SpendAp((int)stage["ap_cost"] * count);
                JArray all = new JArray();
                for (int i = 0; i < count; i++)
                {
                    JArray loot = StageLoot(id);
                    Player.Grant(loot);
                    all.Add(loot);
                }
                Player.AddExp((int)stage["exp"] * count);
                entry["sweep_count"] = (int)entry["sweep_count"] + count;
                return new JObject { ["stage_loot"] = all, ["shop_mystic_is_active"] = CallMerchant() };
            };
            a["player/stage_charge_sweep_count"] = r =>
            {
                JObject entry = StageEntry(S(r, "stage_id"));
                Need(entry != null, BadRequest);
                Pay("quartz", 20);
                entry["sweep_count"] = 0;
                entry["charge_sweep_count"] = (int)entry["charge_sweep_count"] + 1;
                return new JObject { ["sweep_count"] = 0, ["charge_sweep_count"] = entry["charge_sweep_count"] };
            };
            a["player/stage_support"] = r => new JObject
            {
                ["support_data"] = new JObject(((JObject)replies["npc"]).Properties().Select(n => new JProperty(n.Name, new JObject
                {
                    ["nickname"] = n.Value["nickname"], ["is_friend"] = ((JArray)P["friends"]).Any(f => (string)f == n.Name), ["lv"] = n.Value["level"],
                    ["leader_unit"] = n.Value["leader_unit"], ["unit_star_lv"] = 1, ["unit_quality_lv"] = 1, ["unit_power"] = 300, ["is_today_used"] = false
                })))
            };
            // An area box opens when every stage of its area is finished, a star box when the area's stars reach star_cost.
            a["player/accept_stage_treasure"] = r =>
            {
                string box = S(r, "box_id");
                Need(!((JArray)P["treasure_data"]).Any(t => (string)t == box), BadRequest);
                JObject areas = (JObject)Master.Data["area_data"]["area"], starBox = Master.Table("star_box_data")[box] as JObject;
                JProperty area = starBox != null ? areas.Property((string)starBox["area_id"]) : areas.Properties().FirstOrDefault(a => a.Value["area_box"]?[box] != null);
                Need(area != null, BadRequest);
                List<JObject> stages = ((JObject)area.Value["stages"]).Properties().Select(p => StageEntry(p.Name)).ToList();
                if (starBox != null) Need(stages.Sum(e => e == null ? 0 : ((JArray)e["evaluate"]).Sum(t => (int)t)) >= (int)starBox["star_cost"], BadRequest);
                else Need(stages.All(e => e != null && (bool)e["is_finished"]), BadRequest);
                ((JArray)P["treasure_data"]).Add(box);
                // The client shows and adds the box's stage_drop_data row (GameManager.Player_Accept_Stage_Treasure).
                JArray drops = (JArray)Master.Table("stage_drop_data")[(string)(starBox ?? (JObject)Master.Table("area_box_data")[box])["drop_id"]]["drop_list"];
                JArray got = new JArray(drops.Select(d => Rw((int)d["type"], (string)d["item_id"], (int)d["count"])));
                Player.Grant(got);
                return new JObject { ["receive_list"] = got };
            };

            // ---- dungeons, cave, explore, story ----
            // Dungeon type 1 coin, 2 exp, 3 challenge (SPStage_Main.CheckType) = stage_data types 4, 5, 6; stage_list keys are the difficulties.
            a["dungeon/list"] = r => new JObject { ["today_last_fight_count"] = DungeonCount(I(r, "type")), ["stage_list"] = DungeonStages(I(r, "type")) };
            a["dungeon/fight_start"] = r =>
            {
                string stage = DungeonStage(I(r, "type"), I(r, "difficult"));
                Need((int)DungeonStages(I(r, "type"))[I(r, "difficult").ToString()]["state"] != 0, BadRequest);
                Need(DungeonCount(I(r, "type")) > 0);
                P["dungeon"][I(r, "type").ToString()]["count"] = DungeonCount(I(r, "type")) - 1;
                JArray loot = StageLoot(stage);
                P["current_dungeon"] = new JObject { ["type"] = I(r, "type"), ["difficult"] = I(r, "difficult"), ["loot"] = loot };
                return new JObject { ["dungeon_loot"] = Rows(loot, true) };
            };
            a["dungeon/fight_victory"] = r =>
            {
                JObject cur = P["current_dungeon"] as JObject;
                Need(cur != null, BadRequest);
                P["current_dungeon"] = null;
                Player.Grant((JArray)cur["loot"]);
                JObject stars = (JObject)P["dungeon"][cur["type"].ToString()]["stars"];
                stars[cur["difficult"].ToString()] = Math.Max((int?)stars[cur["difficult"].ToString()] ?? 0, Math.Min(3, I(r, "star")));
                JArray bonus = new JArray(Rw(PlayerState.RewardItem, "1003", 1));
                Player.Grant(bonus);
                return new JObject { ["bonus_loot"] = Rows(bonus, false) };
            };
            a["dungeon/sweep"] = r =>
            {
                string stage = DungeonStage(I(r, "type"), I(r, "difficult"));
                Need(((int?)P["dungeon"][I(r, "type").ToString()]["stars"][I(r, "difficult").ToString()] ?? 0) >= 3, BadRequest);
                Need(DungeonCount(I(r, "type")) > 0);
                P["dungeon"][I(r, "type").ToString()]["count"] = DungeonCount(I(r, "type")) - 1;
                JArray loot = StageLoot(stage), bonus = new JArray(Rw(PlayerState.RewardItem, "1003", 1));
                Player.Grant(loot);
                Player.Grant(bonus);
                return new JObject { ["dungeon_loot"] = Rows(loot, false), ["bonus_loot"] = Rows(bonus, false) };
            };
            a["cave/current"] = r => CaveCurrent();
            a["cave/fight_start"] = r => CaveStart();
            a["cave/special_fight_start"] = r =>
            {
                // A strong enemy (Cave_Current's enemy_list, key = its cave id): stage "cave_<id>", its stage loot.
                JObject enemy = P["cave"]["enemy_list"]?[I(r, "cave_id").ToString()] as JObject;
                Need(enemy != null && (int)enemy["last_fight_count"] > 0 && (long)enemy["expired_at"] > Now, BadRequest);
                enemy["last_fight_count"] = (int)enemy["last_fight_count"] - 1;
                JArray loot = StageLoot("cave_" + I(r, "cave_id"));
                P["cave_loot"] = loot;
                P["cave_special"] = I(r, "cave_id").ToString();
                return new JObject { ["cave_loot"] = Rows(loot, true), ["cave_special_loot"] = new JArray() };
            };
            a["cave/fight_end"] = r =>
            {
                JObject cave = (JObject)P["cave"];
                JObject buffs = new JObject();
                if (P["cave_special"] is JValue special && special.Type == JTokenType.String)
                {
                    // A strong enemy's fight: a win takes its loot and the enemy leaves the list; the floor stays.
                    if (I(r, "is_win") == 1 && P["cave_loot"] is JArray got) { Player.Grant(got); ((JObject)cave["enemy_list"]).Remove((string)special); }
                }
                else if (I(r, "is_win") == 1)
                {
                    if (P["cave_loot"] is JArray loot) Player.Grant(loot);
                    cave["max_floor"] = Math.Max((int)cave["max_floor"], (int)cave["today_floor"]);
                    cave["today_floor"] = Math.Min((int)cave["today_floor"] + 1, Master.Table("cave_data").Count);
                    buffs["1"] = 1;
                    cave["buff_list"] = cave["buff_list"] ?? new JObject();
                    cave["buff_list"]["1"] = ((int?)cave["buff_list"]["1"] ?? 0) + 1;
                    // A won floor calls out the strong enemy 1001 (stage cave_1001) for two hours, one fight.
                    cave["enemy_list"] = cave["enemy_list"] ?? new JObject();
                    if (cave["enemy_list"]["1001"] == null) cave["enemy_list"]["1001"] = new JObject { ["last_fight_count"] = 1, ["expired_at"] = Now + 7200 };
                }
                P["cave_loot"] = null;
                P["cave_special"] = null;
                return new JObject { ["get_buff_list"] = buffs };
            };
            a["cave/sweep"] = r =>
            {
                JObject cave = (JObject)P["cave"], list = new JObject();
                int last = (int)cave["max_floor"] - (int)cave["max_floor"] % 5 - 5;   // Cave_Main's sweepable floors
                Need(last >= (int)cave["today_floor"], BadRequest);
                for (int f = (int)cave["today_floor"]; f <= last; f++)
                {
                    JArray got = GiftBox((string)Master.Table("cave_data")[f.ToString()]["reward_id"]);
                    Player.Grant(got);
                    list[f.ToString()] = new JObject { ["reward_list"] = got };
                }
                cave["today_floor"] = last + 1;
                return new JObject { ["receive_list"] = list };
            };
            a["cave/reset"] = r =>
            {
                JObject cave = (JObject)P["cave"];
                Need((int)cave["today_last_reset_count"] > 0);
                cave["today_last_reset_count"] = (int)cave["today_last_reset_count"] - 1;
                cave["today_floor"] = 1;
                cave["today_last_fight_count"] = 3;
                cave["buff_list"] = new JObject();
                return new JObject();
            };
            a["cave/buy_reset_count"] = r =>
            {
                Pay("quartz", 20);
                P["cave"]["today_last_reset_count"] = (int)P["cave"]["today_last_reset_count"] + 1;
                P["cave"]["today_vip_buy_reset_count"] = ((int?)P["cave"]["today_vip_buy_reset_count"] ?? 0) + 1;
                return new JObject();
            };
            a["explore/get_explore_list"] = r => new JObject
            {
                ["explore_data"] = P["explore"].DeepClone(),
                ["unit_id_list"] = new JArray(((JObject)P["explore"]).Properties().SelectMany(p => p.Value["unit_id_list"]).Select(t => t.DeepClone()))
            };
            a["explore/explore_start"] = r =>
            {
                JObject map = P["explore"][S(r, "map_id")] as JObject;
                Need(map != null && (int)map["map_unlock"] == 1 && (int)map["end_at"] == 0, BadRequest);
                int secs = (int?)Master.Data["explore_timereward_data"]?[I(r, "explore_timereward_id").ToString()] ?? 3600;
                map["difficulty_type"] = I(r, "difficulty_type");
                map["unit_id_list"] = r["unit_list"] ?? new JArray();
                map["end_at"] = Now + secs;
                return new JObject();
            };
            a["explore/explore_finish_quartz"] = r =>
            {
                JObject map = P["explore"][S(r, "map_id")] as JObject;
                Need(map != null && (int)map["end_at"] > 0, BadRequest);
                Pay("quartz", 20);
                map["end_at"] = Now;
                return new JObject();
            };
            a["explore/explore_receive_award"] = r =>
            {
                JObject map = P["explore"][S(r, "map_id")] as JObject;
                Need(map != null && (int)map["end_at"] > 0 && (int)map["end_at"] <= Now, BadRequest);
                string reward = (string)Master.Table("explore_data")[S(r, "map_id")]?["difficulty_type"]?[Math.Max(1, (int)map["difficulty_type"]).ToString()]?["reward_id"] ?? "gb1";
                JArray got = GiftBox(reward);
                Player.Grant(got);
                map["end_at"] = 0;
                map["unit_id_list"] = new JArray();
                return new JObject { ["receive_list"] = got };
            };
            a["explore/explore_lv_up"] = r =>
            {
                JObject map = P["explore"][S(r, "map_id")] as JObject;
                Need(map != null, BadRequest);
                JObject row = Master.Table("explore_level_data")[((int)map["map_lv"] + 1).ToString()] as JObject;
                Need(row != null, BadRequest);
                if ((bool?)r["useItem"] == true) Need(Player.UseItem(ExploreLevelItem, (int)row["item_cost"]));
                else Pay("quartz", (int)row["quartz_cost"]);
                map["map_lv"] = (int)map["map_lv"] + 1;
                return new JObject();
            };
            a["explore/explore_id_unlock"] = r =>
            {
                JObject map = P["explore"][S(r, "map_id")] as JObject;
                Need(map != null && (int)map["map_unlock"] == 0, BadRequest);
                Pay("quartz", (int?)Master.Table("explore_data")[S(r, "map_id")]?["act_quartz_cost"] ?? 0);
                map["map_unlock"] = 1;
                return new JObject();
            };
            a["story/list"] = r => new JObject { ["story_list"] = P["stories"].DeepClone() };
            a["story/check_point"] = r => { foreach (JToken t in (JArray)r["story_id"] ?? new JArray()) if (!((JArray)P["stories"]).Any(x => (string)x == (string)t)) ((JArray)P["stories"]).Add((string)t); return new JObject(); };
            a["story/reset"] = r => { P["stories"] = new JArray(P["stories"].Where(t => Master.Table("story_data")[S(r, "story_type")]?["story"]?[(string)t] == null)); return new JObject(); };

            // ---- gacha: costs the listed price in the pool's currency, gives rows of the pool's list ----
            a["gacha/list"] = r => Static("gacha/list", o =>
            {
                // gachas[].state is ENUM.GACHA_STATE: 0 normal (pay), 1 free (a daily free draw is left), 2 discount, 3 use item, 4 stop.
                foreach (JObject g in o["gacha_list"])
                {
                    g["daily_free_last_count"] = (int?)P["gacha_free"]?[(string)g["gacha_series_id"]] ?? (int)g["daily_free_last_count"];
                    foreach (JObject d in g["gachas"]) if ((int)d["frequency"] == 1) d["state"] = (int)g["daily_free_last_count"] > 0 ? 1 : 0;
                }
            });
            a["gacha/draw"] = r =>
            {
                JObject series = ((JArray)replies["gacha/list"]["gacha_list"]).Cast<JObject>().FirstOrDefault(g => (string)g["gacha_series_id"] == S(r, "gacha_series_id"));
                JObject gacha = series?["gachas"].Cast<JObject>().FirstOrDefault(g => (string)g["gacha_id"] == S(r, "gacha_id"));
                Need(gacha != null, BadRequest);
                if (P["gacha_free"] == null) P["gacha_free"] = new JObject();
                int free = (int?)P["gacha_free"][S(r, "gacha_series_id")] ?? (int)series["daily_free_count"];
                int times = (int)gacha["frequency"];
                if (times == 1 && free > 0) P["gacha_free"][S(r, "gacha_series_id")] = free - 1;
                else Pay(PlayerState.Currencies[(int)series["consumption"]], (int)gacha["cost"]);
                JArray pool = (JArray)series["reward_list"], draws = new JArray();
                for (int i = 0; i < times; i++)
                {
                    JObject pick = (JObject)pool[rng.Next(pool.Count)];
                    bool had = (int)pick["type"] == PlayerState.RewardUnit && Player.Units[(string)pick["id"]] != null;
                    Player.Grant((int)pick["type"], (string)pick["id"], (int)pick["quantity"]);
                    draws.Add(new JObject
                    {
                        ["reward_id"] = had ? Master.CharFrag((string)pick["id"]) : pick["id"], ["reward_type"] = had ? PlayerState.RewardItem : (int)pick["type"],
                        ["reward_qty"] = had ? 10 : pick["quantity"], ["reward_lv"] = pick["lv"], ["unit_id"] = (int)pick["type"] == PlayerState.RewardUnit ? pick["id"] : ""
                    });
                }
                CountMission("m2", 1);
                return new JObject { ["draw_list"] = draws, ["is_wards"] = false };
            };

            // ---- events: the lists are data; a claim gives the listed rewards once ----
            foreach (string e in new[] { "event/check_activity_event", "event/get_iap_list", "event/get_activity_list", "event/first_reward_list", "event/get_cost_reward_list",
                "event/get_grand_total_comsume_reward_list", "event/get_grand_total_cost_reward_list", "event/get_dau_reward_list", "event/get_exchange_list", "event/get_shop_sale_list",
                "event/get_turntable_data", "event/get_turntable_list", "event/list_of_awards" })
            {
                string name = e;
                a[name] = r => Claimed(Static(name), name);
            }
            a["event/first_transaction"] = r => Static("event/first_transaction", o => o["received_status"] = P["first_transaction"]);
            a["event/first_transaction_receive"] = r =>
            {
                Need((int)P["first_transaction"] == 1, BadRequest);
                P["first_transaction"] = 2;
                return GrantRewards((JArray)replies["event/first_transaction"]["first_activity_data"]["1"]["reward_list"]);
            };
            a["event/get_sign_in_form"] = r => { P["sign_in"]["now_day"] = DateTime.Now.Day; return new JObject { ["daily_reward_data"] = P["sign_in"].DeepClone() }; };
            // The day's sign-in; once it is done, the same call buys a missed day (SignIn_Main's patch button) for quartz.
            a["event/get_sign_in_reward"] = r =>
            {
                JObject sign = (JObject)P["sign_in"];
                sign["now_day"] = DateTime.Now.Day;
                if ((bool)sign["today_sign_in"])
                {
                    int bought = (int)sign["buy_sign_in_conut"];
                    Need((int)sign["month_sign_in_count"] < DateTime.Now.Day, BadRequest);
                    Pay("quartz", bought < 1 ? 20 : 20 + (bought - 1) * 10);
                    sign["buy_sign_in_conut"] = bought + 1;
                }
                int day = (int)sign["month_sign_in_count"] + 1;
                string id = (string)Master.Table("daily_reward_data")[DateTime.Now.Month.ToString()]?["day"]?[day.ToString()]?["reward_id"] ?? "gb1";
                JArray got = GiftBox(id);
                Player.Grant(got);
                sign["today_sign_in"] = true;
                sign["month_sign_in_count"] = day;
                return new JObject { ["receive_list"] = got.Count > 0 ? got[0] : Rw(PlayerState.RewardItem, "1001", 1) };
            };
            a["event/dau_sign_in"] = r => ClaimTier("event/get_dau_reward_list", "dau_activity_data", S(r, "day"), 0);
            a["event/dau_reclaim"] = r => ClaimTier("event/get_dau_reward_list", "dau_activity_data", S(r, "day"), 20);
            a["event/single_cost_receive"] = r => ClaimTier("event/get_cost_reward_list", "single_cost_activity_data", S(r, "aid"), 0);
            a["event/grand_total_comsume_receive"] = r => ClaimTier("event/get_grand_total_comsume_reward_list", "grand_total_comsume_activity_data", S(r, "aid"), 0);
            a["event/grand_total_cost_receive"] = r => ClaimTier("event/get_grand_total_cost_reward_list", "grand_total_cost_activity_data", S(r, "aid"), 0);
            a["event/turntable_list_receive"] = r =>
            {
                JObject row = replies["event/get_turntable_list"]["activity_reward_list"][S(r, "aid")] as JObject;
                Need(row != null && TurntableCount >= (int)row["need_extraction_qty"] && !Claim("turntable/" + S(r, "aid")), BadRequest);
                return GrantRewards((JArray)row["reward_list"]);
            };
            a["event/turntable_lottery"] = r =>
            {
                JObject data = (JObject)replies["event/get_turntable_data"];
                int count = Math.Max(1, I(r, "buy_count"));
                Pay("quartz", (int)data["need_quartz"] * count);
                JArray picks = new JArray();
                for (int i = 0; i < count; i++)
                {
                    int n = rng.Next(((JArray)data["reward_list"]).Count);
                    JObject rw = (JObject)data["reward_list"][n];
                    Player.Grant((int)rw["reward_type"], (string)rw["reward_id"], (int)rw["quantity"]);
                    picks.Add(n);
                }
                P["turntable"] = TurntableCount + count;
                return new JObject { ["lottery_list"] = picks };
            };
            a["event/exchange_receive"] = r =>
            {
                JObject row = replies["event/get_exchange_list"]["exchange_activity_data"]["activity_reward_list"][S(r, "store_id")] as JObject;
                int n = Math.Max(1, I(r, "exchange_count"));
                Need(row != null, BadRequest);
                foreach (JObject o in row["original_reward_list"]) Need(Player.ItemCount((string)o["reward"]["reward_id"]) >= (int)o["reward"]["quantity"] * n);
                foreach (JObject o in row["original_reward_list"]) Player.UseItem((string)o["reward"]["reward_id"], (int)o["reward"]["quantity"] * n);
                JArray got = new JArray(row["exchange_reward_list"].Select(x => { JObject g = (JObject)x["reward"].DeepClone(); g["quantity"] = (int)g["quantity"] * n; return g; }));
                return GrantRewards(got);
            };
            a["event/shop_sale_receive"] = r =>
            {
                JObject row = replies["event/get_shop_sale_list"]["shop_activity_data"]["activity_reward_list"][S(r, "store_id")] as JObject;
                int n = Math.Max(1, I(r, "buy_count"));
                Need(row != null, BadRequest);
                Pay("quartz", (int)row["amount"] * n);
                return GrantRewards(new JArray(row["reward_list"].Select(x => { JObject g = (JObject)x.DeepClone(); g["quantity"] = (int)g["quantity"] * n; return g; })));
            };

            // ---- missions ----
            a["mission/list"] = r => new JObject { ["refresh_type"] = Missions(null) };
            // Popup_ArenaChallengeReward's tabs: "1" the daily challenges (the arena missions), "2" the highest-rank rewards.
            a["player/arena_mission_list"] = r => new JObject { ["refresh_type"] = new JObject { ["1"] = Missions(3)["3"] ?? new JObject { ["mission_data"] = new JObject() }, ["2"] = new JObject { ["mission_data"] = new JObject() } } };
            a["mission/complete"] = r =>
            {
                string id = S(r, "mission_id");
                JObject m = P["missions"][id] as JObject, row = Master.Table("mission_data")[id] as JObject;
                Need(m != null && row != null && (int)m["status"] == MissionComplete, BadRequest);
                m["status"] = MissionReceived;
                JArray got = CmnReward((string)row["reward_id"]);
                Player.Grant(got);
                return new JObject { ["receive_list"] = got };
            };

            // ---- mail ----
            a["mail/list"] = r => new JObject { ["mail_list"] = MailList() };
            a["mail/detail"] = r =>
            {
                JObject m = P["mails"][I(r, "mail_id").ToString()] as JObject;
                Need(m != null, BadRequest);
                m["is_read"] = true;
                return new JObject { ["mail_detail"] = m.DeepClone() };
            };
            a["mail/receive"] = r => ReceiveMail(((JArray)r["mail_id"] ?? new JArray()).Select(t => t.ToString()));
            a["mail/receiveall"] = r => ReceiveMail(((JObject)P["mails"]).Properties().Select(p => p.Name).ToList());
            a["mail/delete"] = r =>
            {
                foreach (JToken t in (JArray)r["mail_id"] ?? new JArray()) ((JObject)P["mails"]).Remove(t.ToString());
                return new JObject { ["mail_list"] = MailList() };
            };

            // ---- friends (the other players are the npc rows of replies.json) ----
            a["friend/list"] = r => FriendList("friends");
            a["friend/agree_list"] = r => FriendList("friend_requests");
            a["friend/recommend_list"] = r => Recommend();
            a["friend/refresh_recommend"] = r => Recommend();
            a["friend/search"] = r => new JObject { ["friend_list_data"] = new JObject(((JObject)replies["npc"]).Properties().Where(n => ((string)n.Value["nickname"]["str"]).IndexOf(S(r, "nickname"), StringComparison.OrdinalIgnoreCase) >= 0).Select(n => new JProperty(n.Name, Friend(n.Name)))) };
            a["friend/apply"] = r => { Need(replies["npc"][S(r, "uid")] != null, BadRequest); return new JObject(); };
            a["friend/agree"] = r => { Move(S(r, "uid"), true); return FriendList("friends"); };
            a["friend/agree_all"] = r => { foreach (string u in ((JArray)P["friend_requests"]).Select(t => (string)t).ToList()) Move(u, true); return FriendList("friends"); };
            a["friend/reject"] = r => { Move(S(r, "uid"), false); return new JObject(); };
            a["friend/reject_all"] = r => { P["friend_requests"] = new JArray(); return new JObject(); };
            a["friend/remove"] = r => { ((JArray)P["friends"]).Where(t => (string)t == S(r, "uid")).ToList().ForEach(t => t.Remove()); return new JObject(); };
            a["friend/giftap"] = r => { Need(!Claim("giftap/" + S(r, "uid")), BadRequest); Player.Add("friend_point", 5); return new JObject(); };
            a["friend/giftap_all"] = r =>
            {
                JArray done = new JArray();
                foreach (string u in ((JArray)P["friends"]).Select(t => (string)t)) if (!Claim("giftap/" + u)) { Player.Add("friend_point", 5); done.Add(u); }
                return new JObject { ["success_uid_list"] = done };
            };
            a["friend/receiveap"] = r => { Need(!Claim("receiveap/" + S(r, "uid")), BadRequest); Player.AddAp(5); return new JObject(); };
            a["friend/receiveap_all"] = r =>
            {
                JArray done = new JArray();
                foreach (string u in ((JArray)P["friends"]).Select(t => (string)t)) if (!Claim("receiveap/" + u)) { Player.AddAp(5); done.Add(u); }
                return new JObject { ["success_uid_list"] = done };
            };
            a["friend/disable_new"] = r => new JObject();

            // ---- arena and rankings ----
            a["player/arena_ranking_list"] = r => Static("player/arena_ranking_list");
            a["player/ranking_list"] = r => Static("player/ranking_list");
            // Draws the next opponents (at each menu load and Arena_Main's change-batch button); the refresh reads them.
            a["player/ranking_realtime_list"] = r => { P["arena_batch"] = ((int?)P["arena_batch"] ?? -1) + 1; return Arena(); };
            a["player/refresh_ranking_realtime_list"] = r => Arena();
            a["player/ranking_realtime_dojo"] = r => Static("player/ranking_realtime_dojo");
            a["player/ranking_realtime_challengetarget"] = r =>
            {
                Need(replies["npc"][S(r, "target_player_uid")] != null, BadRequest);
                Need((int)P["arena"]["arena_remaining_count"] > 0);
                P["arena"]["arena_remaining_count"] = (int)P["arena"]["arena_remaining_count"] - 1;
                P["arena_target"] = S(r, "target_player_uid");
                return Static("player/ranking_realtime_challengetarget");
            };
            a["player/ranking_realtime_challengeresult"] = r =>
            {
                Need(P["arena_target"] != null && P["arena_target"].Type != JTokenType.Null, BadRequest);
                P["arena_target"] = null;
                JObject arena = (JObject)P["arena"];
                JArray got = new JArray(Rw(PlayerState.RewardCurrency, "3", (bool?)r["battle_results"] == true ? 20 : 5));
                if ((bool?)r["battle_results"] == true)
                {
                    arena["arena_rank"] = Math.Max(1, (int)arena["arena_rank"] - 5);
                    arena["arena_max_rank"] = Math.Min((int)arena["arena_max_rank"], (int)arena["arena_rank"]);
                    CountMission("a1", 1);
                }
                Player.Grant(got);
                return new JObject { ["arena_rank"] = arena["arena_rank"], ["reward_list"] = got };
            };
            a["player/ranking_realtime_challengebuy"] = r =>
            {
                JObject arena = (JObject)P["arena"];
                Pay("quartz", 15 + 15 * (int)arena["buy_arena_count"]);   // Arena_Main's price
                arena["arena_remaining_count"] = (int)arena["arena_remaining_count"] + 1;
                arena["buy_arena_count"] = (int)arena["buy_arena_count"] + 1;
                return new JObject { ["arena_remaining_count"] = arena["arena_remaining_count"], ["buy_arena_count"] = arena["buy_arena_count"] };
            };

            // ---- guild ("corps"): one guild of the player's own ----
            a["system/corps_create_check"] = r => { Need(S(r, "name").Trim() != "", BadRequest); return new JObject(); };
            a["system/corps_create"] = r =>
            {
                Need(S(r, "name").Trim() != "" && !InGuild, BadRequest);
                Pay("quartz", (int)Master.Data["game_settings_table_data"]["corps_create_cost"]);
                P["corps"] = new JObject { ["corps_id"] = 1, ["corps_name"] = S(r, "name"), ["image"] = S(r, "image"), ["level"] = 1, ["corps_info"] = "", ["corps_type"] = 1, ["level_limit"] = 1,
                    ["members"] = new JObject { [Player.Uid] = 1 }, ["applications"] = new JArray("20002"), ["messages"] = new JArray() };
                return new JObject();
            };
            a["system/corps_join_quickly"] = r => { Need(!InGuild, BadRequest); JoinDefaultGuild(); return new JObject(); };
            a["system/corps_application"] = r => { Need(!InGuild, BadRequest); JoinDefaultGuild(); return new JObject(); };
            a["system/corps_application_cancel"] = r => new JObject();
            a["system/corps_exit"] = r => { Need(InGuild, BadRequest); P["corps"] = null; return new JObject(); };
            a["system/corps_edit"] = r => GuildSet("corps_name", S(r, "name"), 50);
            a["system/corps_edit_icon"] = r => GuildSet("image", S(r, "image"), 0);
            a["system/corps_info_setting"] = r => GuildSet("corps_info", S(r, "corps_info"), 0);
            a["system/corps_setting"] = r => { GuildSet("corps_type", I(r, "corps_type"), 0); return GuildSet("level_limit", I(r, "level_limit"), 0); };
            a["system/corps_edit_position"] = r =>
            {
                Need(InGuild, BadRequest);
                foreach (JProperty p in ((JObject)r["position_list"] ?? new JObject()).Properties())
                {
                    JProperty m = Members().FirstOrDefault(x => MemberId(x.Name).ToString() == p.Name);
                    Need(m != null, BadRequest);
                    m.Value = (int)p.Value;
                }
                return new JObject();
            };
            a["system/corps_kick_member"] = r =>
            {
                Need(InGuild, BadRequest);
                JProperty m = Members().FirstOrDefault(x => MemberId(x.Name) == I(r, "id") && x.Name != Player.Uid);
                Need(m != null, BadRequest);
                m.Remove();
                return new JObject();
            };
            a["system/corps_application_query"] = r => new JObject
            {
                ["corps_application_query"] = new JObject((InGuild ? ((JArray)P["corps"]["applications"]).Select(t => (string)t) : new string[0])
                    .Select(u => new JProperty(u, new JObject { ["id"] = u, ["nickname"] = replies["npc"][u]["nickname"], ["level"] = replies["npc"][u]["level"] })))
            };
            a["system/corps_approved"] = r => Approve(new[] { I(r, "id").ToString() }, I(r, "type"));
            a["system/corps_approved_all"] = r => Approve(InGuild ? ((JArray)P["corps"]["applications"]).Select(t => (string)t).ToArray() : new string[0], I(r, "type"));
            a["system/corps_query"] = r => Static("system/corps_query", o =>
            {
                Need(InGuild || S(r, "query_type") != "SELF", BadRequest);
                if (InGuild) o["corps_query_data"]["1"]["corps_name"] = P["corps"]["corps_name"];
                // A name filters the ALL list; the game sends "ALL" for the whole list, and a SELF query is the own guild whatever the name.
                if (S(r, "query_type") != "SELF" && S(r, "corps_name") != "" && S(r, "corps_name") != "ALL")
                    foreach (JProperty p in ((JObject)o["corps_query_data"]).Properties().ToList())
                        if (((string)p.Value["corps_name"]).IndexOf(S(r, "corps_name"), StringComparison.OrdinalIgnoreCase) < 0) p.Remove();
            });
            a["system/corps_query_member"] = r =>
            {
                Need(InGuild, BadRequest);
                return new JObject { ["corps_member"] = new JObject(Members().Select(m => new JProperty(m.Name, new JObject
                {
                    ["id"] = MemberId(m.Name), ["position"] = m.Value, ["nickname"] = m.Name == Player.Uid ? P["nickname"] : replies["npc"][m.Name]["nickname"],
                    ["level"] = m.Name == Player.Uid ? Player.User["level"] : replies["npc"][m.Name]["level"]
                }))) };
            };
            a["system/corps_get_message"] = r => new JObject { ["message_list"] = InGuild ? P["corps"]["messages"].DeepClone() : new JArray() };
            a["system/corps_send_message"] = r =>
            {
                Need(InGuild && S(r, "message") != "", BadRequest);
                ((JArray)P["corps"]["messages"]).Add(new JObject { ["nickname"] = P["nickname"].DeepClone(), ["message"] = S(r, "message"), ["send_at"] = Now });
                return new JObject();
            };

            // ---- system ----
            a["system/get_setting"] = r => Static("system/get_setting", o => { if (P["setting"] != null) o["setting_data"] = P["setting"].DeepClone(); });
            a["system/set_setting"] = r => { P["setting"] = new JObject { ["language"] = S(r, "language"), ["push_notification_on"] = I(r, "push_notification_on") }; return new JObject(); };
            a["system/get_banner"] = r => Static("system/get_banner");
            a["system/get_marquee"] = r => Static("system/get_marquee");
            a["system/error_report"] = r => new JObject();
            a["system/receive_systemreward"] = r =>
            {
                Need(!Claim("systemreward/" + S(r, "reward_id")), BadRequest);
                return GrantRewards(new JArray(Rw(PlayerState.RewardCurrency, "2", 50)));
            };
            a["DataConvert/convert_editor_data"] = r => new JObject();

            // ---- test actions of the editor-test screens ----
            a["test_add_point"] = r =>
            {
                foreach (JProperty p in ((JObject)r["point_list"] ?? new JObject()).Properties())
                    if (int.TryParse(p.Name, out int c) && c > 0 && c < PlayerState.Currencies.Length) Player.Add(PlayerState.Currencies[c], (int)p.Value);
                return new JObject();
            };
            a["test_item"] = r => { foreach (JProperty p in ((JObject)r["item_list"] ?? new JObject()).Properties()) Player.AddItem(p.Name, (int)p.Value); return new JObject(); };
            a["test_quartz_add"] = r => { Player.Add("quartz", I(r, "point")); return new JObject(); };
            a["test_unit_equip_reset"] = r =>
            {
                foreach (JToken t in (JArray)r["unit_id_list"] ?? new JArray())
                    if (Player.Units[t.ToString()] is JObject u) u["equip_info"] = new JArray(Enumerable.Range(0, 6).Select(_ => new JArray(1, 1, 0, 0)));
                return new JObject();
            };
            return a;
        }

        // ---------------- helpers of the answers ----------------
        const int RenameCost = 100, NotPaid = 1003;
        const string UniversalFragment = "universal", ExploreLevelItem = "explore_lv_up", TravelShop = "6";
        readonly Random rng = new Random(7);
        readonly Dictionary<string, JObject> orders = new Dictionary<string, JObject>();
        static long Now { get { return DateTimeOffset.UtcNow.ToUnixTimeSeconds(); } }

        /// <summary>The store's confirmation of a quartz order (what the platform's billing would send); tests call it.</summary>
        public void PayOrder(string gameorder) { lock (this) if (orders.TryGetValue(gameorder, out JObject o)) o["paid"] = true; }

        static JObject Rw(int type, string id, int quantity, int lv = 0)
        {
            return new JObject { ["reward_type"] = type, ["reward_id"] = id, ["quantity"] = quantity, ["reward_lv"] = lv };
        }

        /// <summary>A giftbox_reward_data row as reward rows.</summary>
        JArray GiftBox(string id)
        {
            JArray rows = Master.Table("giftbox_reward_data")[id]?["reward_list"] as JArray ?? new JArray();
            return new JArray(rows.Select(g => Rw((int)g["type"], (string)g["item_id"], (int)g["count"], (int)g["lv"])));
        }

        /// <summary>A cmn_reward_data row ([type, id, quantity, lv] each) as reward rows.</summary>
        JArray CmnReward(string id)
        {
            JArray rows = Master.Data["cmn_reward_data"]?[id] as JArray ?? new JArray();
            return new JArray(rows.Select(g => Rw((int)g[0], g[1].ToString(), (int)g[2], g.Count() > 3 ? (int)g[3] : 0)));
        }

        JObject GrantRewards(JArray rows)
        {
            Player.Grant(rows);
            return new JObject { ["receive_list"] = rows.DeepClone() };
        }

        JObject GrantStatic(string action, string key)
        {
            JObject o = Static(action);
            Player.Grant((JArray)o[key]);
            return o;
        }

        /// <summary>Marks a one-time claim; true if it was already claimed.</summary>
        bool Claim(string key)
        {
            JObject c = P["claims"] as JObject ?? (JObject)(P["claims"] = new JObject());
            if (c[key] != null) return true;
            c[key] = true;
            return false;
        }

        bool Claimed(string key) { return P["claims"]?[key] != null; }

        /// <summary>Sets receiving_status 3 (received, as every event slot reads it) on the tiers of an event list that were claimed.</summary>
        JObject Claimed(JObject list, string action)
        {
            foreach (JObject tier in list.Descendants().OfType<JProperty>().Where(p => p.Name == "activity_reward_list").SelectMany(p => p.Value.Children<JProperty>()).Select(p => p.Value).OfType<JObject>().ToList())
                if (Claimed(action + "/" + ((JProperty)tier.Parent).Name)) tier["receiving_status"] = 3;
            return list;
        }

        JObject ClaimTier(string listAction, string dataKey, string tier, int quartz)
        {
            JObject row = replies[listAction]?[dataKey]?["activity_reward_list"]?[tier] as JObject;
            Need(row != null, BadRequest);
            Need(!Claimed(listAction + "/" + tier), BadRequest);
            Pay("quartz", quartz);
            Claim(listAction + "/" + tier);
            return GrantRewards(new JArray(row["reward_list"].Select(x => { JObject g = (JObject)x.DeepClone(); g.Remove("reward_sp"); return g; })));
        }

        int TurntableCount { get { return (int?)P["turntable"] ?? 0; } }

        JObject Unit(int id)
        {
            JObject u = Player.Units[id.ToString()] as JObject;
            Need(u != null, BadRequest);
            return u;
        }

        JObject EachUnit(JObject r, string key, Action<JObject, string, JToken> change)
        {
            foreach (JProperty p in ((JObject)r[key] ?? new JObject()).Properties()) change(Unit(int.Parse(p.Name)), p.Name, p.Value);
            return new JObject();
        }

        /// <summary>Unit exp; the next level needs char_level_data[lv+1].talent_&lt;talent&gt;.</summary>
        void UnitExp(string id, JObject u, int exp)
        {
            u["exp"] = (int)u["exp"] + exp;
            string talent = "talent_" + ((int?)Master.Table("character_data")[id]?["talent"] ?? 11);
            while (Master.Table("char_level_data")[((int)u["lv"] + 1).ToString()] is JObject next && (int)u["exp"] >= ((int?)next[talent] ?? int.MaxValue) && (int)u["lv"] < (int)Player.User["level"])
            {
                u["exp"] = (int)u["exp"] - (int)next[talent];
                u["lv"] = (int)u["lv"] + 1;
            }
            u["power"] = 100 + 40 * (int)u["lv"] + 30 * (int)u["star_lv"];
        }

        JObject Intimacy(int unitId, int times)
        {
            JObject u = Unit(unitId);
            Need(Player.UseItem("1003", times));
            u["favorite_exp"] = (int)u["favorite_exp"] + 50 * times;
            // the next level's exp times the unit's talent (11..14 -> 1..4), as Popup_Relationship shows it
            int mag = Math.Max(1, ((int?)Master.Table("character_data")[unitId.ToString()]?["talent"] ?? 11) - 10);
            while (Master.Table("intimacy_lv_data")[((int)u["favorite_lv"] + 1).ToString()] is JObject row && (int)u["favorite_exp"] >= (int)row["exp"] * mag)
            {
                u["favorite_exp"] = (int)u["favorite_exp"] - (int)row["exp"] * mag;
                u["favorite_lv"] = (int)u["favorite_lv"] + 1;
            }
            return new JObject { ["favorite_lv"] = u["favorite_lv"], ["favorite_exp"] = u["favorite_exp"] };
        }

        static JArray Equip(JObject unit, int type)
        {
            JArray e = unit["equip_info"][type] as JArray;
            Need(e != null, BadRequest);
            return e;
        }

        JObject EquipStep(JObject r, int slot, int step, string costTable)
        {
            JArray e = Equip(Unit(I(r, "unit_id")), I(r, "equip_type"));
            int to = (int)e[slot] + step;
            Need(to >= (slot == 2 ? 0 : 1), step < 0 ? EquipStarMin : BadRequest);
            if (costTable != null)
            {
                JObject row = Master.Table(costTable)[to.ToString()] as JObject;
                Need(row != null, slot == 2 ? EquipStarMax : BadRequest);
                Need(Player.Get("gold") >= ((int?)row["gold_consumpt"] ?? 0), NoGold);
                if (slot == 2) StarMaterials(I(r, "unit_id").ToString(), I(r, "equip_type"), row);
                Pay("quartz", (int?)row["quartz_cost"] ?? 0);
                Pay("gold", (int?)row["gold_consumpt"] ?? 0);
            }
            e[slot] = to;
            return new JObject();
        }

        /// <summary>A star step takes the rarity stones and the equipment's rarity material, as Equip_Upgrade counts them.</summary>
        void StarMaterials(string unit, int type, JObject row)
        {
            string[] kinds = { "weapon", "clothes", "artifact_a", "artifact_b", "medal", "seal" };
            JObject ids = Master.Table("char_equip_data")[unit] as JObject;
            string equip = ids == null ? null : (string)ids[kinds[type]];
            string material = equip == null ? null : (string)Master.Table("equip_data")[equip]?["rarity_material"];
            int stones = (int?)row["stone_cost"] ?? 0;
            int cost = string.IsNullOrEmpty(material) || material == "null" ? 0 : (int?)row[type == 0 ? "w_material_cost" : type >= 4 ? "ts_material_cost" : "stone_cost"] ?? 0;
            Need(Player.ItemCount("rarity_stone") >= stones && (cost == 0 || Player.ItemCount(material) >= cost));
            Player.UseItem("rarity_stone", stones);
            if (cost > 0) Player.UseItem(material, cost);
        }

        JObject Wear(string listKey, JObject r, string usingKey)
        {
            JObject piece = P[listKey][I(r, "id").ToString()] as JObject;
            Need(piece != null && Player.Units[I(r, "unit_id").ToString()] != null, BadRequest);
            bool on = I(r, usingKey) == 1;
            piece["unit_id"] = on ? I(r, "unit_id") : 0;
            piece["space"] = on ? I(r, "space") : 0;
            return new JObject();
        }

        JObject Expand(string countKey, string costTable, int number)
        {
            int now = (int)P[countKey];
            int step = (now / 5);
            JObject row = Master.Table(costTable)[Math.Max(1, step).ToString()] as JObject;
            Need(row != null, BadRequest);
            Pay("quartz", (int)row["paid_quartz"]);
            P[countKey] = now + Math.Max(1, number);
            return new JObject();
        }

        void AddPiece(string listKey, JObject piece)
        {
            JObject list = (JObject)P[listKey];
            int id = list.Properties().Select(p => int.TryParse(p.Name, out int n) ? n : 0).DefaultIfEmpty(0).Max() + 1;
            piece["id"] = id.ToString();
            list[id.ToString()] = piece;
        }

        JObject Shop(string type)
        {
            JObject shops = (JObject)P["shops"];
            // The travel shop is closed (no items, refresh_time 0) until a stage calls the merchant, and again once he left
            // at its refresh_time; a shop type without a catalogue is always closed.
            if (type == TravelShop && MerchantAway || replies["shops"][type] == null) return new JObject { ["item_list"] = new JArray(), ["refresh_time"] = 0 };
            if (shops[type] == null) shops[type] = replies["shops"][type].DeepClone();
            if (type != TravelShop) shops[type]["refresh_time"] = Now + 3600;
            return (JObject)shops[type];
        }

        /// <summary>The travel merchant is away: he was never called, or left at his shop's refresh_time.</summary>
        bool MerchantAway { get { return ((long?)P["shops"][TravelShop]?["refresh_time"] ?? 0) <= Now; } }

        /// <summary>
        /// A stage won or swept while the travel merchant is away calls him (shop_mystic_is_active): his catalogue, with
        /// fresh stock, stays for an hour (refresh_time, the close time the lobby and TravelShop_Main count down to).
        /// </summary>
        bool CallMerchant()
        {
            if (!MerchantAway) return false;
            JObject shops = (JObject)P["shops"];
            shops[TravelShop] = replies["shops"][TravelShop].DeepClone();
            shops[TravelShop]["refresh_time"] = Now + 3600;
            return true;
        }

        /// <summary>The player's entry of a stage in stage_data[group].stage (null if it is not open).</summary>
        JObject StageEntry(string stageId)
        {
            string group = (string)Master.Table("stage_data")[stageId]?["type"];
            return group == null ? null : P["stage_data"][group]?["stage"]?[stageId] as JObject;
        }

        void OpenStage(string stageId)
        {
            string group = (string)Master.Table("stage_data")[stageId]?["type"];
            if (group == null || StageEntry(stageId) != null) return;
            if (P["stage_data"][group] == null) P["stage_data"][group] = new JObject { ["stage"] = new JObject() };
            P["stage_data"][group]["stage"][stageId] = new JObject { ["is_finished"] = false, ["sss_reward"] = false, ["sweep_count"] = 0, ["charge_sweep_count"] = 0, ["evaluate"] = new JArray(0, 0, 0), ["score"] = 0 };
        }

        /// <summary>The stage's gold and its drop rows.</summary>
        JArray StageLoot(string stageId)
        {
            JArray loot = new JArray(Rw(PlayerState.RewardCurrency, "1", (int)Master.Table("stage_data")[stageId]["gold"]));
            foreach (JObject d in (JArray)Master.Table("stage_drop_data")[stageId]?["drop_list"] ?? new JArray())
                loot.Add(Rw((int)d["type"], (string)d["item_id"], (int)d["count"]));
            return loot;
        }

        /// <summary>The player's record of one dungeon type: {count: fights left today, stars: {difficulty: best}}.</summary>
        JObject Dungeon(int type)
        {
            Need(type >= 1 && type <= 3, BadRequest);
            JObject all = P["dungeon"] as JObject ?? (JObject)(P["dungeon"] = new JObject());
            return all[type.ToString()] as JObject ?? (JObject)(all[type.ToString()] = new JObject { ["count"] = 3, ["stars"] = new JObject() });
        }

        int DungeonCount(int type) { return (int)Dungeon(type)["count"]; }

        IEnumerable<JProperty> DungeonRows(int type)
        {
            return Master.Table("stage_data").Properties().Where(p => (int)p.Value["type"] == type + 3);
        }

        string DungeonStage(int type, int difficult)
        {
            JProperty row = DungeonRows(type).FirstOrDefault(p => (int)p.Value["sequence"] == difficult);
            Need(row != null, BadRequest);
            return row.Name;
        }

        /// <summary>
        /// stage_list: one row per difficulty. state (ENUM.DungeonStateType): 1 can sweep (3 stars won), 0 locked (the difficulty
        /// before it has no star yet; the first is never locked), 2 open to fight.
        /// </summary>
        JObject DungeonStages(int type)
        {
            JObject stars = (JObject)Dungeon(type)["stars"], list = new JObject();
            foreach (JProperty p in DungeonRows(type))
            {
                string d = p.Value["sequence"].ToString();
                list[d] = new JObject
                {
                    ["stage_id"] = p.Name, ["enemy_group"] = p.Value["ene_group"][0], ["boss_tag_img"] = p.Value["boss_tag_img"], ["got_star"] = (int?)stars[d] ?? 0,
                    ["state"] = ((int?)stars[d] ?? 0) >= 3 ? 1 : d == "1" || ((int?)stars[(int.Parse(d) - 1).ToString()] ?? 0) > 0 ? 2 : 0
                };
            }
            return list;
        }

        /// <summary>Reward rows as the dungeon replies carry them (with or without reward_lv).</summary>
        static JArray Rows(JArray rewards, bool withLv)
        {
            return new JArray(rewards.Select(t => { JObject o = (JObject)t.DeepClone(); if (!withLv) o.Remove("reward_lv"); return o; }));
        }

        /// <summary>Mission status as MissionObj and ArenaMission_OneSlot read it.</summary>
        const int MissionComplete = 1, MissionGoing = 2, MissionReceived = 3;

        void CountMission(string id, int add)
        {
            JObject m = P["missions"][id] as JObject;
            JObject row = Master.Table("mission_data")[id] as JObject;
            if (m == null || row == null || (int)m["status"] != MissionGoing) return;
            m["mission_value"] = (int)m["mission_value"] + add;
            if ((int)m["mission_value"] >= (int)row["threshold"]) m["status"] = MissionComplete;
        }

        /// <summary>mission rows grouped by refresh_type: { "1": { "mission_data": { id: {mission_value, status} } } }.</summary>
        JObject Missions(int? onlyType)
        {
            JObject types = new JObject();
            foreach (JProperty m in ((JObject)P["missions"]).Properties())
            {
                string t = ((int?)Master.Table("mission_data")[m.Name]?["refresh_type"] ?? 1).ToString();
                if (onlyType != null && t != onlyType.ToString()) continue;
                if (types[t] == null) types[t] = new JObject { ["mission_data"] = new JObject() };
                types[t]["mission_data"][m.Name] = m.Value.DeepClone();
            }
            return types;
        }

        JObject CaveCurrent()
        {
            JObject cave = (JObject)P["cave"];
            return new JObject
            {
                ["today_floor"] = cave["today_floor"], ["today_last_fight_count"] = cave["today_last_fight_count"], ["today_last_reset_count"] = cave["today_last_reset_count"],
                ["is_can_buy_reset_count"] = true, ["today_vip_buy_reset_count"] = (int?)cave["today_vip_buy_reset_count"] ?? 0, ["max_floor"] = cave["max_floor"], ["buff_list"] = cave["buff_list"]?.DeepClone() ?? new JObject(),
                ["enemy_list"] = cave["enemy_list"]?.DeepClone() ?? new JObject()
            };
        }

        JObject CaveStart()
        {
            JObject cave = (JObject)P["cave"];
            Need((int)cave["today_last_fight_count"] > 0);
            cave["today_last_fight_count"] = (int)cave["today_last_fight_count"] - 1;
            JObject floor = (JObject)Master.Table("cave_data")[cave["today_floor"].ToString()];
            JArray loot = GiftBox((string)floor["reward_id"]), special = GiftBox((string)floor["special_reward_id"]);
            P["cave_loot"] = new JArray(loot.Concat(special).Select(t => t.DeepClone()));
            return new JObject { ["cave_loot"] = loot, ["cave_special_loot"] = special };
        }

        JObject UserInfo(string uid)
        {
            if (uid == "" || uid == Player.Uid)
            {
                JObject u = Player.User;
                string leader = u["leader_unit"].ToString();
                JObject lu = Player.Units[leader] as JObject ?? new JObject();
                string last = ((JObject)P["stage_data"]["1"]["stage"]).Properties().Last().Name;
                return new JObject
                {
                    ["nickname"] = P["nickname"].DeepClone(), ["level"] = u["level"], ["signature"] = P["signature"], ["guild_name"] = InGuild ? P["corps"]["corps_name"] : "",
                    ["main_stage"] = last,   // Popup_PlayerInfo looks it up in stage_data as it is
                    ["leader_unit"] = leader, ["leader_unit_lv"] = lu["lv"] ?? 1, ["leader_unit_star_lv"] = lu["star_lv"] ?? 1, ["leader_unit_quality_lv"] = lu["quality_lv"] ?? 1,
                    ["unit_list"] = new JArray(Player.Units.Properties().Select(p => int.Parse(p.Name))), ["unit_total_power"] = Player.Units.Properties().Sum(p => (int)p.Value["power"]),
                    ["rename_cost"] = (int)u["nickname_free"] > 0 ? 0 : RenameCost, ["used_team_id"] = P["use_party"].ToString()
                };
            }
            JObject npc = replies["npc"][uid] as JObject;
            Need(npc != null, BadRequest);
            return new JObject
            {
                ["nickname"] = npc["nickname"], ["level"] = npc["level"], ["signature"] = "", ["guild_name"] = "", ["main_stage"] = "1001", ["leader_unit"] = npc["leader_unit"],
                ["leader_unit_lv"] = npc["level"], ["leader_unit_star_lv"] = 1, ["leader_unit_quality_lv"] = 1, ["unit_list"] = new JArray(int.Parse((string)npc["leader_unit"])),
                ["unit_total_power"] = 300, ["rename_cost"] = 0, ["used_team_id"] = "1"
            };
        }

        JArray TeamInfo(string uid)
        {
            if (uid == "" || uid == Player.Uid)
            {
                JArray team = (JArray)P["party_data"][P["use_party"].ToString()] ?? new JArray();
                return new JArray(team.Where(t => (int)t != 0 && Player.Units[t.ToString()] != null).Select(t => new JObject
                {
                    ["unit_id"] = t.ToString(), ["lv"] = Player.Units[t.ToString()]["lv"], ["star_lv"] = Player.Units[t.ToString()]["star_lv"], ["quality_lv"] = Player.Units[t.ToString()]["quality_lv"]
                }));
            }
            JObject npc = replies["npc"][uid] as JObject;
            Need(npc != null, BadRequest);
            return new JArray(new JObject { ["unit_id"] = npc["leader_unit"], ["lv"] = npc["level"], ["star_lv"] = 1, ["quality_lv"] = 1 });
        }

        /// <summary>fate_data of a unit: each fate of char_fate_data with which of its partners the player has.</summary>
        JObject Fates(string unitId)
        {
            JObject result = new JObject();
            foreach (JToken f in (JArray)Master.Table("char_fate_data")[unitId]?["fates"] ?? new JArray())
            {
                JObject row = Master.Table("fate_data")[(string)f] as JObject;
                if (row == null) continue;
                result[(string)f] = new JObject
                {
                    ["type"] = row["type"].ToString(), ["property"] = row["property"], ["prop_value"] = row["prop_value"],
                    ["fate_list"] = new JObject(((JArray)row["para_list"]).Select(c => new JProperty((string)c, Player.Units[(string)c] != null ? 1 : 0)))
                };
            }
            return result;
        }

        JObject MailList()
        {
            return new JObject(((JObject)P["mails"]).Properties().Select(p => new JProperty(p.Name, new JObject
            {
                ["title"] = p.Value["title"], ["sender"] = p.Value["sender"], ["send_at"] = p.Value["send_at"], ["is_read"] = p.Value["is_read"], ["is_receive"] = p.Value["is_receive"],
                ["has_reward"] = ((JArray)p.Value["reward_list"]).Count > 0
            })));
        }

        JObject ReceiveMail(IEnumerable<string> ids)
        {
            JArray got = new JArray();
            foreach (string id in ids)
            {
                JObject m = P["mails"][id] as JObject;
                if (m == null || (bool)m["is_receive"]) continue;
                m["is_receive"] = true;
                m["is_read"] = true;
                foreach (JObject rw in m["reward_list"]) got.Add(rw.DeepClone());
            }
            Player.Grant(got);
            return new JObject { ["receive_list"] = got, ["mail_list"] = MailList() };
        }

        JObject Friend(string uid)
        {
            JObject npc = (JObject)replies["npc"][uid];
            return new JObject
            {
                ["nickname"] = npc["nickname"], ["level"] = npc["level"], ["vip_level"] = 0, ["last_login"] = Now - 3600, ["is_new"] = false,
                ["is_can_ap_gift_today"] = !Claimed("giftap/" + uid), ["is_can_ap_receive_today"] = !Claimed("receiveap/" + uid),
                ["leader_unit"] = npc["leader_unit"], ["leader_unit_lv"] = npc["level"], ["leader_unit_quality_lv"] = 1, ["leader_unit_star_lv"] = 1
            };
        }

        JObject FriendList(string key)
        {
            JArray ids = (JArray)P[key];
            return new JObject
            {
                ["friend_list_data"] = new JObject(ids.Select(t => (string)t).Where(u => replies["npc"][u] != null).Select(u => new JProperty(u, Friend(u)))),
                ["is_gift_max_today"] = false, ["is_receive_max_today"] = false, ["gift_last_count_today"] = 20, ["receive_last_count_today"] = 20,
                ["friend_max_count"] = 20, ["friend_count"] = ((JArray)P["friends"]).Count
            };
        }

        JObject Recommend()
        {
            IEnumerable<string> others = ((JObject)replies["npc"]).Properties().Select(p => p.Name)
                .Where(u => !((JArray)P["friends"]).Any(t => (string)t == u) && !((JArray)P["friend_requests"]).Any(t => (string)t == u));
            return new JObject { ["friend_list_data"] = new JObject(others.Select(u => new JProperty(u, Friend(u)))) };
        }

        /// <summary>Takes a friend request away; agree makes the sender a friend.</summary>
        void Move(string uid, bool agree)
        {
            JToken req = ((JArray)P["friend_requests"]).FirstOrDefault(t => (string)t == uid);
            Need(req != null, BadRequest);
            req.Remove();
            if (agree) ((JArray)P["friends"]).Add(uid);
        }

        JObject Arena()
        {
            JObject o = Static("player/ranking_realtime_list");
            // Two opponents a batch, the next two (in turn) after each change of batch.
            List<JProperty> all = ((JObject)o["arena_list_data"]).Properties().ToList();
            int batch = (int?)P["arena_batch"] ?? 0;
            o["arena_list_data"] = new JObject(Enumerable.Range(0, 2).Select(k => all[(batch + k) % all.Count]));
            foreach (JProperty p in ((JObject)P["arena"]).Properties()) o[p.Name] = p.Value.DeepClone();
            return o;
        }

        bool InGuild { get { return P["corps"] is JObject; } }

        IEnumerable<JProperty> Members() { return ((JObject)P["corps"]["members"]).Properties().ToList(); }

        int MemberId(string uid) { return int.Parse(uid); }

        void JoinDefaultGuild()
        {
            P["corps"] = new JObject { ["corps_id"] = 1, ["corps_name"] = (string)replies["system/corps_query"]["corps_query_data"]["1"]["corps_name"], ["image"] = "1", ["level"] = 1, ["corps_info"] = "",
                ["corps_type"] = 1, ["level_limit"] = 1, ["members"] = new JObject { ["20001"] = 1, [Player.Uid] = 3 }, ["applications"] = new JArray(), ["messages"] = new JArray() };
        }

        JObject GuildSet(string key, JToken value, int quartz)
        {
            Need(InGuild, BadRequest);
            Pay("quartz", quartz);
            P["corps"][key] = value;
            return new JObject();
        }

        /// <summary>type 1 accepts, 2 rejects (GameAPI.System_Corps_Approved).</summary>
        JObject Approve(string[] uids, int type)
        {
            Need(InGuild, BadRequest);
            JArray apps = (JArray)P["corps"]["applications"];
            foreach (string u in uids)
            {
                JToken t = apps.FirstOrDefault(x => (string)x == u);
                Need(t != null, BadRequest);
                t.Remove();
                if (type == 1) P["corps"]["members"][u] = 4;
            }
            return new JObject();
        }
    }
}
