using System;
using System.Linq;
using ElneRo;
using StandIn;
using Xunit;
using Xunit.Abstractions;

public class ShopTests
{
    readonly ITestOutputHelper output;
    public ShopTests(ITestOutputHelper output) { this.output = output; }

    // Until the lobby lands: the login and the lobby's first requests through GameAPI, as Title_Main and Loading_Main send them.
    static void LogIn(Session s)
    {
        s.Until("Server_Button/Texts/Server_Text");
        int code = -1;
        GameAPI.Instance.Login("S1", (ok, e, u) => code = ok ? 0 : e, true);
        Assert.True(Player.RunUntil(() => code >= 0, 10));
        if (code == 601)
        {
            code = -1;
            GameAPI.Instance.Player_Create("S1", (ok, e, u) => code = ok ? 0 : e, true);
            Assert.True(Player.RunUntil(() => code >= 0, 10));
            Assert.True(code == 0, "create " + code + " " + GameAPI.Instance.PlatformID);
            code = -1;
            GameAPI.Instance.Login("S1", (ok, e, u) => code = ok ? 0 : e, true);
            Assert.True(Player.RunUntil(() => code >= 0, 10));
        }
        Assert.Equal(0, code);
        GameAPI.Instance.SetSession(GameAPI.Instance.GetLogin().session);
        bool done = false;
        GameAPI.Instance.SetStart();
        GameAPI.Instance.Event_First_Transaction(null, true);
        GameAPI.Instance.Event_Get_Sign_In_Form(null, true);
        DataManager.Instance.Player_Shop_Info(new int[] { 6 }, null);
        GameAPI.Instance.Player_Vip_Status(null, true);
        GameManager.Instance.Player_Query_Quartz(null);
        GameAPI.Instance.Player_Item(null, true);
        GameAPI.Instance.Player_Unit(null, true);
        GameManager.Instance.Player_Me(() => done = true);
        GameAPI.Instance.Execute();
        Assert.True(Player.RunUntil(() => done, 10));
    }

    [Fact]
    public void Scratch()
    {
        using (var s = new Session())
        {
            LogIn(s);
            PanelManager.Instance.SetPanelInfo(ENUM.GamePanelType.IAP, ENUM.PanelType.Main, IAP_Main.Type.IAP);
            PanelManager.Instance.ShowPanel(ENUM.GamePanelType.IAP);
            s.Until("quartz.60");
            output.WriteLine(s.Screen);
            s.Tap("quartz.60");
            Player.Run(1);
            output.WriteLine("-----");
            output.WriteLine(s.Screen);
            output.WriteLine(string.Join("\n", Player.Exceptions));
        }
    }
}
