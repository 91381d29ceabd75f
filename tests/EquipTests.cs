// Equipment upgrade, souls, soul weapons, the bag and item exchanges.
using System.Linq;
using ElneRo;
using Newtonsoft.Json.Linq;
using StandIn;
using UnityEngine.SceneManagement;
using Xunit;

/// <summary>
/// Every test opens its own Session on a fresh game server, and the asserts rest on that player's
/// starting state: 20000 gold, 20 of item 3001, 5 rarity stones, 5 universal fragments, 5 of item
/// 1001 and 60 AP. Most checks read both the server's stored player and the client's cached copy,
/// so a change counts only when both sides agree.
/// </summary>
public class EquipTests
{
    /// <summary>
    /// Party 1's leader, shown as "Aria"; the helpers, the attack reading and the server lookups
    /// below all read this unit.
    /// </summary>
    const string Unit = "105";

    /// <summary>Lobby -> party -> the leader's equipment slot -> the equipment screen.</summary>
    static void OpenEquip(Session s, int slot)
    {
        // OpenEquip logs in by itself, while OpenPractice does not, so practice tests call
        // s.LogIn() before it.
        s.LogIn();
        s.TapWhenStill("GameLobby_Bottom/party_btn");
        // Waiting for the frame's level text keeps the tap from landing before the party frames
        // are built.
        s.Until("Party_Main/" + slot + "/Level_Text");
        s.TapWhenStill("Party_Main/" + slot);
        // The wait expects the equipment to start at level 1, so a session whose equipment was
        // already raised would hang here.
        s.Until("starUpBeforeEquipControl/Level_Text  \"LV.1\"");
        // The chosen slot must be the leader's frame; any other slot opens another unit and fails
        // here.
        Assert.Equal(Unit, PanelManager.Instance.GetPanelScript<Equip_Main>(ENUM.GamePanelType.Equip).nowCharId);
    }

    /// <summary>Lobby -> practice menu -> one of its screens (button2 soul weapons, button3 souls) for party 1's leader.</summary>
    static void OpenPractice(Session s, string button)
    {
        s.TapWhenStill("GameLobby_Bottom/practice_btn");
        s.Until("PracticeMenu_Main/" + button);
        // The method returns right after the tap, and each caller waits for an element of its own
        // screen.
        s.TapWhenStill("PracticeMenu_Main/" + button);
    }

    /// <summary>
    /// In the reply the tests read, index 0 of a slot is its level, index 1 its quality and index 2
    /// its star, as the asserts below show.
    /// </summary>
    static JArray ServerEquip(Session s, int slot) { return (JArray)s.Server.Dispatcher.Player.Units[Unit]["equip_info"][slot]; }

    /// <summary>The leader's attack as the party screen shows it: physical for the physical career, else magical (Party_CharInfo;
    /// CharacterStatManager over the cached unit, souls, soul weapons).</summary>
    static float Attack()
    {
        CharacterStatManager stats = CharacterStatManager.Instance;
        CharacterStatManager.Data data = stats.ConvertToData(Unit, DataManager.Instance.GetUnitData(Unit));
        // Attack is worked out again on each call from the client's cached unit, so it changes
        // only after a reply has updated that cache; tests read it before and after a change.
        return DataManager.Instance.GetCharCareerType(Unit) == ENUM.CareerType.physical ? stats.PhysicalAtk(data) : stats.MagicalAtk(data);
    }

    /// <summary>
    /// Toast gives the localized text the client shows for a key, so waiting on it confirms that
    /// the refusal message appeared.
    /// </summary>
    static string Toast(string key, params object[] args) { return Localization.GetString(key, args); }

    [Fact]
    public void EquipmentLevelUp()
    {
        using (var s = new Session())
        {
            OpenEquip(s, 0);
            s.TapWhenStill("enchantTab_Obj");
            s.Until("EquipLevel_Text  \"1 / 10\"");
            // At level 1 the effect is 12 and the next level costs 200 gold.
            Assert.Contains("EquipEffectBefore_Text  \"12\"", s.Screen);
            Assert.Contains("enhanceCost_Obj  \"[gold] 200\"", s.Screen);
            // Quality 1's "null" tag is no tag: neither the name nor a slot's plus shows it.
            Assert.Contains("enhanceEquipName_Text  \"Weapon\"", s.Screen);
            // A literal "null" would show up as a screen text ending in null" right before the
            // closing quote.
            Assert.DoesNotContain("null\"", s.Screen);
            float attack = Attack();

            s.TapWhenStill("enhance_Btn");
            s.Until("EquipLevel_Text  \"2 / 10\"");
            Assert.Contains("EquipEffectBefore_Text  \"13\"", s.Screen);
            Assert.Contains("Equip_Main/0/Level_Text  \"LV.2\"", s.Screen);
            Assert.Equal(2, (int)ServerEquip(s, 0)[0]);
            Assert.True(Attack() > attack, Attack() + " after, " + attack + " before");
            // The server takes the gold at once; the client's cached gold reaches 19800 only
            // within the next few seconds, hence the wait.
            Assert.Equal(20000 - 200, s.Server.Dispatcher.Player.Get("gold"));
            Assert.True(Player.RunUntil(() => GameAPI.Instance.GetPlayer_Me().user_data.gold == 19800, 5));
            Assert.Empty(Player.Exceptions);
        }
    }

    [Fact]
    public void EquipmentLevelUpWithoutGoldIsRefused()
    {
        using (var s = new Session())
        {
            OpenEquip(s, 0);
            s.TapWhenStill("enchantTab_Obj");
            s.Until("EquipLevel_Text  \"1 / 10\"");
            // Only the client's cached gold drops below the 200 cost, while the server still holds
            // 20000, so the assert after the toast shows the level unchanged on screen and on the
            // server.
            GameAPI.Instance.GetPlayer_Me().user_data.gold = 150;
            s.TapWhenStill("enhance_Btn");
            s.Until(Toast("1009"));
            // One second of play lets any late reply land before the level is checked.
            Player.Run(1);
            Assert.Contains("EquipLevel_Text  \"1 / 10\"", s.Screen);
            Assert.Equal(1, (int)ServerEquip(s, 0)[0]);
        }
    }

    [Fact]
    public void EquipmentQualityUpAndTheUnitLevelItNeeds()
    {
        using (var s = new Session())
        {
            OpenEquip(s, 0);
            s.TapWhenStill("enchantTab_Obj");
            s.Until("EquipLevel_Text  \"1 / 10\"");
            // Quality 2 needs unit level 5, the leader's: two forge stones and 1000 gold; the level cap rises to 15.
            s.TapWhenStill("levelBreak_Btn");
            s.Until("Popup_EquipQualityUp/state_text");
            Assert.Equal(2, (int)ServerEquip(s, 0)[1]);
            // Slot 1's quality stays at 1, so the quality rise touched only slot 0.
            Assert.Equal(1, (int)ServerEquip(s, 1)[1]);
            Assert.Equal(20000 - 1000, s.Server.Dispatcher.Player.Get("gold"));
            // Two forge stones are taken from 20.
            Assert.Equal(20 - 2, s.Server.Dispatcher.Player.ItemCount("3001"));
            // A tap during the animation skips to its end, where the new quality shows.
            s.TapSettled("Popup_EquipQualityUp/mask_image");
            s.Until("Popup_EquipQualityUp/tabTip_obj");
            Assert.Contains("Popup_EquipQualityUp/equip_control/Plus_Text  \"+1\"", s.Screen);
            s.TapSettled("Popup_EquipQualityUp/mask_image");
            s.Until("EquipLevel_Text  \"1 / 15\"");
            // Quality 3 needs unit level 10.
            s.TapWhenStill("levelBreak_Btn");
            // The refusal names 10 as the unit level needed.
            s.Until(Toast("015000032", 10));
            // Quality stays at 2 after the refusal.
            Assert.Equal(2, (int)ServerEquip(s, 0)[1]);
            Assert.Empty(Player.Exceptions);
        }
    }

    [Fact]
    public void EquipmentStarUpAndDowngrade()
    {
        using (var s = new Session())
        {
            OpenEquip(s, 0);
            Assert.Contains("starUpEffectAfter_Obj/EquipEffect_Text  \"13\"", s.Screen);
            s.TapWhenStill("starUp_Btn");
            // The star is read from the server first; the client's popup is awaited after it.
            Assert.True(Player.RunUntil(() => (int)ServerEquip(s, 0)[2] == 1, 10));
            s.Until("Popup_EquipStarUp");
            // The star-up used one rarity stone and one forge stone, and the server's count
            // matches the cache.
            Assert.Equal(5 - 1, GameAPI.Instance.GetPlayer_Item().item_data["rarity_stone"]);
            Assert.Equal(20 - 1, GameAPI.Instance.GetPlayer_Item().item_data["3001"]);
            Assert.Equal(5 - 1, s.Server.Dispatcher.Player.ItemCount("rarity_stone"));

            // Closing the popup and calling DoneForStarUpShow brings back the equipment view
            // without playing through the popup.
            PanelManager.Instance.ClosePopPanel(ENUM.PopPanelType.EquipStarUp);
            PanelManager.Instance.GetPanelScript<Equip_Main>(ENUM.GamePanelType.Equip).equipUpgrade.DoneForStarUpShow();
            s.Until("starUpBeforeEquipControl/Level_Text");
            s.TapWhenStill("starDown_Btn");
            s.Until("Popup_EquipDowngradeConfirm");
            s.TapWhenStill("Popup_EquipDowngradeConfirm/confirmBtn");
            // A confirmed downgrade puts the server star back to 0.
            Assert.True(Player.RunUntil(() => (int)ServerEquip(s, 0)[2] == 0, 10));
            Assert.Empty(Player.Exceptions);
        }
    }

    [Fact]
    public void SoulEquipAndRemove()
    {
        using (var s = new Session())
        {
            s.LogIn();
            OpenPractice(s, "button3");
            s.Until("SoulBoard_Obj0/emptyorLock_Obj");
            // Before any soul is worn, no bonus value shows.
            Assert.DoesNotContain("plusValue_Obj/Value_Text", s.Screen);
            Assert.Contains("Soul_Main/characterName_Text  \"Aria\"", s.Screen);
            float attack = Attack();
            s.TapWhenStill("rightTab1_Obj");
            s.Until("exclusive_Obj0/action_Btn/Title_Text  \"" + Localization.GetString("030000006"));
            s.TapWhenStill("exclusive_Obj0/action_Btn");
            s.Until("SoulBoard_Obj0/4001");
            // The unit's soul bonus: the exclusive 0.05 plus the star-1 value 0.01.
            Assert.Contains("plusValue_Obj/Value_Text  \"+" + DataManager.Instance.GetValueString(1, 0.06f), s.Screen);
            // soul_data is keyed by soul entry; unit_id holds the wearer, and 0 means worn by no
            // unit, as checked after the removal.
            Assert.Equal(int.Parse(Unit), (int)s.Server.Dispatcher.Player.Data["soul_data"]["1"]["unit_id"]);
            Assert.True(Attack() > attack, Attack() + " after, " + attack + " before");

            // Tapping the same action button again takes the soul off.
            s.TapWhenStill("exclusive_Obj0/action_Btn");
            s.Until("SoulBoard_Obj0/emptyorLock_Obj");
            Assert.Equal(0, (int)s.Server.Dispatcher.Player.Data["soul_data"]["1"]["unit_id"]);
            Assert.Empty(Player.Exceptions);
        }
    }

    [Fact]
    public void SoulCombine()
    {
        using (var s = new Session())
        {
            s.LogIn();
            OpenPractice(s, "button3");
            s.Until("SoulBoard_Obj0/emptyorLock_Obj");
            s.TapWhenStill("SoulBoard_Obj0/emptyorLock_Obj");
            s.Until("Popup_SoulSelect/1/4001");
            s.TapWhenStill("Popup_SoulSelect/1/4001");
            s.Until("targetSoul_Control/soulName_Text");
            s.TapWhenStill("Popup_SoulSelect/combine_Btn");
            s.Until("Popup_SoulCombine/ownCount_Text");
            Assert.Contains("changeNum_Text  \"1\"", s.Screen);
            s.TapWhenStill("Popup_SoulCombine/combine_Btn");
            // Combining turns the one star-1 soul 4001 into one at star 2, leaving 0 at star 1.
            Assert.True(Player.RunUntil(() => DataManager.Instance.GetSoulCount("4001", 2) == 1, 10));
            Assert.Equal(0, DataManager.Instance.GetSoulCount("4001", 1));
            s.Until("Popup_SoulCombine/ownCount_Text  \"" + Localization.GetString("030000033", 0));

            // Nothing left at star 1: the server refuses and the list stays as it is.
            s.TapWhenStill("Popup_SoulCombine/combine_Btn");
            // One second of play gives the server time to refuse before the counts are read.
            Player.Run(1);
            Assert.Equal(1, DataManager.Instance.GetSoulCount("4001", 2));
            // The server still holds a single soul entry after the refused combine.
            Assert.Single(((JObject)s.Server.Dispatcher.Player.Data["soul_data"]).Properties());
        }
    }

    [Fact]
    public void SoulWeaponEquip()
    {
        using (var s = new Session())
        {
            s.LogIn();
            OpenPractice(s, "button2");
            s.Until("soulWeaponList_Obj/4002");
            Assert.DoesNotContain("totalPlusValue_Obj/beforeValue_Text", s.Screen);
            Assert.Contains("SoulWeapon_Main/characterName_Text  \"Aria\"", s.Screen);
            float attack = Attack();
            s.TapWhenStill("soulWeaponList_Obj/4002");
            s.Until("equip_Btn/Title_Text");
            s.TapWhenStill("equip_Btn");
            s.Until("soulWeaponBoard_Obj0/4002");
            // A worn soul weapon adds 0.01 to the total.
            Assert.Contains("totalPlusValue_Obj/beforeValue_Text  \"+" + DataManager.Instance.GetValueString(1, 0.01f), s.Screen);
            // lng_data holds soul weapons the way soul_data holds souls: unit_id is the wearer, 0
            // once removed.
            Assert.Equal(int.Parse(Unit), (int)s.Server.Dispatcher.Player.Data["lng_data"]["1"]["unit_id"]);
            Assert.True(Attack() > attack, Attack() + " after, " + attack + " before");

            s.TapWhenStill("remove_Btn");
            s.Until("soulWeaponBoard_Obj0/emptyorLock_Obj");
            Assert.Equal(0, (int)s.Server.Dispatcher.Player.Data["lng_data"]["1"]["unit_id"]);
            Assert.Empty(Player.Exceptions);
        }
    }

    [Fact]
    public void BagTabsAndItemUse()
    {
        using (var s = new Session())
        {
            s.LogIn();
            s.TapWhenStill("GameLobby_Bottom/box_btn");
            s.Until("Item_List/1001/countText  \"5\"");
            Assert.Contains("Item_List/3001/countText  \"20\"", s.Screen);

            // Tab 1 lists item 1001 but not 3001, tab 2 the reverse; ending on tab 1 puts 1001
            // back in the list for the use below.
            s.TapWhenStill("Bag_Main/tabs1");
            Player.Run(1);
            Assert.Contains("Item_List/1001/countText", s.Screen);
            Assert.DoesNotContain("Item_List/3001/countText", s.Screen);
            s.TapWhenStill("Bag_Main/tabs2");
            Player.Run(1);
            Assert.Contains("Item_List/3001/countText", s.Screen);
            Assert.DoesNotContain("Item_List/1001/countText", s.Screen);
            s.TapWhenStill("Bag_Main/tabs1");
            Player.Run(1);

            s.TapWhenStill("Item_List/1001");
            s.Until("ItemInfo/use_Btn");
            s.TapWhenStill("ItemInfo/use_Btn");
            // Using one box takes the count from 5 to 4.
            s.Until("Item_List/1001/countText  \"4\"");
            // What the box gave, in the obtained-items popup.
            s.Until("item_grid_layout_obj/3001/countText  \"2\"");
            // The obtained popup lists 2 of item 3001 and 300 of item 1.
            s.Until("item_grid_layout_obj/1/countText  \"300\"");
            Assert.Equal(4, s.Server.Dispatcher.Player.ItemCount("1001"));
            Assert.Equal(4, DataManager.Instance.GetPlayerItem("1001"));
            // 20 forge stones plus the 2 from the box make 22, on the server and in the cache.
            Assert.Equal(22, s.Server.Dispatcher.Player.ItemCount("3001"));
            Assert.Equal(22, DataManager.Instance.GetPlayerItem("3001"));
            s.TapWhenStill("Popup_CommonObtain/confirm_Obj");
            // The stamina potion gives 30 stamina (refresh_notification.ap_info) and no item.
            s.TapWhenStill("Item_List/1002");
            s.Until("ItemInfo/use_Btn");
            s.TapWhenStill("ItemInfo/use_Btn");
            s.Until("Item_List/1002/countText  \"1\"");
            // The AP text reaches 90 from 60 plus the potion's 30 within 5 seconds.
            s.Until("Member_Top/SushiAmount_Text  \"90\"", 5);
            Assert.Equal(60 + 30, (int)s.Server.Dispatcher.Player.User["ap"]);
            Assert.Empty(Player.Exceptions);
        }
        // A player with no items still gets the bag, on empty slots.
        using (var s = new Session())
        {
            // Items are removed before login, so the login reply carries none.
            s.Server.Dispatcher.Player.Items.RemoveAll();
            s.LogIn();
            s.TapWhenStill("GameLobby_Bottom/box_btn");
            var bag = PanelManager.Instance.GetPanelScript<Bag_Main>(ENUM.GamePanelType.Bag);
            // Waiting on IsIn instead of an item row, because an empty bag has no row to wait for.
            Assert.True(Player.RunUntil(() => bag.IsIn, 10), s.Screen);
            Assert.DoesNotContain("countText", s.Screen);
        }
    }

    [Fact]
    public void FragmentExchange()
    {
        using (var s = new Session())
        {
            s.LogIn();
            // Forging_Awake's multiFragment_btn opens it with these.
            int fragments = DataManager.Instance.GetPlayerItem("frag_105");
            // The info array is the target's item data, the count of universal fragments owned,
            // the source id and the target id, in that order.
            PanelManager.Instance.ShowPopPanel(ENUM.PopPanelType.ItemExchange);
            PanelManager.Instance.SetPopPanelInfo(ENUM.PopPanelType.ItemExchange, new object[] { DataManager.Instance.GetItemData("frag_105"),
                DataManager.Instance.GetPlayerItem("universal"), "universal", "frag_105" });
            s.Until("ItemExchange/exchange_Btn");
            // The count starts at 1, so two plus taps make 3.
            s.TapWhenStill("ItemExchange/plus_Btn");
            s.TapWhenStill("ItemExchange/plus_Btn");
            s.Until("ItemExchange/count_Text  \"3\"");
            s.TapWhenStill("ItemExchange/exchange_Btn");
            s.Until("item_grid_layout_obj/frag_105/countText  \"3\"");
            // Three universal fragments are spent from 5 for three of frag_105, on the server and
            // in the cache alike.
            Assert.Equal(5 - 3, s.Server.Dispatcher.Player.ItemCount("universal"));
            Assert.Equal(fragments + 3, s.Server.Dispatcher.Player.ItemCount("frag_105"));
            Assert.Equal(5 - 3, DataManager.Instance.GetPlayerItem("universal"));
            Assert.Equal(fragments + 3, DataManager.Instance.GetPlayerItem("frag_105"));
            Assert.Empty(Player.Exceptions);
        }
    }
}
