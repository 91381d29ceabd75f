// Stand-in for the game server's player record: the one player's state, kept in memory, starting from Data/player.json.
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace GameServer
{
    /// <summary>
    /// The player as a JSON tree (the same keys the replies carry: user_data, unit_data, party_data, item_data, ...).
    /// Changes to currencies, AP, quartz or level are remembered and sent once as refresh_notification.
    /// </summary>
    public sealed class PlayerState
    {
        /// <summary>Currency ids as the game's ENUM.Currency values; names are the user_data fields.</summary>
        public static readonly string[] Currencies = { "", "gold", "quartz", "honor_gold", "honor_silver", "equip_frag_gold", "guild_gold", "friend_point", "exp_point" };
        public const int RewardUnit = 1, RewardItem = 2, RewardCurrency = 3;

        public readonly JObject Data;
        readonly HashSet<string> changed = new HashSet<string>();

        public PlayerState(JObject data) { Data = data; }

        public JObject User { get { return (JObject)Data["user_data"]; } }
        public JObject Units { get { return (JObject)Data["unit_data"]; } }
        public JObject Items { get { return (JObject)Data["item_data"]; } }
        public JObject Quartz { get { return (JObject)Data["quartz_data"]; } }
        public string Uid { get { return (string)Data["uid"]; } }

        public int TotalQuartz { get { return (int)Quartz["n"] + (int)Quartz["o"]; } }

        public static int CurrencyId(string name) { return Array.IndexOf(Currencies, name); }

        /// <summary>Amount of a currency by name (quartz is the sum of paid and free).</summary>
        public int Get(string currency)
        {
            return currency == "quartz" ? TotalQuartz : (int?)User[currency] ?? 0;
        }

        /// <summary>Takes the amount if there is enough; false (and no change) otherwise.</summary>
        public bool Spend(string currency, int amount)
        {
            if (amount <= 0) return true;
            if (Get(currency) < amount) return false;
            Add(currency, -amount);
            return true;
        }

        public void Add(string currency, int amount)
        {
            if (amount == 0) return;
            if (currency == "quartz")
            {
                int free = (int)Quartz["o"];
                if (amount > 0) Quartz["o"] = free + amount;
                else if (free >= -amount) Quartz["o"] = free + amount;
                else { Quartz["o"] = 0; Quartz["n"] = (int)Quartz["n"] + free + amount; }
                changed.Add("quartz");
                return;
            }
            if (currency == "exp_point") { AddExp(amount); return; }
            User[currency] = Get(currency) + amount;
            changed.Add(currency);
        }

        /// <summary>Bought quartz (paid stock).</summary>
        public void AddPaidQuartz(int amount)
        {
            Quartz["n"] = (int)Quartz["n"] + amount;
            changed.Add("quartz");
        }

        public void SpendAp(int amount)
        {
            if (amount <= 0) return;
            User["ap"] = Math.Max(0, (int)User["ap"] - amount);
            changed.Add("ap");
        }

        public void AddAp(int amount)
        {
            User["ap"] = (int)User["ap"] + amount;
            changed.Add("ap");
        }

        /// <summary>Player exp within the level; the next level needs user_level_data[level+1].exp more (as the lobby bar reads it).</summary>
        public void AddExp(int amount)
        {
            if (amount <= 0) return;
            User["exp"] = (int)User["exp"] + amount;
            changed.Add("exp");
            JObject levels = Master.LevelTable;
            while (levels != null && levels[((int)User["level"] + 1).ToString()] is JObject next && (int)User["exp"] >= (int)next["exp"])
            {
                User["exp"] = (int)User["exp"] - (int)next["exp"];
                User["level"] = (int)User["level"] + 1;
                User["ap_max"] = (int?)next["ap_max"] ?? (int)User["ap_max"];
                changed.Add("level");
                changed.Add("ap");
            }
            JObject after = levels?[((int)User["level"] + 1).ToString()] as JObject;
            User["next_exp"] = after != null ? (int)after["exp"] : 0;
        }

        /// <summary>The master tables the state needs (set by the dispatcher).</summary>
        public MasterTables Master;

        public int ItemCount(string id) { return (int?)Items[id] ?? 0; }

        public bool UseItem(string id, int quantity)
        {
            if (quantity <= 0) return true;
            if (ItemCount(id) < quantity) return false;
            Items[id] = ItemCount(id) - quantity;
            return true;
        }

        public void AddItem(string id, int quantity) { Items[id] = ItemCount(id) + quantity; }

        /// <summary>Adds a unit at level 1 (a second copy becomes its fragment item, call_frag of them).</summary>
        public void AddUnit(string id)
        {
            if (Units[id] != null)
            {
                string frag = Master.CharFrag(id);
                if (frag != null) AddItem(frag, 10);
                return;
            }
            Units[id] = new JObject
            {
                ["lv"] = 1, ["exp"] = 0, ["quality_lv"] = 1, ["star_lv"] = Master.CharRarity(id), ["power"] = 100,
                ["favorite_lv"] = 1, ["favorite_exp"] = 0,
                ["skill_info"] = new JArray(1, 1, 1, 1, 0),
                ["equip_info"] = new JArray(Enumerable.Range(0, 6).Select(_ => new JArray(1, 1, 0, 0)))
            };
        }

        /// <summary>Gives one reward row (reward_type 1 unit, 2 item, 3 currency by id).</summary>
        public void Grant(int type, string id, int quantity)
        {
            if (type == RewardUnit) AddUnit(id);
            else if (type == RewardItem) AddItem(id, quantity);
            else if (type == RewardCurrency && int.TryParse(id, out int c) && c > 0 && c < Currencies.Length) Add(Currencies[c], quantity);
        }

        public void Grant(JArray rewards)
        {
            foreach (JObject r in rewards)
                Grant((int)r["reward_type"], (string)r["reward_id"], (int?)r["quantity"] ?? 1);
        }

        /// <summary>The refresh_notification block for what changed since the last reply, or null.</summary>
        public JObject TakeNotification()
        {
            if (changed.Count == 0) return null;
            JObject n = new JObject();
            JObject cur = new JObject();
            for (int i = 1; i < Currencies.Length; i++)
                if (changed.Contains(Currencies[i]) && i != 2 && i != 8) cur[i.ToString()] = (int)User[Currencies[i]];
            if (cur.Count > 0) n["currency"] = cur;
            if (changed.Contains("ap"))
                n["ap_info"] = new JObject { ["ap"] = User["ap"], ["ap_max"] = User["ap_max"], ["ap_full_remain"] = 0, ["ap_full_timestamp"] = 0 };
            if (changed.Contains("quartz")) n["quartz"] = Quartz.DeepClone();
            if (changed.Contains("level")) n["player_level"] = User["level"];
            if (changed.Contains("exp") || changed.Contains("level")) n["player_exp"] = User["exp"];
            changed.Clear();
            return n;
        }
    }
}
