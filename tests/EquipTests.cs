// The jobs of issue 12: equipment upgrade, souls, soul weapons, the bag and item exchanges.
using System;
using System.Linq;
using StandIn;
using UnityEngine.SceneManagement;
using Xunit;
using Xunit.Abstractions;

public class EquipTests
{
    readonly ITestOutputHelper output;
    public EquipTests(ITestOutputHelper output) { this.output = output; }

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

    static string FirstUnit() { return GameAPI.Instance.GetPlayer_Unit().unit_data.data_Dict.Keys.First(); }

    static void Show(ENUM.GamePanelType type, object info)
    {
        PanelManager.Instance.SetPanelInfo(type, ENUM.PanelType.Main, info);
        PanelManager.Instance.ShowPanel(type);
    }

    [Fact]
    public void Scratch()
    {
        using (var s = new Session())
        {
            LogIn(s);
            SoulWeapon_Main sw = PanelManager.Instance.GetPanelScript<SoulWeapon_Main>(ENUM.GamePanelType.SoulWeapon);
            sw.mLayout = sw.gameObject.AddComponent<UnityEngine.UI.HorizontalLayoutGroup>();
            Show(ENUM.GamePanelType.SoulWeapon, FirstUnit());
            s.Until("soulWeaponList_Obj/4002");
            Player.Run(1);
            s.Tap("soulWeaponList_Obj/4002");
            Player.Run(1);
            output.WriteLine(s.Screen);
            s.Tap("equip_Btn");
            Player.Run(2);
            output.WriteLine(s.Screen);
            output.WriteLine(string.Join("\n", Player.Exceptions));
        }
    }
}
