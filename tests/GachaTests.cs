// The job of issue 13: the gacha from the pools to the draw and its show, and back.
using System;
using System.Linq;
using ElneRo;
using StandIn;
using Xunit;
using Xunit.Abstractions;

public class GachaTests
{
    readonly ITestOutputHelper output;
    public GachaTests(ITestOutputHelper output) { this.output = output; }

    void Dump(Session s, string what)
    {
        output.WriteLine("==== " + what);
        output.WriteLine(string.Join("\n", s.Screen.Split('\n').Where(l => !l.Contains("Member_Top") && !l.Contains("/gachaView") && !l.Contains("GachaInfo_Main/gachaScrol/1") && !l.Contains("tab_Objs"))));
        output.WriteLine(string.Join("\n", Player.Exceptions));
        Player.Exceptions.Clear();
    }

    [Fact]
    public void Scratch()
    {
        using (var s = new Session())
        {
            Player.RunUntil(() => s.Screen.Contains("Server_Text"), 30);
            s.Tap("touchButton_Obj");
            Player.RunUntil(() => UnityEngine.SceneManagement.SceneManager.GetActiveScene().name == "Menu", 20);
            Player.Run(1);
            bool done = false;
            GameAPI.Instance.Player_Unit(null, true);
            GameManager.Instance.Player_Query_Quartz(null);
            GameAPI.Instance.Player_Item(null, true);
            GameManager.Instance.Player_Me(() => done = true);
            Player.RunUntil(() => done, 20);
            PanelManager.Instance.ShowPanel(ENUM.GamePanelType.GachaInfo);
            Player.Run(3);
            Dump(s, "gacha info");
            s.Tap("gachaScrol/0/rewardList_btn");
            Player.Run(2);
            Dump(s, "reward list");
            s.Tap("Popup_GachaInfo/confirm_Obj");
            Player.Run(1);
            s.Tap("gachaScrol/0/oneGacha_btn/gacha_btn");
            Player.Run(1);
            Dump(s, "confirm");
            s.Tap("Popup_CommonMessage/left_Button");
            Player.RunUntil(() => s.Screen.Contains("GachaShow_Main"), 30);
            Dump(s, "show");
            var show = UnityEngine.GameObject.Find("PanelManager/UIRoot/Panel/GachaShow_Main").GetComponent<GachaShow_Main>();
            bool tip = Player.RunUntil(() => show.shakeTip_obj.activeSelf, 10);
            output.WriteLine("load " + AssetBundleManager.Instance.CurrentDownloadCount + "/" + AssetBundleManager.Instance.TotalDownloadCount + " " + AssetBundleManager.Instance.IsLoading);
            Dump(s, "tip");
            Assert.True(tip);
            s.Tap("GachaShow_Main/_drag");
            Player.RunUntil(() => s.Screen.Contains("GachaShow_Main/open_btn"), 20);
            Dump(s, "eggs");
            s.Tap("GachaShow_Main/open_btn");
            Player.Run(3);
            Dump(s, "opened");
        }
    }
}
