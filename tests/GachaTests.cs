// The gacha from the pools to the draw and its show, back to the pools, and the units in the
// party's unit list; and the branches it rests on (a new unit is announced, an owned one is not; not enough quartz).
using System.Collections.Generic;
using System.Linq;
using StandIn;
using UnityEngine;
using Xunit;

public class GachaTests
{
    static void ToLobby(Session s)
    {
        s.Until("Server_Text");
        s.Tap("touchButton_Obj");
        s.Until("GameLobby_Main/gacha_btn  [tap]", 40);
    }

    /// <summary>Waits until the object takes taps and its panel has opened (a popup takes taps only after
    /// its opening animation), as a player waits, then taps it.</summary>
    static void TapWhenReady(Session s, string path)
    {
        s.Until(path + "  [tap]");
        Player.Run(1);
        s.Tap(path);
    }

    /// <summary>Runs frames until no loading popup covers the screen.</summary>
    static void Settle(Session s)
    {
        Assert.True(Player.RunUntil(() => !s.Screen.Contains("PopPanel/Popup_Loading"), 30), s.Screen);
    }

    static void OpenPools(Session s)
    {
        TapWhenReady(s, "GameLobby_Main/gacha_btn");
        s.Until("Hero Summon");
        Settle(s);
    }

    /// <summary>Taps Back until the lobby stays on screen (coming back, the lobby may first open its daily
    /// sign-in panel).</summary>
    static void BackToLobby(Session s)
    {
        for (int i = 0; i < 4; i++)
        {
            TapWhenReady(s, "Member_Top/Back_Btn");
            Player.Run(3);
            if (s.Screen.Contains("GameLobby_Bottom/party_btn  [tap]"))
                return;
        }
    }

    static T Panel<T>(string path) where T : Component
    {
        GameObject go = GameObject.Find("PanelManager/UIRoot/" + path);
        return go == null ? null : go.GetComponent<T>();
    }

    static string UnitOf(Popup_GetNewUnit popup)
    {
        return (string)typeof(Popup_GetNewUnit).GetField("unitId", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(popup);
    }

    /// <summary>Pulls the rope, opens the eggs and closes each new-unit popup until the show offers another
    /// draw. Returns the units announced; <paramref name="opened"/> gets each count of open eggs seen.</summary>
    static List<string> PlayShow(Session s, List<int> opened)
    {
        var show = Panel<GachaShow_Main>("Panel/GachaShow_Main");
        Assert.True(Player.RunUntil(() => show.IsIn && show.shakeTip_obj.activeSelf, 20), s.Screen);
        s.Tap("GachaShow_Main/_drag");
        TapWhenReady(s, "GachaShow_Main/open_btn");
        var announced = new List<string>();
        bool done = Player.RunUntil(() =>
        {
            int open = show.GetComponentsInChildren<Egg_Slot>().Count(e => e.gameObject != show.gachaEgg_obj && e.isOpen);
            if (opened.Count == 0 || opened[opened.Count - 1] != open)
                opened.Add(open);
            if (s.Screen.Contains("Popup_GetNewUnit/ok_btn  [tap]"))
            {
                announced.Add(UnitOf(Panel<Popup_GetNewUnit>("PopPanel/Popup_GetNewUnit")));
                TapWhenReady(s, "Popup_GetNewUnit/ok_btn");
                Assert.True(Player.RunUntil(() => !s.Screen.Contains("Popup_GetNewUnit/ok_btn"), 10));
            }
            return show.finishUI_obj.activeSelf;
        }, 90);
        Assert.True(done, s.Screen + "\n" + string.Join("\n", Player.Exceptions));
        return announced;
    }

    /// <summary>Draws with a one-draw or ten-draw button (the middle pool's, or the show's own to draw again) and plays
    /// the show.</summary>
    static List<string> Draw(Session s, string button, string confirm, List<int> opened)
    {
        TapWhenReady(s, button + "/gacha_btn");
        s.Until(confirm);
        TapWhenReady(s, "Popup_CommonMessage/left_Button");
        s.Until("GachaShow_Main/_drag");
        return PlayShow(s, opened);
    }

    [Fact]
    public void NewPlayerReadsAPoolDrawsOnceAndTenAndFindsTheUnits()
    {
        using (var s = new Session())
        {
            var player = s.Server.Dispatcher.Player;
            Assert.Null(player.Units["108"]);
            Assert.Null(player.Units["121"]);
            ToLobby(s);
            OpenPools(s);
            // The pools' banners come from the CDN and their spinners stop.
            GachaView pool = Panel<GachaView>("Panel/GachaInfo_Main/gachaScrol/0");
            Assert.True(Player.RunUntil(() => pool.banner_Image.sprite != null && !pool.loading_Image.gameObject.activeSelf, 5), string.Join("\n", s.Errors));
            string screen = s.Screen;
            Assert.Contains("gachaScrol/0/title_text  \"Hero Summon\"", screen);
            Assert.Contains("gachaScrol/0/oneGacha_btn/amount_obj/Amount_Text  \"50\"", screen);
            Assert.Contains("gachaScrol/0/tenGacha_btn/amount_obj/Amount_Text  \"450\"", screen);
            Assert.Contains("gachaScrol/0/tenGacha_btn/gacha_btn/Btn_Text  \"Gacha 10 + 1\"", screen);
            Assert.Contains("gachaScrol/0/amount_obj/Value_Text  \"<color=#FFFFFFFF>1</color> / 1\"", screen); // one free draw today
            Assert.Contains("GemAmount_Text  \"1,000\"", screen);

            // The pool's rewards: seven, the item among them by name; its tabs show one kind (the item is of the third).
            TapWhenReady(s, "gachaScrol/0/rewardList_btn");
            s.Until("Popup_GachaInfo/item_Obj/1001/nameText  \"Exp Potion\"");
            var info = Panel<Popup_GachaInfo>("PopPanel/Popup_GachaInfo");
            Assert.Equal(7, info.GetComponentsInChildren<Gacha_OneSlot>().Count(o => o.gameObject != info.item_Obj));
            s.Tap("Popup_GachaInfo/tab_Objs1");
            Assert.DoesNotContain("Popup_GachaInfo/item_Obj/1001", s.Screen);
            Assert.Equal(6, info.GetComponentsInChildren<Gacha_OneSlot>().Count(o => o.gameObject != info.item_Obj));
            s.Tap("Popup_GachaInfo/tab_Objs3");
            Assert.Contains("Popup_GachaInfo/item_Obj/1001/nameText", s.Screen);
            Assert.Single(info.GetComponentsInChildren<Gacha_OneSlot>(), o => o.gameObject != info.item_Obj);
            TapWhenReady(s, "Popup_GachaInfo/confirm_Obj");

            // One draw, today's free one: nothing spent, a unit gained.
            var opened = new List<int>();
            Draw(s, "gachaScrol/0/oneGacha_btn", "Use today's free summon?", opened);
            Assert.Equal(new[] { 0, 1 }, opened);
            Assert.NotNull(player.Units["108"]);
            Assert.Equal(1000, player.TotalQuartz);

            // Ten (10 + 1) for 450 quartz, drawn again from the show's own button: a new show, the eggs open one by
            // one, the new unit is announced.
            opened.Clear();
            List<string> announced = Draw(s, "GachaShow_Main/tenGacha_btn", "Summon for [quartz] 450?", opened);
            Assert.Equal(Enumerable.Range(0, 12), opened);
            Assert.Equal(new[] { "121" }, announced);
            Assert.Equal(550, player.TotalQuartz);
            Assert.Empty(Player.Exceptions);
            TapWhenReady(s, "GachaShow_Main/close_btn");
            s.Until("Hero Summon");
            Settle(s);
            Assert.Contains("GemAmount_Text  \"550\"", s.Screen);
            Assert.Contains("gachaScrol/0/amount_obj/Value_Text  \"<color=#FF3000FF>0</color> / 1\"", s.Screen);

            // The drawn units are in the party's unit list.
            BackToLobby(s);
            TapWhenReady(s, "GameLobby_Bottom/party_btn");
            TapWhenReady(s, "Party_Main/changeChar_btn");
            s.Until("PartyUnitSelect_Main/5/name_Text");
            screen = s.Screen;
            Assert.Contains("name_Text  \"Cyra", screen);
            Assert.Contains("name_Text  \"Fael", screen);
        }
    }

    [Fact]
    public void ANewUnitIsAnnouncedAnOwnedOneIsNot()
    {
        using (var s = new Session())
        {
            ToLobby(s);
            Egg_Slot newEgg = Object.Instantiate(Resources.Load("UI/Egg_Slot") as GameObject).GetComponent<Egg_Slot>();
            newEgg.Init(); // a closed egg, as the prefab starts
            newEgg.SetInfo(new APIClass.Gacha_Draw.Draw_List { reward_id = "121", reward_type = 1, reward_qty = 1, reward_lv = 1 });
            newEgg.OpenGacha(0);
            s.Until("Popup_GetNewUnit/ok_btn  [tap]");
            Assert.Equal("121", UnitOf(Panel<Popup_GetNewUnit>("PopPanel/Popup_GetNewUnit")));
            Assert.False(GachaShow_Main.isNewUnitShowEnd);
            Assert.False(newEgg.universal_obj.activeSelf);
            TapWhenReady(s, "Popup_GetNewUnit/ok_btn");
            Assert.True(GachaShow_Main.isNewUnitShowEnd);

            Egg_Slot ownedEgg = Object.Instantiate(Resources.Load("UI/Egg_Slot") as GameObject).GetComponent<Egg_Slot>();
            ownedEgg.Init();
            ownedEgg.SetInfo(new APIClass.Gacha_Draw.Draw_List { reward_id = "107", reward_type = 1, reward_qty = 1, reward_lv = 1 });
            ownedEgg.OpenGacha(1);
            Assert.True(Player.RunUntil(() => ownedEgg.isOpen, 10));
            Assert.True(GachaShow_Main.isNewUnitShowEnd);
            Assert.True(ownedEgg.universal_obj.activeSelf);
            Assert.DoesNotContain("Popup_GetNewUnit/ok_btn", s.Screen);
        }
    }

    [Fact]
    public void ADrawWithoutEnoughQuartzIsRefusedAndOffersToBuyQuartz()
    {
        using (var s = new Session())
        {
            var player = s.Server.Dispatcher.Player;
            player.Quartz["n"] = 0;
            player.Quartz["o"] = 100;
            ToLobby(s);
            // The pools' background fails its download (the list's MD5 does not match): the pools still open.
            var background = AlmeFen.Manager.GetData("Assets/AssetBundles/Background/gacha_bg.png");
            background.md5 = "0";
            background.state = AlmeFen.Data.State.Unknown;
            OpenPools(s);
            Assert.False(AssetbundleLoader.getInstance.isDownloading());
            Assert.Contains("GemAmount_Text  \"100\"", s.Screen);
            // The asset list fails to download (the CDN is out of reach): a load waiting on it ends with null; once the
            // CDN is back, the next load asks for the list again and gets its file.
            string hosts = System.Environment.GetEnvironmentVariable("GAME_HOSTS");
            System.Environment.SetEnvironmentVariable("GAME_HOSTS", "login.example=127.0.0.1:" + s.Server.Port + ",cdn.example=127.0.0.1:1");
            AssetbundleLoader.getInstance.getList(true);
            var loaded = new List<Object>();
            AssetbundleLoader.getInstance.Load("BGM/lobby_bgm_Loop.mp3", o => loaded.Add(o));
            Assert.True(Player.RunUntil(() => loaded.Count == 1, 10));
            Assert.Null(loaded[0]);
            System.Environment.SetEnvironmentVariable("GAME_HOSTS", hosts);
            AssetbundleLoader.getInstance.Load("BGM/lobby_bgm_Loop.mp3", o => loaded.Add(o));
            Assert.True(Player.RunUntil(() => loaded.Count == 2, 10));
            Assert.NotNull(loaded[1]);
            TapWhenReady(s, "gachaScrol/0/tenGacha_btn/gacha_btn");
            s.Until("Summon for [quartz] 450?");
            TapWhenReady(s, "Popup_CommonMessage/left_Button");
            s.Until("Not enough quartz. Buy quartz?");
            TapWhenReady(s, "Popup_CommonMessage/left_Button");
            s.Until("Panel/IAP_Main");
            Assert.DoesNotContain("GachaShow_Main", s.Screen);
            Assert.Equal(100, player.TotalQuartz);
            Assert.Equal(4, player.Units.Count);
        }
    }
}
