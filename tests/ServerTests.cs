/*
 * Talks to a game server under OnlineWorld. The tests cover a sync followed by friends' scores
 * through SocketWorker, how SocketConnector handles a request sent while another is running and a
 * reply that arrives late, and logins through Integration. Each request passes a callback that
 * stores the reply, and RunUntil keeps running until that reply is set.
 */
using UnityEngine;
using Xunit;

public class ServerTests : OnlineWorld
{
    [Fact]
    public void SyncThenFriendsScoresThroughTheGameSocket()
    {
        GameObject go = new GameObject("Social");
        SocketWorker worker = go.AddComponent<SocketWorker>();
        // The worker's Connector is set before Init.
        worker.Connector = go.AddComponent<SocketConnector>();
        worker.Init();

        AuthenticationMessage auth = new AuthenticationMessage();
        auth.@params.ppid = "1001";
        auth.@params.type = "vk_mobile";
        auth.@params.friends = new[] { "1002", "1003" };
        UserData progress = new UserData();
        progress.Seasons[0].Levels[0].Score = 1200;
        // PrepareMessage copies the progress into the auth params, so the sync sends the level
        // score of 1200.
        new SyncHelper().PrepareMessage(progress, auth.@params);
        string synced = null;
        worker.Sync(auth, reply => synced = reply);
        RunUntil(() => synced != null);

        ServerDataModel.SocialPlayerData player = new ServerDataModel.SocialPlayerData();
        player.ReadFromJson(synced);
        Assert.True(player.success);
        Assert.Equal(1200, player.data.player.seasons[0].levels[0].score);
        // The two friend ids sent with the auth come back as two last-level entries.
        Assert.Equal(2, player.data.friends_last_levels.Length);

        FriendsServerMessage friends = new FriendsServerMessage();
        string scores = null;
        worker.GetFriendScore(friends.ToJsonString(), reply => scores = reply);
        RunUntil(() => scores != null);
        ServerDataModel.FriendProgressRoot root = new ServerDataModel.FriendProgressRoot();
        root.ReadFromJson(scores);
        Assert.True(root.success);
        // Scores come back in friend order: 1002 first, then 1003.
        Assert.Equal(new[] { "1002:2400", "1003:1800" }, System.Array.ConvertAll(root.friendData, f => f.ppid + ":" + f.data.score));
    }
}

public class GameSocketTests : OnlineWorld
{
    /// <summary>
    /// Builds the JSON for an authentication request for one ppid, with empty progress. The method
    /// is set after PrepareMessage, and Send takes the finished string.
    /// </summary>
    static string Auth(string ppid)
    {
        AuthenticationMessage auth = new AuthenticationMessage();
        auth.@params.ppid = ppid;
        auth.@params.type = "vk_mobile";
        new SyncHelper().PrepareMessage(new UserData(), auth.@params);
        auth.method = "authentication/start";
        return auth.ToJsonString();
    }

    [Fact]
    public void ASecondRequestWhileOneRunsIsToldSoAndTheFirstGetsItsReply()
    {
        SocketConnector connector = new GameObject("Social").AddComponent<SocketConnector>();
        connector.Init();
        string first = null, second = null;
        connector.Send(Auth("1001"), r => first = r);
        // This Send is made before the first reply arrives, so it is answered with
        // ANOTHER_REQUEST. The first request still gets its own reply, which carries ppid 1001.
        connector.Send(Auth("1002"), r => second = r);
        RunUntil(() => first != null && second != null);
        Assert.Equal(SocketConnector.ANOTHER_REQUEST, second);
        Assert.Contains("\"ppid\":\"1001\"", first);
    }

    [Fact]
    public void AReplyLaterThanTheTimeoutIsNotTakenForTheNextRequestsReply()
    {
        SocketConnector connector = new GameObject("Social").AddComponent<SocketConnector>();
        connector.Init();
        // The next reply is held back for 120000 ms, two minutes, so the first Send ends with
        // TIMEOUT_RESULT within the 25 s wait.
        Game.DelayNextReplyMs = 120000;
        string first = null, second = null;
        connector.Send(Auth("1001"), r => first = r);
        RunUntil(() => first != null, 25f);
        Assert.Equal(SocketConnector.TIMEOUT_RESULT, first);
        connector.Send(Auth("1002"), r => second = r);
        RunUntil(() => second != null);
        ServerDataModel.SocialPlayerData player = new ServerDataModel.SocialPlayerData();
        player.ReadFromJson(second);
        // The ppid in the reply shows that the late reply for 1001 was not handed to the request
        // for 1002.
        Assert.Equal("1002", player.data.player.ppid);
    }
}

public class SocialLoginTests : OnlineWorld
{
    LoginResponse Login(SocialNetworkType network)
    {
        Integration integration = new GameObject("Integration").AddComponent<Integration>();
        // Each login builds an Integration with a single app entry for the chosen network before
        // Init.
        integration.Apps = new[] { new SocialNetworkAppData { Type = network, AppId = "app", AppKey = "standin-ok-secret", PublicKey = "pub", LoginPermissions = "" } };
        Integration.Init();
        LoginResponse response = null;
        Integration.Login(new LoginOptions { SocialNetwork = network }, r => response = r);
        RunUntil(() => response != null);
        return response;
    }

    [Fact]
    public void FacebookLoginGivesTheStandInAccountAndItsSavedSession()
    {
        LoginResponse response = Login(SocialNetworkType.Facebook);
        Assert.Equal(BaseResponse.CODE_SUCCESS, response.Code);
        Assert.Equal("1001", response.UserId);
        // A Facebook login keeps its session under the PlayerPrefs key "FB".
        Assert.True(PlayerPrefs.HasKey("FB"));
    }

    [Fact]
    public void OkLoginPassesTheAuthorizePageAndTheSignedCalls()
    {
        LoginResponse response = Login(SocialNetworkType.OK);
        Assert.Equal(BaseResponse.CODE_SUCCESS, response.Code);
        Assert.Equal("1001", response.UserId);
    }
}
