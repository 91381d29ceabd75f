using System;
using System.Linq;
using ElneRo;
using StandIn;
using Xunit;

public class ShopTests
{
    // From the start as a new player: touch to start, the lobby, its first-entry banner closed; the sign-in panel that
    // the lobby then opens by itself is left open when asked, else closed with Back.
    static void ToLobby(Session s, bool stayInSignIn = false)
    {
        s.ToLobby(stayInSignIn);
    }

    static string Text(string key) { return Localization.GetString(key); }

    // A popup takes taps once its opening animation is over, a new row once it has started.
    [Fact]
    public void ShopShowsProductsAndAPurchaseIsNotPaid()
    {
        using (var s = new Session())
        {
            ToLobby(s);
            int quartz = s.Server.Dispatcher.Player.TotalQuartz;
            // First Top-up before a purchase: its showcase characters (the right one's details) and its button to the quartz shop.
            s.Tap("GameLobby_Top/firstpay_btn");
            s.Until("FirstPurchase_Main/rightHintText  \"" + string.Format(Text("041000020"), 60) + "\"");
            s.TapWhenStill("FirstPurchase_Main/rightCharDetailInfoBtnObj");
            s.Until("PartyUnitInfo_Main/unitInfo/name_text  \"" + DataManager.Instance.GetCharacterName("114") + "\"");
            s.TapSettled("Member_Top/Back_Btn");
            s.Until("FirstPurchase_Main/confirmBtnObj");
            s.TapWhenStill("FirstPurchase_Main/confirmBtnObj");
            s.Until("quartz.60/price_Text  \"TWD: 30\"");
            Assert.Contains("quartz.300/name_Text  \"300 Quartz\"", s.Screen);
            Assert.Empty(s.Errors); // First Top-up's banner and the quartz page's character are on the CDN
            s.Tap("iapLayout_Obj/quartz.60");
            s.Until("Popup_CommonMessage/message_Text  \"" + Text("001000029") + "\"");
            s.TapSettled("Popup_CommonMessage/left_Button");
            s.Until("Popup_CommonMessage/message_Text  \"" + Text("001000074") + "\"");
            Assert.Contains(API.Purchases, p => p.StartsWith("quartz.60:"));
            Assert.Equal(quartz, s.Server.Dispatcher.Player.TotalQuartz);
            Assert.Contains("Member_Top/GemAmount_Text  \"" + quartz.ToString("N0") + "\"", s.Screen);
            Assert.Empty(Player.Exceptions);
        }
    }

    [Fact]
    public void BuyGoldWithQuartz()
    {
        using (var s = new Session())
        {
            ToLobby(s);
            // The day's first purchase is free: gold comes, quartz stays.
            s.Tap("GameLobby_Top/gold_btn");
            s.Until("Popup_BuyGold/mainInfoObj/Exchange/Gold/Text  \"1200\"");
            Assert.Contains("Right/Hint/Value_Text  \"3/3\"", s.Screen);
            s.TapSettled("Popup_BuyGold/chargeOneBtn");
            s.Until("GameLobby_Top/gold_Text  \"21000\"");
            Assert.Contains("GameLobby_Top/diamond_Text  \"1000\"", s.Screen);
            // The next costs 10 quartz for 1200 gold.
            s.Tap("GameLobby_Top/gold_btn");
            s.Until("Popup_BuyGold/bottomInfoObj/Right/Hint/Value_Text  \"3/3\"");
            s.TapSettled("Popup_BuyGold/chargeOneBtn");
            s.Until("GameLobby_Top/gold_Text  \"22200\"");
            s.Until("GameLobby_Top/diamond_Text  \"990\"");
            Assert.Equal(990, s.Server.Dispatcher.Player.TotalQuartz);
            Assert.Empty(Player.Exceptions);
        }
    }

    [Fact]
    public void BuyGoldAtTheDailyLimitOffersVip()
    {
        using (var s = new Session())
        {
            var vip = (Newtonsoft.Json.Linq.JObject)s.Server.Dispatcher.Player.Data["vip_status"];
            vip["free_gold_used"] = true;
            vip["buy_gold_count"] = 3; // VIP 0 buys gold 3 times a day
            ToLobby(s);
            s.Tap("GameLobby_Top/gold_btn");
            s.Until("Popup_BuyGold/bottomInfoObj/Right/Hint/Value_Text  \"0/3\"");
            Assert.Contains("Left/Charge_Btn/Text  \"" + Text("015000001") + "\"", s.Screen);
            s.TapSettled("Popup_BuyGold/chargeOneBtn");
            s.Until("Popup_VIPTips/UpText  \"" + Text("015000001") + "\"");
            s.TapSettled("Popup_VIPTips/confirmBtn");
            s.Until("IAP_Main/typeButton_Obj/Button_Text  \"" + Text("001000016") + "\""); // the VIP page
            Assert.DoesNotContain("Popup_BuyGold", s.Screen);
            Assert.Equal(20000, (int)s.Server.Dispatcher.Player.User["gold"]);
            Assert.Empty(Player.Exceptions);
        }
    }

    [Fact]
    public void SignInForTheDayOnce()
    {
        using (var s = new Session())
        {
            var server = s.Server.Dispatcher.Player;
            int items = (int?)server.Items["1001"] ?? 0;
            ToLobby(s, stayInSignIn: true); // the day's first entry opens the sign-in panel by itself
            s.Until("SignIn_Main/confirmBtnObj/Text  \"" + Text("041000004") + "\"");
            s.TapSettled("SignIn_Main/confirmBtnObj");
            // The day's reward (gift box gb1: 2 of item 1001 and 300 gold) is given; the button turns to the make-up sign-in.
            s.Until("SignIn_Main/patchBtnObj/Quartz/Text  \"20\"");
            Assert.DoesNotContain("SignIn_Main/confirmBtnObj", s.Screen);
            Assert.Equal(20300, (int)server.User["gold"]);
            Assert.Equal(items + 2, (int)server.Items["1001"]);
            Assert.Equal(1, (int)server.Data["sign_in"]["month_sign_in_count"]);
            Assert.True(GameAPI.Instance.GetEvent_Get_Sign_In_Form().daily_reward_data.today_sign_in);

            // Once a day: opened again from the lobby, the panel offers only the make-up sign-in, and the sign-in button,
            // if reached, asks nothing and gives nothing.
            s.TapSettled("Member_Top/Back_Btn");
            Assert.True(Player.RunUntil(() => GamePanelManager.Instance.CurrentPanel.type == ENUM.GamePanelType.GameLobby && !GamePanelManager.Instance.InTransition, 10), s.Screen);
            s.TapSettled("GameLobby_Top/login_btn");
            s.Until("SignIn_Main/patchBtnObj/Quartz/Text  \"20\"");
            Assert.DoesNotContain("SignIn_Main/confirmBtnObj", s.Screen);
            var signIn = PanelManager.Instance.GetPanelScript<SignIn_Main>(ENUM.GamePanelType.SignIn);
            signIn.OnClickFunction(signIn.confirmBtnObj);
            Player.Run(1);
            Assert.Equal(1, (int)server.Data["sign_in"]["month_sign_in_count"]);
            Assert.Equal(20300, (int)server.User["gold"]);
            Assert.Empty(Player.Exceptions);
        }
    }

    [Fact]
    public void EventsSwitchAndAMetRewardIsReceivedWhileAnUnmetOneStaysLocked()
    {
        using (var s = new Session())
        {
            var server = s.Server.Dispatcher.Player;
            ToLobby(s);
            s.Tap("GameLobby_Main/event_btn");
            // The activity list as tabs; the first (item exchange) opens with its exchange row.
            s.Until("Event_ItemExchange/eventItemExchangeOneSlotObj/3001/countText  \"5\"");
            foreach (string tab in new[] { "0_4/Text  \"Item Exchange\"", "1_3/Text  \"Daily Login\"", "2_1/Text  \"First Top-up\"", "6_6/Text  \"Total Top-up\"" })
                Assert.Contains("Event_Main/" + tab, s.Screen);

            // Switch to the daily login event: day 1 is met (claimable), day 2 not yet.
            s.Tap("Event_Main/1_3");
            s.Until("Event_TimeLimitLogin/eventTimeLimitLoginOneSlotObj/1/countText  \"1000\"");
            Assert.DoesNotContain("Event_ItemExchange/", s.Screen);
            var days = PanelManager.Instance.GetPanelScript<Event_Main>(ENUM.GamePanelType.Event)
                .GetComponentsInChildren<Event_TimeLimitLogin_OneSlot>().ToArray();
            Assert.True(days.Length >= 2);
            Assert.True(days[0].confirmBtnObj.transform.Find("RedPoint_Image").gameObject.activeSelf);
            Assert.False(days[1].confirmBtnObj.transform.Find("RedPoint_Image").gameObject.activeSelf);

            s.Tap("Event_TimeLimitLogin/eventTimeLimitLoginOneSlotObj/confirmBtnObj"); // day 1, the first row
            s.Until("eventTimeLimitLoginOneSlotObj/confirmBtnObj/Text  \"" + Text("005000042") + "\"");
            Assert.Equal(20500, (int)server.User["gold"]);
            Assert.False(days[0].confirmBtnObj.transform.Find("RedPoint_Image").gameObject.activeSelf);

            // Day 2's condition is not met: its button asks nothing and gives nothing.
            days[1].OnClickFunction(days[1].confirmBtnObj);
            Player.Run(1);
            Assert.Equal(20500, (int)server.User["gold"]);
            Assert.Equal(Text("005000026"), days[1].confirmBtnObj.GetComponent<UnityEngine.UI.Text>("Text").text);

            // Reopened, the list from the server shows day 1 as received.
            s.Tap("Event_Main/0_4");
            s.Until("Event_ItemExchange/eventItemExchangeOneSlotObj/3001");
            s.Tap("Event_Main/1_3");
            s.Until("Event_TimeLimitLogin/eventTimeLimitLoginOneSlotObj/1/countText  \"1000\"");
            Assert.Equal(3, GameAPI.Instance.GetEvent_Get_Dau_Reward_List().dau_activity_data.activity_reward_list.GetData("1").receiving_status);
            Assert.Empty(Player.Exceptions);
        }
    }

    [Fact]
    public void TravelShop()
    {
        using (var s = new Session())
        {
            // A stage swept calls the travel merchant (shop_mystic_is_active); back in the lobby his shop is open, with its time left.
            ToLobby(s);
            s.SweepStage("1001");
            s.TapSettled("Member_Top/Back_Btn");
            s.Until("GameLobby_Main/travelShop_btn/LimitTime_Text");
            s.Tap("GameLobby_Main/travelShop_btn");
            s.Until("shopItemLayoutObj/shopItemObj/costValueText  \"300\"");
            s.Until("shopItemLayoutObj/shopItemObj/costValueText  \"50\"");
            s.Until("TravelShop_Main/timeLeftText  \"<color="); // the time left before the merchant leaves
            int items = (int?)s.Server.Dispatcher.Player.Items["1001"] ?? 0;

            s.Tap("TravelShop_Main/shopItemLayoutObj/shopItemObj"); // the first: 2 of item 1001 for 300 gold, 1 in stock
            s.Until("Popup_ShopBuy/costValueText  \"300\"");
            Assert.Contains("Popup_ShopBuy/itemNameText  \"" + DataManager.Instance.GetItemName("1001") + "\"", s.Screen);
            s.TapSettled("Popup_ShopBuy/buyBtn");
            Assert.True(Player.RunUntil(() => !s.Screen.Contains("Popup_ShopBuy/"), 10), s.Screen);
            Assert.Equal(20000 + 100 - 300, (int)s.Server.Dispatcher.Player.User["gold"]);   // the sweep's gold, the price
            Assert.Equal(items + 2, (int)s.Server.Dispatcher.Player.Items["1001"]);
            Assert.Equal(0, DataManager.Instance.GetPlayer_Shop_Infos()[ENUM.SHOP_STORE_TYPE.Travel].item_list[0].item_stock);
            var slots = PanelManager.Instance.GetPanelScript<TravelShop_Main>(ENUM.GamePanelType.TravelShop).GetComponentsInChildren<ShopItem_OneSlot>();
            Assert.True(slots[0].soldOutObj.activeSelf);   // sold out now
            Assert.False(slots[1].soldOutObj.activeSelf);
            Assert.Empty(Player.Exceptions);
        }
    }

    [Fact]
    public void ShopBuysWithGoldAndTheArenasHonorStoreWithHonorGold()
    {
        using (var s = new Session())
        {
            var server = s.Server.Dispatcher.Player;
            ToLobby(s);
            int items = (int?)server.Items["1001"] ?? 0;
            var shops = DataManager.Instance.GetPlayer_Shop_Infos();
            // The lobby's Shop opens the normal store: its prices and the time left before it refreshes.
            s.Tap("GameLobby_Main/shop_btn");
            s.Settled(ENUM.GamePanelType.Shop);
            s.Until("Shop_Main/timeLeftText  \"<color=");
            Assert.Contains("Shop_Main/shopItemObj/costValueText  \"50\"", s.Screen);
            s.Tap("Shop_Main/shopItemObj"); // the first: 1 of item 1001 for 100 gold, 5 in stock
            s.Until("Popup_ShopBuy/costValueText  \"100\"");
            s.TapSettled("Popup_ShopBuy/buyBtn");
            s.Until("Member_Top/GoldAmount_Text  \"" + 19900.ToString("N0") + "\"");
            Assert.Equal(items + 1, (int)server.Items["1001"]);
            Assert.Equal(4, shops[ENUM.SHOP_STORE_TYPE.Normal].item_list[0].item_stock);

            // The arena's shop button opens the honor store: its first item, 1001 for 100 honor gold (all the player has).
            s.TapSettled("Member_Top/Back_Btn");
            s.Settled(ENUM.GamePanelType.GameLobby);
            s.Tap("GameLobby_Main/improve_btn");
            s.Settled(ENUM.GamePanelType.Improve);
            s.Tap("ImproveMenu/button5");
            s.Settled(ENUM.GamePanelType.Arena);
            s.Tap("Arena_Main/shopBtnObj");
            s.Settled(ENUM.GamePanelType.Shop);
            s.Until("Shop_Main/timeLeftText  \"<color=");
            s.Tap("Shop_Main/shopItemObj");
            s.Until("Popup_ShopBuy/costValueText  \"100\"");
            s.TapSettled("Popup_ShopBuy/buyBtn");
            Assert.True(Player.RunUntil(() => !s.Screen.Contains("Popup_ShopBuy/"), 10), s.Screen);
            Assert.Equal(0, (int)server.User["honor_gold"]);
            Assert.Equal(19900, (int)server.User["gold"]);
            Assert.Equal(items + 2, (int)server.Items["1001"]);
            Assert.Equal(4, shops[ENUM.SHOP_STORE_TYPE.HonorGold].item_list[0].item_stock);

            // Once more, with no honor gold left: the popup's toast, nothing asked of the server, nothing spent.
            s.TapSettled("Shop_Main/shopItemObj");
            s.Until("Popup_ShopBuy/costValueText  \"100\"");
            s.TapSettled("Popup_ShopBuy/buyBtn");
            s.Until("Popup_ToastMessage/message_Text  \"" + string.Format(Text("023000030"), Text("currency_honor_gold")) + "\"");
            Assert.True(Player.RunUntil(() => !s.Screen.Contains("Popup_ShopBuy/"), 10), s.Screen);
            Assert.Equal(items + 2, (int)server.Items["1001"]);
            Assert.Equal(4, shops[ENUM.SHOP_STORE_TYPE.HonorGold].item_list[0].item_stock);
            Assert.Equal(4, (int)server.Data["shops"]["2"]["item_list"][0]["item_stock"]);
            Assert.Empty(Player.Exceptions);
        }
    }

    [Fact]
    public void VipPackBoughtWithQuartz()
    {
        using (var s = new Session())
        {
            ToLobby(s);
            s.Tap("GameLobby_Top/vipCollider");
            s.Until("IAP_Main/0/nowPrice_Obj/Value_Text  \"50\"");
            Assert.Contains("IAP_Main/typeButton_Obj/Button_Text  \"" + Text("001000016") + "\"", s.Screen);
            Assert.Contains("IAP_Main/0/buy_Obj/Buy_Text  \"" + Text("001000017") + "\"", s.Screen);
            s.TapSettled("IAP_Main/0/buy_Obj"); // VIP 0's pack, open to a VIP 0 player
            s.Until("Popup_CommonMessage/message_Text");
            s.TapSettled("Popup_CommonMessage/left_Button");
            s.Until("Popup_CommonMessage/message_Text  \"" + Text("015000053") + "\"");
            Assert.Contains("IAP_Main/0/buy_Obj/Buy_Text  \"" + Text("001000005") + "\"", s.Screen);
            Assert.Equal(950, s.Server.Dispatcher.Player.TotalQuartz);
            Assert.True((bool)s.Server.Dispatcher.Player.Data["query_vip_pack"]["0"]);
            // VIP 1's pack stays closed to a VIP 0 player.
            Assert.False(PanelManager.Instance.GetPanelScript<IAP_Main>(ENUM.GamePanelType.IAP).GetComponentsInChildren<VIP_OneSlot>()[1].buy_Obj.GetComponent<UnityEngine.UI.Button>().interactable);
            Assert.Empty(Player.Exceptions);
        }
    }

    [Fact]
    public void BuyStaminaWithQuartz()
    {
        using (var s = new Session())
        {
            ToLobby(s);
            var user = s.Server.Dispatcher.Player.User;
            int ap = (int)user["ap"], quartz = s.Server.Dispatcher.Player.TotalQuartz;
            s.Tap("GameLobby_Top/stamina_btn");
            s.Until("Popup_BuyAp/mainInfoObj/Exchange/Hint/Value_Text  \"3/3\"");   // VIP 0 buys stamina 3 times a day
            string cost = System.Text.RegularExpressions.Regex.Match(s.Screen, "Exchange/Quartz/Text  \"(\\d+)\"").Groups[1].Value;
            s.TapSettled("Popup_BuyAp/chargeBtn");
            Assert.True(Player.RunUntil(() => (int)user["ap"] == ap + 120, 10));
            s.Until("GameLobby_Top/diamond_Text  \"" + (quartz - int.Parse(cost)) + "\"");
            s.Until(">" + (ap + 120) + "</color> / " + (int)user["ap_max"] + "\"");   // over the cap, as bought stamina may be
            // Full: the next screen's top bar hides only its recharge timer, and Back leads home.
            s.TapSettled("GameLobby_Bottom/box_btn");
            s.Settled(ENUM.GamePanelType.Bag);
            Assert.DoesNotContain("Member_Top/reChargeTime_Text", s.Screen);
            s.Tap("Member_Top/Back_Btn");
            s.Settled(ENUM.GamePanelType.GameLobby);
            Assert.Empty(Player.Exceptions);
        }
    }
}
