// The server API layer: a request sent through GameAPI to the server stand-in comes back parsed into its reply
// class and reaches its callback; an error status reaches the error path; and the reply mapper's rules.
using System;
using System.IO;
using APIClass;
using ElneRo;
using StandIn;
using Xunit;

public class ApiTests
{
    static GameAPI Api { get { return MonoBehaviourSingleton<GameAPI>.Instance; } }

    static int Send(Action<GameAPI.OnCallback> request)
    {
        int? status = null;
        request((isSuccess, errorCode, userData) => status = isSuccess ? 200 : errorCode);
        Assert.True(Player.RunUntil(() => status.HasValue, 20), "no reply");
        return status.Value;
    }

    [Fact]
    public void RequestIsParsedIntoItsReplyAndAnErrorStatusReachesTheCallback()
    {
        using (GameServer.Server server = GameServerHost.Start(0))
        {
            Environment.SetEnvironmentVariable("GAME_HOSTS", "login.example=127.0.0.1:" + server.Port);
            Environment.SetEnvironmentVariable("GAME_DATA_PATH", Path.Combine(Path.GetTempPath(), "game-test-" + Guid.NewGuid().ToString("N")));
            Player.ResetAll();
            Api.SetPlatformID("api-test");
            Api.SetToken("token-api-test");

            Assert.Equal(200, Send(cb => Api.Server_List(cb)));
            Assert.Equal("S1", Api.GetServer_List().server_list_data.GetKeyByIndex(0));
            Assert.False(string.IsNullOrEmpty(Api.GetServer_List().server_list_data.GetData("S1").server_name));

            // No character for this account yet: the server's 601 reaches the callback, and no login is kept.
            Assert.Equal(601, Send(cb => Api.Login("S1", cb)));
            Assert.Null(Api.GetLogin());
            Player.ResetAll();
        }
    }

    [Fact]
    public void MapperRules()
    {
        Player.ResetAll();
        ApiGenerator mapper = ApiGenerator.Instance;

        // A keyed table keeps the reply's order; numbers and strings convert to the field's type.
        var list = (Server_List)mapper.JSONPopulate(
            "{\"status\":200,\"server_list_data\":{\"S2\":{\"server_name\":\"b\",\"server_status\":\"3\"},\"S1\":{\"server_name\":\"a\",\"server_status\":1}}}",
            typeof(Server_List));
        Assert.Equal(2, list.server_list_data.Count);
        Assert.Equal("S2", list.server_list_data.GetKeyByIndex(0));
        Assert.Equal(3, list.server_list_data.GetData("S2").server_status);
        Assert.Equal("a", list.server_list_data.GetDataByIndex(1).server_name);
        // A key the reply lacks leaves its field empty.
        Assert.Null(list.server_last_login);

        // An array reply fills the obscured fields of each entry.
        var draw = (Gacha_Draw)mapper.JSONPopulate(
            "{\"status\":200,\"draw_list\":[{\"reward_id\":108,\"reward_type\":1,\"reward_qty\":1},{\"reward_id\":\"2001\",\"reward_type\":2,\"reward_qty\":\"5\"}]}",
            typeof(Gacha_Draw));
        Assert.Equal(2, draw.draw_list.Length);
        Assert.Equal("108", (string)draw.draw_list[0].reward_id);
        Assert.Equal(5, (int)draw.draw_list[1].reward_qty);

        // A malformed reply gives nothing rather than a half-filled reply.
        Assert.Null(mapper.JSONPopulate("{\"status\":200,\"draw_list\":[", typeof(Gacha_Draw)));
        Player.ResetAll();
    }
}
