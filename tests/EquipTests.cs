// The jobs of issue 12: equipment upgrade, souls, soul weapons, the bag and item exchanges.
using System.Linq;
using ElneRo;
using Newtonsoft.Json.Linq;
using StandIn;
using UnityEngine.SceneManagement;
using Xunit;

public class EquipTests
{
    const string Unit = "105";

    /// <summary>Title -> touch to log in -> "Menu", then the player's data as the loading panel asks for it.</summary>
    static void LogIn(Session s)
    {
        s.Until("Server_Text  \"S1");
        s.Tap("touchButton_Obj");
        Assert.True(Player.RunUntil(() => SceneManager.GetActiveScene().name == "Menu", 20));
        bool done = false;
        GameAPI api = GameAPI.Instance;
        api.SetSession(api.GetLogin().session);
        api.SetStart();
        api.Player_Unit(null, true);
        api.Player_Item(null, true);
        GameManager.Instance.Player_Query_Quartz(null);
        GameManager.Instance.Player_Me(() => done = true);
        api.Execute();
        Assert.True(Player.RunUntil(() => done, 20));
    }

    static void Show(ENUM.GamePanelType type, object info)
    {
        PanelManager.Instance.SetPanelInfo(type, ENUM.PanelType.Main, info);
        PanelManager.Instance.ShowPanel(type);
    }

    static void OpenEquip(Session s, int slot)
    {
        LogIn(s);
        PanelManager.Instance.GetPanelScript<Equip_Main>(ENUM.GamePanelType.Equip).SetFocusEquipIndex(slot, Unit);
        PanelManager.Instance.ShowPanel(ENUM.GamePanelType.Equip);
        s.Until("starUpBeforeEquipControl/Level_Text  \"LV.1\"");
    }

    static JArray ServerEquip(Session s, int slot) { return (JArray)s.Server.Dispatcher.Player.Units[Unit]["equip_info"][slot]; }

    static string Toast(string key, params object[] args) { return Localization.GetString(key, args); }

    [Fact]
    public void EquipmentLevelUp()
    {
        using (var s = new Session())
        {
            OpenEquip(s, 0);
            s.Tap("enchantTab_Obj");
            s.Until("EquipLevel_Text  \"1 / 10\"");
            Assert.Contains("EquipEffectBefore_Text  \"12\"", s.Screen);
            Assert.Contains("enhanceCost_Obj  \"[gold] 200\"", s.Screen);

            s.Tap("enhance_Btn");
            s.Until("EquipLevel_Text  \"2 / 10\"");
            Assert.Contains("EquipEffectBefore_Text  \"13\"", s.Screen);
            Assert.Contains("Equip_Main/0/Level_Text  \"LV.2\"", s.Screen);
            Assert.Equal(2, (int)ServerEquip(s, 0)[0]);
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
            s.Tap("enchantTab_Obj");
            s.Until("EquipLevel_Text  \"1 / 10\"");
            GameAPI.Instance.GetPlayer_Me().user_data.gold = 150;
            s.Tap("enhance_Btn");
            s.Until(Toast("1009"));
            Player.Run(1);
            Assert.Contains("EquipLevel_Text  \"1 / 10\"", s.Screen);
            Assert.Equal(1, (int)ServerEquip(s, 0)[0]);
        }
    }

    [Fact]
    public void EquipmentLimitBreakNeedsTheUnitLevel()
    {
        using (var s = new Session())
        {
            OpenEquip(s, 0);
            s.Tap("enchantTab_Obj");
            s.Until("EquipLevel_Text  \"1 / 10\"");
            s.Tap("levelBreak_Btn");
            s.Until(Toast("015000032", 20));
            Assert.Equal(1, (int)ServerEquip(s, 0)[1]);
        }
    }

    [Fact]
    public void EquipmentStarUpAndDowngrade()
    {
        using (var s = new Session())
        {
            OpenEquip(s, 0);
            Assert.Contains("starUpEffectAfter_Obj/EquipEffect_Text  \"13\"", s.Screen);
            s.Tap("starUp_Btn");
            Assert.True(Player.RunUntil(() => (int)ServerEquip(s, 0)[2] == 1, 10));
            s.Until("Popup_EquipStarUp");
            Assert.Equal(5 - 1, GameAPI.Instance.GetPlayer_Item().item_data["rarity_stone"]);
            Assert.Equal(20 - 1, GameAPI.Instance.GetPlayer_Item().item_data["3001"]);
            Assert.Equal(5 - 1, s.Server.Dispatcher.Player.ItemCount("rarity_stone"));

            PanelManager.Instance.ClosePopPanel(ENUM.PopPanelType.EquipStarUp);
            PanelManager.Instance.GetPanelScript<Equip_Main>(ENUM.GamePanelType.Equip).equipUpgrade.DoneForStarUpShow();
            s.Until("starUpBeforeEquipControl/Level_Text");
            s.Tap("starDown_Btn");
            s.Until("Popup_EquipDowngradeConfirm");
            s.Tap("Popup_EquipDowngradeConfirm/confirmBtn");
            Assert.True(Player.RunUntil(() => (int)ServerEquip(s, 0)[2] == 0, 10));
            Assert.Empty(Player.Exceptions);
        }
    }

    [Fact]
    public void SoulEquipAndRemove()
    {
        using (var s = new Session())
        {
            LogIn(s);
            Show(ENUM.GamePanelType.Soul, Unit);
            s.Until("SoulBoard_Obj0/emptyorLock_Obj");
            Assert.DoesNotContain("plusValue_Obj/Value_Text", s.Screen);
            s.Tap("rightTab1_Obj");
            s.Until("exclusive_Obj0/action_Btn/Title_Text  \"" + Localization.GetString("030000006"));
            s.Tap("exclusive_Obj0/action_Btn");
            s.Until("SoulBoard_Obj0/4001");
            // The unit's soul bonus: the exclusive 0.05 plus the star-1 value 0.01.
            Assert.Contains("plusValue_Obj/Value_Text  \"+" + DataManager.Instance.GetValueString(1, 0.06f), s.Screen);
            Assert.Equal(int.Parse(Unit), (int)s.Server.Dispatcher.Player.Data["soul_data"]["1"]["unit_id"]);

            s.Tap("exclusive_Obj0/action_Btn");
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
            LogIn(s);
            Show(ENUM.GamePanelType.Soul, Unit);
            s.Until("SoulBoard_Obj0/emptyorLock_Obj");
            s.Tap("SoulBoard_Obj0/emptyorLock_Obj");
            s.Until("Popup_SoulSelect/1/4001");
            s.Tap("Popup_SoulSelect/1/4001");
            s.Until("targetSoul_Control/soulName_Text");
            s.Tap("Popup_SoulSelect/combine_Btn");
            s.Until("Popup_SoulCombine/ownCount_Text");
            Assert.Contains("changeNum_Text  \"1\"", s.Screen);
            s.Tap("Popup_SoulCombine/combine_Btn");
            Assert.True(Player.RunUntil(() => DataManager.Instance.GetSoulCount("4001", 2) == 1, 10));
            Assert.Equal(0, DataManager.Instance.GetSoulCount("4001", 1));
            s.Until("Popup_SoulCombine/ownCount_Text  \"" + Localization.GetString("030000033", 0));

            // Nothing left at star 1: the server refuses and the list stays as it is.
            s.Tap("Popup_SoulCombine/combine_Btn");
            Player.Run(1);
            Assert.Equal(1, DataManager.Instance.GetSoulCount("4001", 2));
            Assert.Single(((JObject)s.Server.Dispatcher.Player.Data["soul_data"]).Properties());
        }
    }

    [Fact]
    public void SoulWeaponEquip()
    {
        using (var s = new Session())
        {
            LogIn(s);
            SoulWeapon_Main sw = PanelManager.Instance.GetPanelScript<SoulWeapon_Main>(ENUM.GamePanelType.SoulWeapon);
            // The prefab's button row layout (an abstract LayoutGroup field, which a blank placeholder cannot fill).
            sw.mLayout = sw.gameObject.AddComponent<UnityEngine.UI.HorizontalLayoutGroup>();
            Show(ENUM.GamePanelType.SoulWeapon, Unit);
            s.Until("soulWeaponList_Obj/4002");
            Assert.DoesNotContain("totalPlusValue_Obj/beforeValue_Text", s.Screen);
            s.Tap("soulWeaponList_Obj/4002");
            s.Until("equip_Btn/Title_Text");
            s.Tap("equip_Btn");
            s.Until("soulWeaponBoard_Obj0/4002");
            Assert.Contains("totalPlusValue_Obj/beforeValue_Text  \"+" + DataManager.Instance.GetValueString(1, 0.01f), s.Screen);
            Assert.Equal(int.Parse(Unit), (int)s.Server.Dispatcher.Player.Data["lng_data"]["1"]["unit_id"]);

            s.Tap("remove_Btn");
            s.Until("soulWeaponBoard_Obj0/emptyorLock_Obj");
            Assert.Equal(0, (int)s.Server.Dispatcher.Player.Data["lng_data"]["1"]["unit_id"]);
            Assert.Empty(Player.Exceptions);
        }
    }

    /// <summary>The bag prefab's layout that a blank placeholder lacks: the tabs sit under "Tabs" (Bag_Main checks the
    /// parent's name) and the item template under the scroll view's "Item_List" (UpdateItemCount looks slots up there).</summary>
    static void BagLayout()
    {
        Bag_Main bag = PanelManager.Instance.GetPanelScript<Bag_Main>(ENUM.GamePanelType.Bag);
        UnityEngine.Transform tabs = bag.transform.Find("Tabs");
        foreach (UnityEngine.GameObject tab in bag.tabs) tab.transform.SetParent(tabs);
        bag.itemObj.transform.SetParent(bag.itemScrollRect.transform.Find("Item_List"));
    }

    /// <summary>The obtained-items popup's art: its "Flowers" holds (at least) six flowers that RearrangeFlower picks from.</summary>
    static void CommonObtainLayout()
    {
        Popup_CommonObtain obtain = PanelManager.Instance.GetPopPanelScript<Popup_CommonObtain>(ENUM.PopPanelType.CommonObtain);
        for (int i = 0; i < 6; i++) obtain.main_Obj.transform.Find("Flowers/Flower" + i);
    }

    [Fact]
    public void BagTabsAndItemUse()
    {
        using (var s = new Session())
        {
            LogIn(s);
            BagLayout();
            CommonObtainLayout();
            PanelManager.Instance.ShowPanel(ENUM.GamePanelType.Bag);
            s.Until("Item_List/1001/countText  \"5\"");
            Assert.Contains("Item_List/3001/countText  \"20\"", s.Screen);

            s.Tap("Tabs/tabs1");
            Player.Run(1);
            Assert.Contains("Item_List/1001/countText", s.Screen);
            Assert.DoesNotContain("Item_List/3001/countText", s.Screen);
            s.Tap("Tabs/tabs2");
            Player.Run(1);
            Assert.Contains("Item_List/3001/countText", s.Screen);
            Assert.DoesNotContain("Item_List/1001/countText", s.Screen);
            s.Tap("Tabs/tabs1");
            Player.Run(1);

            s.Tap("Item_List/1001");
            s.Until("ItemInfo/use_Btn");
            s.Tap("ItemInfo/use_Btn");
            s.Until("Item_List/1001/countText  \"4\"");
            // What the box gave, in the obtained-items popup.
            s.Until("item_grid_layout_obj/3001/countText  \"2\"");
            s.Until("item_grid_layout_obj/1/countText  \"300\"");
            Assert.Equal(4, s.Server.Dispatcher.Player.ItemCount("1001"));
            Assert.Equal(4, DataManager.Instance.GetPlayerItem("1001"));
            Assert.Equal(22, s.Server.Dispatcher.Player.ItemCount("3001"));
            Assert.Equal(22, DataManager.Instance.GetPlayerItem("3001"));
            s.Tap("Popup_CommonObtain/confirm_Obj");
            Assert.Empty(Player.Exceptions);
        }
    }
}
