// The pop panels of the item and soul exchanges, the time-limited shop's bulk buy and the relationship grade-up,
// each reached from the lobby through the screen that opens it, against the server stand-in.
using System.Linq;
using ElneRo;
using Newtonsoft.Json.Linq;
using StandIn;
using Xunit;

public class ExchangeTests
{
    [Fact]
    public void SellingItemsFromTheBagGivesGold()
    {
        using var s = new Session();
        // The server-side player record. The assertions read it next to the client's DataManager
        // and GameAPI copies, so a change that reaches only one side fails the test.
        var server = s.Server.Dispatcher.Player;
        s.ToLobby();
        // Gold is read before selling so the later checks are relative: with G gold at the start,
        // selling three must leave G + 30.
        int gold = (int)server.User["gold"];

        // TapSettled opens the bag from the lobby's bottom bar; the wait below then checks the
        // starting count of 20, which the later 17 is measured against.
        s.TapSettled("GameLobby_Bottom/box_btn");
        s.Until("Item_List/3001/countText  \"20\"");
        s.TapWhenStill("Item_List/3001");
        s.Until("ItemInfo/sell_Btn");
        s.TapWhenStill("ItemInfo/sell_Btn");
        // The exchange amount starts at 1. The two taps on addBtnObj below raise it to 3, and the
        // wait after them confirms that before exchanging.
        s.Until("Popup_UniversalExchange/exchangeAmountText  \"1\"");
        s.TapWhenStill("Popup_UniversalExchange/addBtnObj");
        s.TapWhenStill("Popup_UniversalExchange/addBtnObj");
        s.Until("Popup_UniversalExchange/exchangeAmountText  \"3\"");
        s.TapWhenStill("Popup_UniversalExchange/exchangeBtnObj");
        // The confirm slot keyed "1" shows the proceeds, 30 for three items, or 10 each. The 3001
        // slot shows the quantity given up.
        s.Until("ExchangeConfirm/1/countText  \"30\"");
        Assert.Contains("ExchangeConfirm/3001/countText  \"3\"", s.Screen);
        s.TapWhenStill("ExchangeConfirm/confirm_Btn");

        // 20 owned less 3 sold leaves 17 in the bag list. The grid's slot "1" shows the 30
        // received.
        s.Until("Item_List/3001/countText  \"17\"");
        s.Until("item_grid_layout_obj/1/countText  \"30\"");
        Assert.Equal(17, server.ItemCount("3001"));
        Assert.Equal(17, DataManager.Instance.GetPlayerItem("3001"));
        Assert.Equal(gold + 30, (int)server.User["gold"]);
        Assert.Equal(gold + 30, GameAPI.Instance.GetPlayer_Me().user_data.gold);
        // N0 formats the number with group separators, matching how the top bar prints gold.
        s.Until("Member_Top/GoldAmount_Text  \"" + (gold + 30).ToString("N0") + "\"");
        // The exchange popup must have closed once the confirm was accepted.
        Assert.DoesNotContain("Popup_UniversalExchange/", s.Screen);
        Assert.Empty(Player.Exceptions);
    }

    [Fact]
    public void SoulFragmentsAreMixedIntoSoulsFromTheCombinePopup()
    {
        using var s = new Session();
        var server = s.Server.Dispatcher.Player;
        s.ToLobby();
        s.TapWhenStill("GameLobby_Bottom/practice_btn");
        s.Until("PracticeMenu_Main/button3");
        s.TapWhenStill("PracticeMenu_Main/button3");
        s.Until("SoulBoard_Obj0/emptyorLock_Obj");
        s.TapWhenStill("SoulBoard_Obj0/emptyorLock_Obj");
        s.Until("Popup_SoulSelect/1/4001");
        s.TapWhenStill("Popup_SoulSelect/1/4001");
        s.Until("targetSoul_Control/soulName_Text");
        s.TapWhenStill("Popup_SoulSelect/combine_Btn");
        // The owned count is compared through the same localized format the popup uses, so the
        // check does not depend on the wording; it starts at 2.
        s.Until("Popup_SoulCombine/ownCount_Text  \"" + Localization.GetString("030000033", 2) + "\"");

        // Five fragments of 4001 owned, one a soul: two souls of star 1.
        s.TapWhenStill("Popup_SoulCombine/universal_Btn");
        // The exchange count starts at 1, and one plus tap makes it 2. Exchanging then adds two
        // star-1 souls, taking the owned count from 2 to 4 and leaving 3 of item 4001.
        s.Until("SoulExchange/count_Text  \"1\"");
        s.TapWhenStill("SoulExchange/plus_Btn");
        s.Until("SoulExchange/count_Text  \"2\"");
        s.TapWhenStill("SoulExchange/exchange_Btn");
        s.Until("item_grid_layout_obj/4001/countText  \"2\"");
        s.Until("Popup_SoulCombine/ownCount_Text  \"" + Localization.GetString("030000033", 4) + "\"");
        Assert.Equal(4, DataManager.Instance.GetSoulCount("4001", 1));
        // Counts the server's soul_data entries for item 4001 at star 1, which must match the
        // client's count of 4.
        Assert.Equal(4, ((JObject)server.Data["soul_data"]).Properties().Count(p => (string)p.Value["item_id"] == "4001" && (int)p.Value["star"] == 1));
        Assert.Equal(3, server.ItemCount("4001"));
        Assert.Equal(3, DataManager.Instance.GetPlayerItem("4001"));
        Assert.Empty(Player.Exceptions);
    }

    [Fact]
    public void TheTimeLimitedShopBuysABundleSeveralTimesAtOnce()
    {
        using var s = new Session();
        var server = s.Server.Dispatcher.Player;
        s.ToLobby();
        // Baselines are taken before buying. With Q quartz and P of item 1001, two bundles at 50
        // each must leave Q - 100 and P + 10.
        int quartz = DataManager.Instance.GetPlayerTotalQuartz();
        int potions = server.ItemCount("1001");

        s.TapWhenStill("GameLobby_Main/event_btn");
        s.Until("Event_Main/3_7");
        s.TapWhenStill("Event_Main/3_7");
        // The title's counter reads (3/3) before buying. Buying two at once moves it to (1/3),
        // which is checked after the purchase.
        s.Until("Event_TimeLimitShop/eventTimeLimitShopOneSlotObj/titleText  \"Potion Bundle(3/3)\"");
        s.TapWhenStill("Event_TimeLimitShop/eventTimeLimitShopOneSlotObj/confirmBtnObj");
        // One bundle costs 50; the plus tap doubles both the quantity and the price shown, to 100.
        s.Until("LargeQuantityBuy/price_Text  \"50\"");
        Assert.Contains("LargeQuantityBuy/name_Text  \"Potion Bundle\"", s.Screen);
        s.TapWhenStill("LargeQuantityBuy/plus_Btn");
        s.Until("LargeQuantityBuy/price_Text  \"100\"");
        s.TapWhenStill("LargeQuantityBuy/buy_Btn");

        // The grid shows the 10 received from the two bundles.
        s.Until("item_grid_layout_obj/1001/countText  \"10\"");
        s.Until("Event_TimeLimitShop/eventTimeLimitShopOneSlotObj/titleText  \"Potion Bundle(1/3)\"");
        Assert.Equal(quartz - 100, server.TotalQuartz);
        Assert.Equal(quartz - 100, DataManager.Instance.GetPlayerTotalQuartz());
        Assert.Equal(potions + 10, server.ItemCount("1001"));
        Assert.Empty(Player.Exceptions);
    }

    [Fact]
    public void AGiftThatRaisesTheRelationshipIntoANewGradeShowsTheGradeUp()
    {
        using var s = new Session();
        // Aria (105) one gift short of relationship level 3, the first level of grade 2.
        var unit = s.Server.Dispatcher.Player.Units["105"];
        // The unit is edited on the server side before ToLobby, so the client loads level 2 with
        // 550 of the 600 exp the level needs.
        unit["favorite_lv"] = 2;
        unit["favorite_exp"] = 550;
        s.ToLobby();
        s.TapWhenStill("GameLobby_Bottom/party_btn");
        s.Until("Party_Main/charInfo_btn");
        s.TapWhenStill("Party_Main/charInfo_btn");
        s.Until("PartyUnitInfo_Main/unitInfo/name_text  \"Aria\"");
        s.TapWhenStill("PartyUnitInfo_Main/intimate_btn");
        s.Until("Popup_Relationship/level_Obj/Exp_Text  \"550/600\"");
        // The gift in slot 1003 crosses the 600 threshold, so the level becomes 3 and exp restarts
        // at 0 of 800.
        s.TapWhenStill("Popup_Relationship/1003/Icon");

        // The expected grade label is read from localization by key rather than written out.
        string grade = Localization.GetString("intimacy_3");
        s.Until("RelationshipGradeUp/grade_Text  \"" + grade + "\"");
        Assert.Contains("RelationshipGradeUp/name_Text  \"Aria\"", s.Screen);
        Assert.Contains("RelationshipGradeUp/level_Text  \"3\"", s.Screen);
        // The grade-up popup's image must carry the sprite named for grade 2.
        Assert.Equal("member_button_feeling2", PanelManager.Instance.GetPopPanelScript<PopPanels.RelationshipGradeUp>(ENUM.PopPanelType.RelationshipGradeUp).grade_Image.sprite.name);
        Assert.Equal(3, (int)unit["favorite_lv"]);
        Assert.Contains("Popup_Relationship/level_Obj/Exp_Text  \"0/800\"", s.Screen);
        s.TapWhenStill("RelationshipGradeUp/close_Btn");
        // After close is tapped, the popup must leave the screen within a bound of 5.
        Assert.True(Player.RunUntil(() => !s.Screen.Contains("RelationshipGradeUp/"), 5));
        Assert.Empty(Player.Exceptions);
    }
}
