// The start: from Opening the asset version and list come from the server stand-in, the preload ends,
// "Title" loads and StartUp shows the Title panel with its buttons; the battle-only start shows the battle panel.
using StandIn;
using UnityEngine.SceneManagement;
using Xunit;

public class StartTests
{
    [Fact]
    public void OpeningLeadsToTheTitlePanel()
    {
        using (var game = new Session())
        {
            game.Until("Title_Main/touchButton_Obj  [tap]");
            Assert.Equal("Title", SceneManager.GetActiveScene().name);
            Assert.Contains("Title_Main/serverButton_Obj  [tap]", game.Screen);
            Assert.True(AssetbundleLoader.getInstance.IsListDownloaded);
            Assert.Empty(Player.Exceptions);
        }
    }

    // The battle-only start opens the battle panel at once, with no login or download.
    [Fact]
    public void GameplayTestStartOpensTheBattlePanel()
    {
        using (var game = new Session("Gameplay_Test"))
        {
            game.Until("Gameplay_Main/auto_Text  \"AUTO ON\"");
            Assert.Equal(ENUM.GamePanelType.Gameplay, GamePanelManager.Instance.CurrentPanel.type);
            Assert.Empty(Player.Exceptions);
        }
    }
}
