/*
 * Drives the running game with taps and checks social sign-in: which network is active, friends
 * loading, remembered sessions, sync reports, invites, friend scores, wall posts and avatars.
 * Every test starts from PlayerWorld's fresh game at the menu and asserts on scene objects,
 * PlayerPrefs and the requests the host's game and web servers record. Start() restarts the game
 * on the same save folder, so stored sessions and cached avatars carry across a restart within one
 * test.
 */
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

public class SocialJobsTests : PlayerWorld
{
    /// <summary>
    /// Sign-in counts as finished once no tk2dUIItem named FacebookButton is left; each read scans
    /// the whole scene again.
    /// </summary>
    static bool LoginButtonShown { get { return Object.FindObjectsOfType<tk2dUIItem>().Any(b => b.name == "FacebookButton"); } }

    void LogIn(params string[] taps)
    {
        Do(taps);
        // Allows up to 15 s for the button to go, then one more second of frames so work started
        // by the sign-in can go on before the caller asserts.
        Assert.True(Player.RunUntil(() => !LoginButtonShown, 15f), "the login button stays");
        Player.Run(1f);
    }

    /// <summary>Logs in with Facebook, or with VK through the Russian menu's network choice.</summary>
    void LogIn(SocialNetworkType network)
    {
        // Every network other than Facebook takes the VK route, so OK sign-ins tap OKButton
        // themselves.
        if (network == SocialNetworkType.Facebook) LogIn("tap FacebookButton");
        else LogIn("tap LanguageButton1", "tap FacebookButton", "tap VKButton");
    }

    [Theory]
    [InlineData(SocialNetworkType.Facebook, "FB")]
    [InlineData(SocialNetworkType.VK, "VK")]
    [InlineData(SocialNetworkType.OK, "OK")]
    public void LoginLoadsTheFriendsSyncsAndKeepsTheSession(SocialNetworkType network, string key)
    {
        if (network == SocialNetworkType.Facebook) LogIn("tap FacebookButton");
        else
        {
            // For VK and OK the Facebook button opens AuthWindow as the only window, and the
            // network's own button, e.g. "tap OKButton" for key "OK", finishes the sign-in.
            Do("tap LanguageButton1", "tap FacebookButton");
            Assert.Equal(new[] { "AuthWindow" }, Windows());
            LogIn("tap " + key + "Button");
        }
        Assert.Equal(network, AppController.GetInstance().SocialWorker.GetCurrentType());
        Assert.DoesNotContain(Object.FindObjectsOfType<TextMesh>(), t => t.name == "LoginLabel");
        // Labels with empty text are skipped, so friend nodes that have not been filled in yet do
        // not count.
        string[] FriendsLevels() => Object.FindObjectsOfType<TextMesh>().Where(t => t.name == "LevelNumber" && t.text != "").Select(t => t.text).ToArray();
        Assert.True(Player.RunUntil(() => Host.Game.Requests.Contains("authentication/start") && FriendsLevels().Length == 2, 10f));
        Assert.Equal(new[] { "1", "2" }, FriendsLevels());
        // The session is stored under the same key used for the button, e.g. "FB" for Facebook.
        Assert.True(PlayerPrefs.HasKey(key));
        Assert.Equal(network, PlayerPrefsSaver.ReadSocialData().Type);
    }

    [Fact]
    public void ALoginTheNetworkRefusesEndsInTheFailurePath()
    {
        // With tokens refused, the sign-in must fail: the button stays, nothing is stored and the
        // network is None.
        Host.Web.RefuseTokens = true;
        Do("tap FacebookButton");
        Player.Run(3f);
        Assert.True(LoginButtonShown);
        Assert.False(PlayerPrefs.HasKey("FB"));
        Assert.Equal(SocialNetworkType.None, AppController.GetInstance().SocialWorker.GetCurrentType());
        // Once tokens are accepted again, the same button must work, so a failed attempt leaves no
        // state that blocks a retry.
        Host.Web.RefuseTokens = false;
        LogIn("tap FacebookButton");
        Assert.Equal(SocialNetworkType.Facebook, AppController.GetInstance().SocialWorker.GetCurrentType());
    }

    [Fact]
    public void ARememberedVkSessionIsCheckedAtTheNextStartAndAnEditedOneLogsInAfresh()
    {
        LogIn(SocialNetworkType.VK);
        string session = PlayerPrefs.GetString("VK");
        // A new web server keeps nothing in memory from the first sign-in, so the profile can only
        // come from the stored VK session.
        Start(newWeb: true);
        Assert.True(Player.RunUntil(() => AppController.GetInstance().SocialWorker.GetCurrentSocialProfile()?.FirstName == "Alex", 10f));
        Assert.False(LoginButtonShown);
        Assert.Equal(SocialNetworkType.VK, AppController.GetInstance().SocialWorker.GetCurrentType());
        Assert.Equal("Alex", AppController.GetInstance().SocialWorker.GetCurrentSocialProfile().FirstName);
        Assert.Equal(session, PlayerPrefs.GetString("VK"));
        // Replaces the one character after "vk-1001-" with x, so the stored session no longer
        // matches what was issued.
        string edited = System.Text.RegularExpressions.Regex.Replace(session, "vk-1001-.", "vk-1001-x");
        PlayerPrefs.SetString("VK", edited);
        Start(newWeb: true);
        // The stored value must change, which shows the game signed in again instead of keeping
        // the edited session.
        Assert.True(Player.RunUntil(() => PlayerPrefs.GetString("VK") != edited, 10f), "the edited session was kept");
        Assert.Equal(SocialNetworkType.VK, AppController.GetInstance().SocialWorker.GetCurrentType());
    }

    [Fact]
    public void ARememberedOkSessionIsCheckedWithItsOwnTokenWhenThePlayerLogsInAgain()
    {
        LogIn("tap LanguageButton1", "tap FacebookButton", "tap OKButton");
        string session = PlayerPrefs.GetString("OK");
        // The web server is kept here, and no login button is tapped after the restart; the
        // sign-in comes through RandomFriendButton and then OKButton.
        Start();
        Do("tap RandomFriendButton", "tap OKButton");
        Assert.True(Player.RunUntil(() => AppController.GetInstance().SocialWorker.IsLogined(), 10f));
        // An unchanged value shows the stored OK session was used rather than replaced.
        Assert.Equal(session, PlayerPrefs.GetString("OK"));
    }

    [Fact]
    public void ASyncAskedForWhileOneRunsLeavesTheRunningOneToReport()
    {
        LogIn("tap FacebookButton");
        SocialWorker social = AppController.GetInstance().SocialWorker;
        System.Collections.Generic.List<bool> finished = new System.Collections.Generic.List<bool>();
        social.OnSyncFinished += finished.Add;
        // The second call comes while the first sync is still running.
        social.StartSyncroinzation();
        social.StartSyncroinzation();
        Assert.True(Player.RunUntil(() => finished.Count > 0, 10f));
        // The extra second leaves room for a second report; the list must still hold just the one
        // true.
        Player.Run(1f);
        Assert.Equal(new[] { true }, finished);
    }

    [Theory]
    [InlineData(SocialNetworkType.Facebook)]
    [InlineData(SocialNetworkType.VK)]
    public void InvitesGoThroughTheLoggedInNetwork(SocialNetworkType network)
    {
        LogIn(network);
        Do("tap InviteButton");
        if (network == SocialNetworkType.Facebook)
        {
            Assert.True(Player.RunUntil(() => Host.Web.Requests.Count == 1, 5f));
            Assert.Equal("fb", Host.Web.Requests[0].network);
            return;
        }
        BaseResponse answer = null;
        // The callback must have fired before any frames run, and no web request may be made for
        // VK.
        AppController.GetInstance().SocialWorker.Invite(new InviteData("empty", "http://apps.facebook.com/candy_boom"), r => answer = r);
        Assert.NotNull(answer);
        Assert.Empty(Host.Web.Requests);
        Do("tap ShopButton");
        Assert.Equal(new[] { "BankWindow" }, Windows());
    }

    [Fact]
    public void FriendsBestScoresForTheBoardComeFromTheGameServer()
    {
        LogIn("tap FacebookButton");
        FriendsLevelScore received = null;
        AppController.GetInstance().SocialWorker.OnFriendScoreRecieved += s => received = s;
        Do("tap PlayButton");
        Assert.True(Player.RunUntil(() => received != null, 10f));
        Assert.Contains("friends/get_best_friends", Host.Game.Requests);
        // Friend scores arrive in this order: 2400, then 1800.
        Assert.Equal(new[] { 2400, 1800 }, received.Friends.Select(f => f.Score).ToArray());
    }

    [Theory]
    [InlineData(SocialNetworkType.Facebook)]
    [InlineData(SocialNetworkType.VK)]
    public void SharingAWheelPrizePostsToTheWall(SocialNetworkType network)
    {
        LogIn(network);
        // Spins up to six times and stops as soon as a post is recorded, since a spin's reward
        // screen may not lead to a post.
        for (int spin = 0; spin < 6 && Host.Web.Posts.Count == 0; spin++)
        {
            Do("tap WheelButton", "tap SpinButton");
            Assert.True(Player.RunUntil(() => Windows().SequenceEqual(new[] { "RewardWindow" }), 15f));
            Do("tap ShareButton");
            // Not asserted: a spin without a post just closes its window and spins again.
            Player.RunUntil(() => Host.Web.Posts.Count == 1, 3f);
            if (Windows().Length > 0) Do("tap CloseButton");
        }
        if (network == SocialNetworkType.VK)
        {
            Assert.Equal("vk", Host.Web.Posts.Single().network);
            Assert.Matches("^photo1001_1,http://apps.facebook.com/candy_boom$", Host.Web.Posts[0].fields["attachments"]);
            return;
        }
        Assert.Equal("fb", Host.Web.Posts.Single().network);
        Assert.Contains("Candy Boom", Host.Web.Posts[0].fields["name"]);
    }

    [Fact]
    public void TheRandomFriendsAvatarKeepsTurningAfterThePanelIsHiddenAndShown()
    {
        LogIn("tap FacebookButton");
        FriendPanel panel = Object.FindObjectOfType<FriendPanel>();
        Assert.True(Player.RunUntil(() => panel.RandomPersonAvatar.enabled, 10f));
        panel.gameObject.SetActive(false);
        // The renderer is turned off while the panel is inactive; reactivating the panel must turn
        // it back on.
        panel.RandomPersonAvatar.enabled = false;
        panel.gameObject.SetActive(true);
        Assert.True(Player.RunUntil(() => panel.RandomPersonAvatar.enabled, 10f), "the avatar stopped turning");
    }

    [Fact]
    public void FriendsAvatarsAreCachedAndReadFromTheCacheNextTime()
    {
        LogIn("tap FacebookButton");
        string cached = Path.Combine(Application.persistentDataPath, "avatars", "Facebook1002.png");
        Assert.True(Player.RunUntil(() => File.Exists(cached), 10f));
        byte[] png = File.ReadAllBytes(cached);
        // Byte 19 is the low byte of the PNG header's width, so the cached image reads as 16 wide
        // when the upper width bytes are zero.
        png[19] = 16;
        File.WriteAllBytes(cached, png);
        Start();
        // A 16-wide texture can only have come from the edited file, which proves the avatar was
        // read from the cache.
        Assert.True(Player.RunUntil(() => Object.FindObjectsOfType<FriendNode>().Any(n => n.ImageRenderer.material.mainTexture is Texture t && t.width == 16), 10f));
        AppController.GetInstance().SocialWorker.Logout(() => { });
        Player.Run(1f);
        Object.FindObjectOfType<FriendPanel>().RefreshPanel();
        // After logout and a refresh, every friend node must show its default avatar.
        Assert.All(Object.FindObjectsOfType<FriendNode>(), n => Assert.True(n.DefaultAvatar.activeSelf, n.name + " shows nothing"));
    }
}
