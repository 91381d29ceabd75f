// The job of issue 13: the gacha from the pools to the draw and its show, and back.
using System;
using System.Collections.Generic;
using System.Linq;
using ElneRo;
using StandIn;
using UnityEngine;
using Xunit;
using Xunit.Abstractions;

public class GachaTests
{
    readonly ITestOutputHelper output;
    public GachaTests(ITestOutputHelper output) { this.output = output; }

    void Dump(Session s, string what)
    {
        output.WriteLine("==== " + what);
        output.WriteLine(string.Join("\n", s.Screen.Split('\n').Where(l => !l.Contains("GachaInfo_Main/gachaScrol/1") && !l.Contains("tab_Objs"))));
        output.WriteLine(string.Join("\n", Player.Exceptions));
        Player.Exceptions.Clear();
    }

    static void ToLobby(Session s)
    {
        s.Until("Server_Text");
        s.Tap("touchButton_Obj");
        s.Until("GameLobby_Main/gacha_btn", 40);
    }

    /// <summary>Runs frames until no loading popup covers the screen.</summary>
    static void Settle(Session s)
    {
        Assert.True(Player.RunUntil(() => !s.Screen.Contains("PopPanel/Popup_Loading"), 30), s.Screen);
    }

    /// <summary>Waits until the object takes taps and its panel has opened (a popup takes taps only after
    /// its opening animation), as a player waits, then taps it.</summary>
    static void TapWhenReady(Session s, string path)
    {
        s.Until(path + "  [tap]");
        Player.Run(1);
        s.Tap(path);
    }

    /// <summary>Taps Back until the lobby stays on screen (coming back, the lobby may open its daily
    /// sign-in panel first).</summary>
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

    /// <summary>Pulls the rope, opens the eggs and closes each new-unit popup; returns the units announced.</summary>
    List<string> PlayShow(Session s)
    {
        var show = Panel<GachaShow_Main>("Panel/GachaShow_Main");
        Assert.True(Player.RunUntil(() => show.shakeTip_obj.activeSelf, 20), s.Screen);
        s.Tap("GachaShow_Main/_drag");
        TapWhenReady(s, "GachaShow_Main/open_btn");
        var announced = new List<string>();
        bool done = Player.RunUntil(() =>
        {
            if (s.Screen.Contains("Popup_GetNewUnit/ok_btn  [tap]"))
            {
                Dump(s, "new unit");
                var popup = Panel<Popup_GetNewUnit>("PopPanel/Popup_GetNewUnit");
                announced.Add((string)typeof(Popup_GetNewUnit).GetField("unitId", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(popup));
                TapWhenReady(s, "Popup_GetNewUnit/ok_btn");
                Assert.True(Player.RunUntil(() => !s.Screen.Contains("Popup_GetNewUnit/ok_btn"), 10));
            }
            return show.finishUI_obj.activeSelf;
        }, 60);
        Dump(s, "show end");
        Assert.True(done, s.Screen);
        return announced;
    }

    [Fact]
    public void Scratch()
    {
        using (var s = new Session())
        {
            ToLobby(s);
            Player.Run(3);
            Dump(s, "lobby");
            output.WriteLine("load " + AssetBundleManager.Instance.CurrentDownloadCount + "/" + AssetBundleManager.Instance.TotalDownloadCount + " " + AssetBundleManager.Instance.IsLoading);
            TapWhenReady(s, "GameLobby_Main/gacha_btn");
            s.Until("Hero Summon");
            Player.Run(3);
            output.WriteLine("load " + AssetBundleManager.Instance.CurrentDownloadCount + "/" + AssetBundleManager.Instance.TotalDownloadCount + " " + AssetBundleManager.Instance.IsLoading);
            Dump(s, "gacha info");
            TapWhenReady(s, "gachaScrol/0/rewardList_btn");
            s.Until("Popup_GachaInfo/item_Obj");
            Dump(s, "reward list");
            TapWhenReady(s, "Popup_GachaInfo/confirm_Obj");
            TapWhenReady(s, "gachaScrol/0/oneGacha_btn/gacha_btn");
            s.Until("Use today's free summon?");
            TapWhenReady(s, "Popup_CommonMessage/left_Button");
            s.Until("GachaShow_Main");
            PlayShow(s);
            Dump(s, "after one");
            TapWhenReady(s, "GachaShow_Main/close_btn");
            s.Until("Hero Summon");
            Settle(s);
            Dump(s, "pools again");
            TapWhenReady(s, "gachaScrol/0/tenGacha_btn/gacha_btn");
            s.Until("Popup_CommonMessage/left_Button");
            Dump(s, "ten confirm");
            TapWhenReady(s, "Popup_CommonMessage/left_Button");
            Player.Run(1);
            var got = PlayShow(s);
            output.WriteLine("announced: " + string.Join(", ", got));
            TapWhenReady(s, "GachaShow_Main/close_btn");
            s.Until("Hero Summon");
            Settle(s);
            output.WriteLine("show gone " + Player.RunUntil(() => !s.Screen.Contains("GachaShow_Main"), 5));
            Dump(s, "back");
            BackToLobby(s);
            TapWhenReady(s, "GameLobby_Bottom/party_btn");
            Player.Run(3);
            Dump(s, "party");
            TapWhenReady(s, "Party_Main/changeChar_btn");
            Player.Run(3);
            Dump(s, "unit list");
        }
    }
}
