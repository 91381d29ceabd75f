// The lobby's pop panels that had no script: the news, the system menu (options) and where to get an item.
using CodeStage.AntiCheat.ObscuredTypes;
using StandIn;
using Xunit;

public class LobbyTests
{
    /// <summary>The news, closed by its button and by the device's back key; then a banner leads to its panel.</summary>
    [Fact]
    public void NewsShowsTheServersNoticesAndABannerLeadsToItsPanel()
    {
        using (var s = new Session())
        {
            s.ToLobby();
            s.TapSettled("GameLobby_Main/news_btn");
            s.Until("Popup_News/News_1/News_Text  \"Welcome to the stand-in server!\"");
            s.TapSettled("Popup_News/close_Obj");
            Assert.True(Player.RunUntil(() => !s.Screen.Contains("Popup_News/News_1"), 5), s.Screen);
            s.TapSettled("GameLobby_Main/news_btn");
            s.Until("Popup_News/News_1/News_Text");
            Player.Run(1);   // the key waits, as taps do, until the popup has opened
            ScreenText.Key(UnityEngine.KeyCode.Escape);
            Assert.True(Player.RunUntil(() => !s.Screen.Contains("Popup_News/News_1"), 5), s.Screen);
            Assert.Equal(ENUM.GamePanelType.GameLobby, GamePanelManager.Instance.CurrentPanel.type);

            // The banner on screen is the first: its move (1) opens the shop.
            s.TapSettled("GameLobby_Main/bannerList");
            s.Settled(ENUM.GamePanelType.Shop);
            s.Until("Shop_Main/shopItemObj/costValueText  \"100\""); // the normal store
            Assert.Empty(Player.Exceptions);
        }
    }

    [Fact]
    public void OptionsKeepTheChangedSettings()
    {
        using (var s = new Session())
        {
            s.ToLobby();
            s.TapSettled("GameLobby_Main/options_btn");
            s.Until("Popup_Options/notification_Toggle");
            s.TapSettled("Popup_Options/notification_Toggle");
            Assert.True(Player.RunUntil(() => s.Server.Dispatcher.Player.Data["setting"] != null, 5));
            Assert.Equal(0, (int)s.Server.Dispatcher.Player.Data["setting"]["push_notification_on"]);
            Assert.False(GameManager.Instance.IsNotificationOn);

            s.Tap("Popup_Options/batterySaving_Toggle");
            Assert.False(ObscuredPrefs.GetBool("BatterySaving", true));
            Assert.Equal(60, UnityEngine.Application.targetFrameRate);
            s.TapSettled("Popup_Options/close_Obj");
            Assert.Empty(Player.Exceptions);
        }
    }

    [Fact]
    public void EquipMaterialShowsWhereToGetItAndLeadsToTheStage()
    {
        using (var s = new Session())
        {
            s.ToLobby();
            s.TapSettled("GameLobby_Bottom/party_btn");
            s.Until("Party_Main/0/Level_Text");
            s.TapSettled("Party_Main/0");
            s.Until("starUpBeforeEquipControl/Level_Text");
            s.TapSettled("enchantTab_Obj");
            s.Until("EquipLevel_Text");
            s.TapSettled("EquipUpgradeBoard/3001");
            s.Until("ItemGetWay/name_Text  \"Forge Stone\"");
            Assert.Contains("ItemGetWay/count_Text  \"20\"", s.Screen);
            Assert.Contains("ItemGetWay/1001/Way_Text  \"Green Plains 1\"", s.Screen);

            s.TapSettled("ItemGetWay/1001");
            s.Until("Popup_EnterStageConfirm/stageNameLabel  \"Green Plains 1\"");
            Assert.True(Player.RunUntil(() => !s.Screen.Contains("ItemGetWay/1001"), 5), s.Screen);
            Assert.Empty(Player.Exceptions);
        }
    }
}
