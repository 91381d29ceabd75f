using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using APIClass;
using ElneRo;
using Newtonsoft.Json.Linq;
using StandIn;
using UnityEngine;
using Xunit;

public class BattleTests
{
    const string Panel = "PanelManager/UIRoot/Panel/";

    // A new player at the story map (Story from the lobby), past the first area's story (a tap a line).
    static void ToStageMap(Session s)
    {
        s.ToLobby();
        s.ToStageMap();
    }

    // Stage -> Enter -> the first support friend: the Gameplay scene with its battle panel.
    static void Enter(Session s, string stageId)
    {
        s.Tap("Stage_Main/" + stageId);
        s.Until("Popup_EnterStageConfirm/enterStageBtnObj");
        s.TapSettled("Popup_EnterStageConfirm/enterStageBtnObj");
        s.Until("Popup_SelectedFriendSupport/Friend_20001/nameText  \"Kael\"");
        s.TapSettled("Popup_SelectedFriendSupport/Friend_20001");
        s.Until("Gameplay_Main/wave_Text  \"Wave 1/", 60);
    }

    static JObject ServerStage(Session s, string group, string stageId)
    {
        return (JObject)s.Server.Dispatcher.Player.Data["stage_data"][group]?["stage"]?[stageId];
    }

    static Master_Data Master { get { return GameAPI.Instance.GetMaster_Data(); } }

    // The HP an enemy's bar shows (its max tells it from a party unit of the same character).
    static int HpShown(Session s, BasicAI enemy)
    {
        Match m = Regex.Match(s.Screen, "Battlefield/" + enemy.ID + "/HPBar/HP_Text  \"[^\"]* (\\d+)/" + enemy.MaxHP + "\"");
        return m.Success ? int.Parse(m.Groups[1].Value) : -1;
    }

    [Fact]
    public void MainStageFoughtFromTheStageMapToTheResult()
    {
        using (var s = new Session())
        {
            ToStageMap(s);
            Assert.Contains("Stage_Bottom/conditionStarText  \"3/6\"", s.Screen);
            Assert.Empty(s.Errors); // the boss stage's head is on the CDN
            int exp = (int)s.Server.Dispatcher.Player.User["exp"], ap = (int)s.Server.Dispatcher.Player.User["ap"];
            var stage = Master.stage_data.GetData("1002");
            Enter(s, "1002");
            // The support friend picked is the one Player_Enter_Stage took.
            Assert.Equal("1002", (string)s.Server.Dispatcher.Player.Data["current_stage"]["stage_id"]);
            Assert.Equal(ap - (int)stage.ap_cost, (int)s.Server.Dispatcher.Player.User["ap"]);
            Assert.NotNull(AIManager.Instance.Support_AI);

            // The fight runs by itself: the first wave's HP falls on screen, then the second wave comes.
            s.Until("Gameplay_Main/wave_Text  \"Wave 1/2\"");
            Assert.True(Player.RunUntil(() => AIManager.Instance.EnemyAI_List.Count > 0, 20));
            BasicAI enemy = AIManager.Instance.EnemyAI_List[0];
            s.Until("Battlefield/" + enemy.ID + "/HPBar/HP_Text  \"" + Localization.GetString((string)Master.character_data.GetData(enemy.ID).name) + " " + enemy.MaxHP + "/" + enemy.MaxHP + "\"");
            Assert.True(Player.RunUntil(() => { int hp = HpShown(s, enemy); return hp >= 0 && hp < enemy.MaxHP; }, 30), s.Screen);
            s.Until("Gameplay_Main/wave_Text  \"Wave 2/2\"", 60);
            s.Until("Popup_BattleWin/continueObj", 60);
            Assert.Equal(new[] { 1, 1, 1 }, GameplayManager.Instance.Stars);

            s.TapSettled("Popup_BattleWin/continueObj");
            // The result: the stage's gold, its loot as Player_Enter_Stage gave it, the player's exp from before to after.
            s.Until("Popup_StageFinish/goldText  \"+" + (int)stage.gold + "\"");
            // The three star conditions, each with its star lit.
            s.Until("Popup_StageFinish/conditionObj/Text  \"No unit falls\"");
            var finish = PanelManager.Instance.GetPopPanelScript<Popup_StageFinish>(ENUM.PopPanelType.StageFinish);
            var stars = finish.conditionObj.transform.parent.Cast<Transform>().Where(t => t.name == finish.conditionObj.name && t != finish.conditionObj.transform && t.gameObject.activeSelf).ToList();
            Assert.Equal(3, stars.Count);
            Assert.All(stars, t => Assert.Equal(CONST.LIGHT_STAR_SPRITE_NAME, Utility.GetComponent<UnityEngine.UI.Image>(t.gameObject, "Image").sprite.name));
            foreach (var loot in GameAPI.Instance.GetPlayer_Enter_Stage().stage_loot)
                Assert.Contains("Popup_StageFinish/itemLayoutObj/" + loot.reward_id + "/nameText", s.Screen);
            Assert.Contains("Popup_StageFinish/addExpText  \"+EXP " + (int)stage.exp + "\"", s.Screen);
            int need = Master.user_level_data.GetData("6").exp;
            s.Until("Popup_StageFinish/playerExpText  \"" + (exp + (int)stage.exp) + "/" + need + "\"");

            s.TapSettled("Popup_StageFinish/continueObj");
            s.Settled(ENUM.GamePanelType.Stage);
            // Back on the map: 1002's three stars count, its hint is gone (cleared), and the server agrees.
            s.Until("Stage_Bottom/conditionStarText  \"6/6\"");
            Assert.False(GameObject.Find(Panel + "Stage_Main/1002").GetComponent<Stage_OneSlot>().hintImageObj.activeSelf);
            JObject cleared = ServerStage(s, "1", "1002");
            Assert.True((bool)cleared["is_finished"]);
            Assert.Equal(new[] { 1, 1, 1 }, cleared["evaluate"].Select(t => (int)t));
            Assert.NotNull(ServerStage(s, "1", "1003"));
            Assert.Equal(exp + (int)stage.exp, (int)s.Server.Dispatcher.Player.User["exp"]);
        }
    }

    // The elite stage 101001 fights a level-400 group: the party falls, EndGame(false) shows the defeat message
    // whose button leads back to the stage map; no victory is sent. A second EndGame (here a win) changes nothing.
    [Fact]
    public void LostFightEndsOnceInTheDefeatMessage()
    {
        using (var s = new Session())
        {
            ToStageMap(s);
            s.Tap("Stage_Bottom/heavenAreaBtnObj");
            s.Until("Stage_Main/101001");
            Player.Run(1);
            Enter(s, "101001");
            GameplayManager.Instance.SetSpeed(3);
            s.Until("Popup_CommonMessage/message_Text  \"Defeat\"", 60);
            Assert.False(GameplayManager.Instance.IsWin);
            Assert.Equal(GameplayManager.State.End, GameplayManager.Instance.GameState);

            GameplayManager.Instance.EndGame(true);
            Player.Run(2);
            Assert.False(GameplayManager.Instance.IsWin);
            Assert.DoesNotContain("Popup_BattleWin", s.Screen);
            Assert.Equal("101001", (string)s.Server.Dispatcher.Player.Data["current_stage"]["stage_id"]);

            s.Tap("Popup_CommonMessage/middle_Button");
            s.Settled(ENUM.GamePanelType.Stage);
            Assert.Contains("Stage_Main/101001", s.Screen);
            Assert.False((bool)ServerStage(s, "2", "101001")["is_finished"]);
        }
    }

    // Popup_EnterStageConfirm: a sweep spends AP and its result shows what Player_Stage_Sweep returned;
    // with less AP than the stage costs, Enter is refused and offers to buy AP.
    [Fact]
    public void SweepShowsItsLootAndTooLittleApOffersToBuy()
    {
        using (var s = new Session())
        {
            int cost = 6;
            s.Server.Dispatcher.Player.User["ap"] = cost + 1;
            ToStageMap(s);
            s.Tap("Stage_Main/1001");
            s.Until("Popup_EnterStageConfirm/sweepOnceBtnObj");
            s.TapSettled("Popup_EnterStageConfirm/sweepOnceBtnObj");
            s.Until("Popup_StageSweepResult/count_Text  \"1\"");
            Assert.Equal(1, (int)s.Server.Dispatcher.Player.User["ap"]);
            var loot = GameAPI.Instance.GetPlayer_Stage_Sweep().stage_loot;
            Assert.Single(loot);
            Assert.Contains("Popup_StageSweepResult/stageName_Text  \"" + DataManager.Instance.GetStageName("1001") + "\"", s.Screen);
            foreach (var item in loot[0])
                Assert.Contains("Popup_StageSweepResult/Sweep_1/" + item.reward_id + "/countText  \"" + item.quantity + "\"", s.Screen);
            s.TapSettled("Popup_StageSweepResult/close_Obj");
            Assert.True(Player.RunUntil(() => !s.Screen.Contains("Popup_StageSweepResult/close_Obj"), 5), s.Screen);

            s.TapSettled("Popup_EnterStageConfirm/enterStageBtnObj");
            s.Until("Popup_BuyAp/");
            Assert.DoesNotContain("Popup_SelectedFriendSupport/", s.Screen);
            Assert.Equal(JTokenType.Null, s.Server.Dispatcher.Player.Data["current_stage"]?.Type ?? JTokenType.Null);
            Assert.Equal(1, (int)s.Server.Dispatcher.Player.User["ap"]);
        }
    }

    // The rules of a fight, on its units while it is paused: stats and damage from the master data, the targeting
    // order, the chase into reach, a damage-over-time status reaching HP; then, resumed with a unit lost mid-ultimate and
    // past the time limit, the three-star flags Player_Stage_Victory sends are [cleared, in time, nobody died] = [1, 0, 0].
    [Fact]
    public void FightRulesAndTheStarsSent()
    {
        using (var s = new Session())
        {
            ToStageMap(s);
            Enter(s, "1002");
            GameplayManager.Instance.SetSpeed(3);
            Assert.True(Player.RunUntil(() => AIManager.Instance.EnemyAI_List.Count == 2 && AIManager.Instance.EnemyAI_List.All(e => e.IsSpawnReady), 20));
            GameplayManager.Instance.Pause(true);
            var players = AIManager.Instance.PlayerAI_List;
            BasicAI dorn = AIManager.Instance.EnemyAI_List.First(e => e.ID == "115"), elin = AIManager.Instance.EnemyAI_List.First(e => e.ID == "117");

            // Stats: an enemy's stat is (base + grow × level) × adjustment_rate; damage of an attack (parameter_a 1)
            // is atk × atk / (atk + p_def) × class_rate × (1 + attribute bonus %), × 1.5 on a critical hit, 0 on a miss.
            var g2 = Master.enemy_group_data.GetData("g2").enemy_list;
            var c115 = Master.character_data.GetData("115");
            var c117 = Master.character_data.GetData("117");
            int lv115 = g2.First(e => (string)e.id == "115").lv, lv117 = g2.First(e => (string)e.id == "117").lv;
            Assert.Equal(Mathf.RoundToInt((c117.hp + c117.hp_grow * lv117) * c117.adjustment_rate), elin.MaxHP);
            float atk = (c115.p_atk + c115.p_atk_grow * lv115) * c115.adjustment_rate;
            float def = (c117.p_def + c117.p_def_grow * lv117) * c117.adjustment_rate;
            var attr = Master.attributes_data.GetData(((int)c115.attribute_type).ToString());
            float bonus = attr.target_attribute == (int)c117.attribute_type ? attr.bonus_value : 0f;
            float hit = atk * atk / (atk + def) * c115.class_rate * (1 + bonus / 100f);
            var attack = Master.effect_data.GetData("11501");
            Assert.Equal(1f, (float)attack.parameter_a);
            var seen = new List<int>();
            HPManager.Instance.onChange += (ai, value, crit) => { if (ai == elin) seen.Add(-value); };
            for (int i = 0; i < 30; i++)
            {
                HPManager.Instance.Attack(dorn, elin, attack, 1);
                elin.SetHP(elin.MaxHP);
            }
            Assert.Contains(Mathf.RoundToInt(hit), seen);
            Assert.All(seen, v => Assert.Contains(v, new[] { 0, Mathf.RoundToInt(hit), Mathf.RoundToInt(hit * 1.5f) }));

            // Targeting: own side by HP ascending (or descending with value_sorting 1), the first target_count;
            // the other side nearest first; faction 0 the caster itself.
            for (int i = 0; i < players.Count; i++) players[i].SetHP(100 + 100 * ((i * 3) % players.Count));
            var byHp = players.OrderBy(p => p.HP).ToArray();
            var own = new Master_Data.Effect_Data { target_faction = 1, target_value_type = 2, value_sorting = 0, target_count = 2 };
            Assert.Equal(byHp.Take(2), TargetManager.Instance.GetTarget(players[0], own));
            own.value_sorting = 1;
            Assert.Equal(byHp.Reverse().Take(2), TargetManager.Instance.GetTarget(players[0], own));
            var other = new Master_Data.Effect_Data { target_faction = 2, target_value_type = 1, target_count = 2 };
            var nearest = AIManager.Instance.EnemyAI_List.OrderBy(e => Mathf.Abs(e.Position.x - players[0].Position.x)).ToArray();
            Assert.Equal(nearest, TargetManager.Instance.GetTarget(players[0], other));
            Assert.Equal(new[] { players[0] }, TargetManager.Instance.GetTarget(players[0], new Master_Data.Effect_Data { target_faction = 0 }));
            foreach (var p in players) p.SetHP(p.MaxHP);
            // The chase: the unit walks at its target until it is within reach, then attacks, also where a last step to the
            // edge of reach would round a float's width outside it (400 + 3/32768 + 150 rounds to 550 + 4/32768).
            players[0].Self_Rect.anchoredPosition = new Vector2(400f + 3f / 32768, players[0].Position.y);
            dorn.Self_Rect.anchoredPosition = new Vector2(560f, dorn.Position.y);
            dorn.SetTargetAI(new[] { players[0] });
            dorn.ChangeState(BasicAI.State.Move);
            dorn.SetSpeed(1);
            Assert.True(Player.RunUntil(() => dorn.CurrentState == BasicAI.State.Attack, 2), dorn.Position.x.ToString("R"));
            Assert.True(Mathf.Abs(dorn.Position.x - players[0].Position.x) <= dorn.AttackRange);

            // A damage-over-time status (Effect_Data skill_type 7: b × level a tick, every c seconds for d seconds)
            // reaches HP through StatusManager, three ticks in 2.5 s, then it is gone.
            seen.Clear();
            dorn.SetHP(dorn.MaxHP);
            elin.SetHP(elin.MaxHP - 100);
            var dot = new Master_Data.Effect_Data { skill_type = 7, target_faction = 2, target_value_type = 2, target_count = 1, value_sorting = 0,
                parameter_b = 3f, parameter_c = 1f, parameter_d = 2.5f, status = new CodeStage.AntiCheat.ObscuredTypes.ObscuredString[] { "1" } };
            Assert.Equal(elin, TargetManager.Instance.GetTarget(players[0], dot)[0]);
            SkillManager.Instance.ApplyEffect(players[0], dot, 1);
            Assert.True(StatusManager.Instance.HasStatus("1", elin));
            Assert.True(Player.RunUntil(() => !StatusManager.Instance.HasStatus("1", elin), 5));
            Assert.Equal(new[] { 3, 3, 3 }, seen);
            Assert.Equal(elin.MaxHP - 100 - 9, elin.HP);

            // Dispels, on statuses of two stacks: one by ID takes one stack, and the ticks of the stack it took stop; one of
            // all buffs (or all debuffs) takes them under every ID; a stack a read consumes (duration -2) goes with the
            // read; a status taken before its entry effect ends (it ends once the fight goes on) gets no looping effect.
            foreach (var id in new[] { "901", "902" })
                Master.status_data.Add(id, new Master_Data.Status_Data { status_count = 2, status_effect_ere = id == "902" ? "entry_902" : "", status_effect = id == "902" ? "loop_902" : "" });
            seen.Clear();
            elin.SetHP(elin.MaxHP - 100);
            dot.status = new CodeStage.AntiCheat.ObscuredTypes.ObscuredString[] { "901" };
            SkillManager.Instance.ApplyEffect(players[0], dot, 1);
            SkillManager.Instance.ApplyEffect(players[0], dot, 1);
            StatusManager.Instance.StatusRemoval(elin, "901", 100, 1);
            Assert.True(StatusManager.Instance.HasStatus("901", elin));
            Assert.True(Player.RunUntil(() => !StatusManager.Instance.HasStatus("901", elin), 5));
            Assert.Equal(new[] { 3, 3, 3 }, seen);
            foreach (var (type, dispel) in new[] { (3, "0"), (4, "1") })
            {
                var status = new Master_Data.Effect_Data { skill_type = type, target_faction = 2, target_value_type = 2, target_count = 1,
                    parameter_a = 5f, status = new CodeStage.AntiCheat.ObscuredTypes.ObscuredString[] { "901", "902" } };
                SkillManager.Instance.ApplyEffect(players[0], status, 1);
                StatusManager.Instance.StatusRemoval(elin, dispel, 100, 0);
                Assert.False(StatusManager.Instance.HasStatus("901", elin) || StatusManager.Instance.HasStatus("902", elin), dispel);
            }
            var once = new Master_Data.Effect_Data { skill_type = 3, target_faction = 2, target_value_type = 2, target_count = 1, parameter_a = 5f,
                parameter_d = -2f, status = new CodeStage.AntiCheat.ObscuredTypes.ObscuredString[] { "901" } };
            SkillManager.Instance.ApplyEffect(players[0], once, 1);
            Assert.Equal(5f, StatusManager.Instance.StatusBuffStat("901", elin));
            Assert.False(StatusManager.Instance.HasStatus("901", elin));
            SkillManager.Instance.ApplyEffect(players[0], new Master_Data.Effect_Data { skill_type = 3, target_faction = 0,
                status = new CodeStage.AntiCheat.ObscuredTypes.ObscuredString[] { "902" } }, 1);
            StatusManager.Instance.StatusRemoval(players[0], "902", 100, 1);

            // The stars: one of the party dies (struck down in the middle of its ultimate, which holds the others
            // until it ends: they fight on) and the fight outlasts the stage's time limit (1 s here).
            Master.stage_data.GetData("1002").time_limit = 1;
            players[1].AddEnergy(players[1].Cost);
            SkillManager.Instance.CastSkill2(players[1]);
            Assert.True(GameplayManager.Instance.IsCasting);
            HPManager.Instance.Damage(players[1], players[1].HP, Color.white, false);
            GameplayManager.Instance.Pause(false);
            s.Until("Popup_BattleWin/continueObj", 90);
            Assert.True(GameplayManager.Instance.GameTimer > 1f);
            Assert.DoesNotContain(players[0].transform.Cast<Transform>(), t => t.name == "entry_902" || t.name == "loop_902");
            Assert.True(Player.RunUntil(() => (bool?)ServerStage(s, "1", "1002")["is_finished"] == true, 10));
            Assert.Equal(new[] { 1, 0, 0 }, ServerStage(s, "1", "1002")["evaluate"].Select(t => (int)t));
        }
    }

    // Stage_Bottom's star box s1 (area 1, star_cost 6), the area's stars given on the server (1002 with three): its
    // popup shows the box's drop table and the stars; claiming it (Player_Accept_Stage_Treasure) shows the obtain popup,
    // the server and the slot hold it claimed. The elite area's box (0 of 6 stars) offers no claim.
    [Fact]
    public void StarBoxClaimedWithTheAreasStars()
    {
        using (var s = new Session())
        {
            JObject stage1002 = ServerStage(s, "1", "1002");
            stage1002["is_finished"] = true;
            stage1002["evaluate"] = new JArray(1, 1, 1);
            ToStageMap(s);
            s.Until("Stage_Bottom/conditionStarText  \"6/6\"");
            StarBox_OneSlot box = GameObject.Find(Panel + "Stage_Bottom").GetComponentsInChildren<StarBox_OneSlot>().First(b => b.name == "s1");
            Assert.True(box.redPointImage.gameObject.activeSelf);
            var drops = Master.stage_drop_data.GetData(Master.star_box_data.GetData("s1").drop_id).drop_list;
            int have = (int)s.Server.Dispatcher.Player.Items[(string)drops[0].item_id];

            s.TapSettled("Stage_Bottom/s1");
            s.Until("Popup_TreasureBoxConfirm/condition_Text  \"6/6\"");
            foreach (var drop in drops)
                Assert.Contains("Popup_TreasureBoxConfirm/" + (string)drop.item_id + "/countText  \"" + (int)drop.count + "\"", s.Screen);
            s.TapSettled("Popup_TreasureBoxConfirm/confirm_Obj");
            s.Until("Popup_CommonObtain/");
            Assert.Contains("s1", s.Server.Dispatcher.Player.Data["treasure_data"].Select(t => (string)t));
            Assert.Equal(have + (int)drops[0].count, (int)s.Server.Dispatcher.Player.Items[(string)drops[0].item_id]);
            Assert.True(Player.RunUntil(() => !s.Screen.Contains("Popup_TreasureBoxConfirm/confirm_Obj"), 5), s.Screen);
            Assert.False(box.redPointImage.gameObject.activeSelf);
            Assert.EndsWith("over", box.boxImage.sprite.name);
            s.Until("Popup_CommonObtain/confirm_Obj  [tap]");
            foreach (var drop in drops)
                Assert.Contains("Popup_CommonObtain/item_grid_layout_obj/" + (string)drop.item_id + "/countText  \"" + (int)drop.count + "\"", s.Screen);
            s.Tap("Popup_CommonObtain/confirm_Obj");

            // Not enough stars: the popup tells 0/6 and has no claim button.
            s.Tap("Stage_Bottom/heavenAreaBtnObj");
            s.Until("Stage_Main/101001");
            s.TapSettled("Stage_Bottom/s101");
            s.Until("Popup_TreasureBoxConfirm/condition_Text  \"0/6\"");
            Assert.DoesNotContain("Popup_TreasureBoxConfirm/confirm_Obj", s.Screen);
            Assert.DoesNotContain("s101", s.Server.Dispatcher.Player.Data["treasure_data"].Select(t => (string)t));
            Assert.Empty(Player.Exceptions);
        }
    }
}
