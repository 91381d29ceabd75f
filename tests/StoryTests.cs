// Stories: the first area's story when a new player first opens the story map, and the level tutorial a player who
// reached its level gets in the lobby (steps by priority, a line that waits on its touch target).
using System.Linq;
using ElneRo;
using Newtonsoft.Json.Linq;
using StandIn;
using Xunit;

public class StoryTests
{
    const string View = "EventManager/Story_Main";

    static string[] Seen(Session s)
    {
        return s.Server.Dispatcher.Player.Data["stories"].Select(t => (string)t).ToArray();
    }

    // Line by line (speaker and text, a tap each), marked seen on the server; the map takes taps after it, and a
    // second open plays nothing.
    [Fact]
    public void StoryMapFirstOpenPlaysTheFirstAreasStoryOnce()
    {
        using (var s = new Session())
        {
            s.ToLobby();
            s.Tap("GameLobby_Main/story_btn");
            s.Until(View + "/message_Text  \"These are the Green Plains, where our journey begins.\"");
            Assert.Contains(View + "/speaker_Text  \"Aria\"", s.Screen);
            Assert.True(MonoBehaviourSingleton<EventManager>.Instance.IsPlaying);
            s.Tap(View);
            s.Until(View + "/message_Text  \"Monsters have been seen on the old road. Stay close.\"");
            Assert.Contains(View + "/speaker_Text  \"Brann\"", s.Screen);
            s.Tap(View);
            s.Until(View + "/message_Text  \"Pick a stage on the map when you are ready.\"");
            s.Tap(View);
            Assert.True(Player.RunUntil(() => !s.Screen.Contains(View) && Seen(s).Contains("3"), 5), s.Screen);
            Assert.False(MonoBehaviourSingleton<EventManager>.Instance.IsPlaying);

            s.Tap("Stage_Main/1001");
            s.Until("Popup_EnterStageConfirm/stageNameLabel  \"Green Plains 1\"");
            s.TapSettled("Popup_EnterStageConfirm/closeBtnObj");
            s.TapSettled("Member_Top/Back_Btn");
            s.Settled(ENUM.GamePanelType.GameLobby);
            s.Tap("GameLobby_Main/story_btn");
            s.Settled(ENUM.GamePanelType.Stage);
            Assert.DoesNotContain(View, s.Screen);
            Assert.Empty(Player.Exceptions);
        }
    }

    // A player at level 6 whose area story the server has as seen: the lobby plays the two level-6 steps, "2"
    // (priority 1) before "1" (priority 2); the last line waits on the guardian, not on the view. Then the lobby
    // goes on to its first-visit popups; nothing of either type is left.
    [Fact]
    public void LevelTutorialStepsPlayByPriorityAndWaitOnTheTouchTarget()
    {
        using (var s = new Session())
        {
            s.Server.Dispatcher.Player.User["level"] = 6;
            ((JArray)s.Server.Dispatcher.Player.Data["stories"]).Add("3");
            s.LogIn();
            s.Until(View + "/message_Text  \"Welcome back, captain. You have grown stronger.\"");
            s.Tap(View);
            s.Until(View + "/message_Text  \"Your guardian watches over the lobby while you are away.\"");
            s.Tap(View);
            s.Until(View + "/message_Text  \"Tap your guardian to hear what she has to say.\"");
            Assert.Equal(new[] { "3", "2" }, Seen(s));
            s.Tap(View);
            Player.Run(0.5f);
            Assert.Contains(View + "/message_Text  \"Tap your guardian to hear what she has to say.\"", s.Screen);
            s.Tap("GameLobby_Main/guard_btn");
            s.Until("Popup_BigBanner/close_btn");
            Assert.DoesNotContain(View, s.Screen);
            Assert.Equal(new[] { "3", "2", "1" }, Seen(s));
            Assert.Equal("", MonoBehaviourSingleton<EventManager>.Instance.GetLevelStoryID(6));
            Assert.Equal("", MonoBehaviourSingleton<EventManager>.Instance.GetStoryID(EventManager.StoryType.Area, "1"));
        }
    }
}
