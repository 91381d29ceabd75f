// DataManager's rules that the jobs rest on, over the master data and the player's replies of a logged-in game:
// stage score and rank, AP cost and sweep count, items added and taken, and unit stat values.
using System.Linq;
using APIClass;
using ENUM;
using StandIn;
using Xunit;

public class DataTests
{
    [Fact]
    public void StageScoreAndRank()
    {
        DataManager data = DataManager.Instance;
        int all = data.CalculateStageScore(new[] { 1, 1, 1 }, 60);
        int twoSlow = data.CalculateStageScore(new[] { 1, 1, 0 }, 10000);
        Assert.True(twoSlow < all);
        Assert.Equal(StageRank.sss, data.CalculateRanKByStageScore(all));
        Assert.Equal(StageRank.b, data.CalculateRanKByStageScore(data.CalculateStageScore(new[] { 0, 0, 0 }, 10000)));
        Player.ResetAll();
    }

    [Fact]
    public void ItemsApCostSweepsAndStats()
    {
        using (var s = new Session(account: "rules"))
        {
            s.Until("Touch to start");
            s.Tap("touchButton_Obj");
            s.Until("GameLobby_Top/name_Text");
            DataManager data = DataManager.Instance;

            // Items: added on top of what is owned; taking more than is owned leaves none, and the entry stays.
            int owned = data.GetPlayerItem("1001");
            data.AddPlayerItem("1001", 3);
            Assert.Equal(owned + 3, data.GetPlayerItem("1001"));
            data.DeductPlayerItem("1001", owned + 10);
            Assert.Equal(0, data.GetPlayerItem("1001"));

            // AP and sweeps: a stage without three stars can't be swept; a cleared one as often as the AP allows.
            int cost = data.GetStageApCost("1001");
            Assert.Equal(6, cost);
            Assert.Equal(-1, data.GetPlayerCouldSweepCount("1002", 1));
            int ap = ElneRo.MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Me().user_data.ap;
            Assert.Equal(ap / cost, data.GetPlayerCouldSweepCount("1001", 1000));

            // Stats: a unit's values grow with its level.
            string unitId = ElneRo.MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Unit().unit_data.data_Dict.Keys.First();
            CharacterStatManager stats = CharacterStatManager.Instance;
            Player_Unit.Unit_Data unit = data.GetUnitData(unitId);
            CharacterStatManager.Data now = stats.ConvertToData(unitId, unit);
            float hp = stats.MaxHP(now);
            now.level = now.level + 10;
            Assert.True(hp > 0 && stats.MaxHP(now) > hp);
        }
    }
}
