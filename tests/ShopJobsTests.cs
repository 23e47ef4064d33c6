/*
 * Checks the shop, the bank, the ad reward and the wheel, and then LivesJobsTests checks spending,
 * regaining and lacking lives. Billing refuses a purchase unless ApproveNextPurchaseForTest is
 * called first. Each test taps through the menu and reads coins and lives back from
 * UserDataHolder.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class ShopJobsTests : PlayerWorld
{
    /// <summary>
    /// Single fails unless exactly one window of type T exists.
    /// </summary>
    static T Window<T>() where T : BaseWindow { return Object.FindObjectsOfType<T>().Single(); }

    [Fact]
    public void CoinPackagesGoToBillingWhichAnswersUnpaidUnlessATestPays()
    {
        Do("tap ShopButton", "tap Package2");
        Assert.Equal(new[] { "InfoWindow" }, Windows());
        // Without approval, billing fails and the coins stay at 1500.
        Assert.Equal("Purchase Failed", Label("Message"));
        Assert.Equal(1500, UserDataHolder.GetCoins());

        OnePF.OpenIAB.ApproveNextPurchaseForTest();
        Do("tap CloseButton", "tap ShopButton", "tap Package2");
        Assert.Equal(new[] { "RewardWindow" }, Windows());
        // Approval covers only the next purchase. Package2 takes the coins from 1500 to 4000, and
        // Package3 afterwards adds nothing.
        Assert.Equal(4000, UserDataHolder.GetCoins());
        Do("tap CloseButton", "tap ShopButton", "tap Package3");
        Assert.Equal(4000, UserDataHolder.GetCoins());
    }

    [Fact]
    public void TheBankOpensOnThePageEachButtonAsksFor()
    {
        Do("tap LivesButton");
        // LivesButton opens the bank at page offset −760, and CandiesButton opens it at 0.
        Assert.Equal(-760f, Window<BankWindow>().Pages.localPosition.x);
        Do("tap BankWindow(Clone)/CloseButton", "tap CandiesButton");
        Assert.Equal(0f, Window<BankWindow>().Pages.localPosition.x);
    }

    [Fact]
    public void AnAdPaysThirtyCoinsAndLeavesTodaysFreeSpin()
    {
        Do("tap ShopButton", "tap AdsButton");
        Assert.Equal(new[] { "RewardWindow" }, Windows());
        // An ad adds 30 coins, 1500 to 1530, and the wheel still offers the free "SPIN".
        Assert.Equal(1530, UserDataHolder.GetCoins());
        Do("tap CloseButton", "tap WheelButton");
        Assert.Equal("SPIN", Label("SpinButtonText"));
    }

    [Fact]
    public void GoodsCostAHundredCoinsAndTooFewCoinsSayNoMoney()
    {
        Do("tap ShopButton", "tap GoodsLives");
        // A life costs 100 coins, 1500 to 1400, and raises lives from 5 to 6.
        Assert.Equal(1400, UserDataHolder.GetCoins());
        Assert.Equal(6, UserDataHolder.GetLives());
        UserData poor = PlayerPrefsSaver.ReadUserData();
        poor.Coins = 50;
        PlayerPrefsSaver.WriteUserData(poor);
        Start();
        Do("tap ShopButton", "tap GoodsTornado");
        Assert.Equal(new[] { "ShopInfoWindow" }, Windows());
        // At 50 coins, below the 100 price, the tornado count and the coins stay as they were.
        // ShareButton then leads to the bank.
        Assert.Equal("NO MORE LOLLYPOPS", Label("Message"));
        Assert.Equal(5, UserDataHolder.GetBonus(BonusTypes.Tornado));
        Assert.Equal(50, UserDataHolder.GetCoins());
        Do("tap ShareButton");
        Assert.Contains("BankWindow", Windows());
    }

    [Fact]
    public void TheFirstSpinOfTheDayIsFreeAndTheNextCostsAHundred()
    {
        Do("tap WheelButton", "tap SpinButton");
        Assert.True(Player.RunUntil(() => Windows().SequenceEqual(new[] { "RewardWindow" }), 15f));
        // The free spin's reward leaves the coins at 1500. The second spin costs 100.
        Assert.Equal(1500, UserDataHolder.GetCoins());
        Do("tap CloseButton", "tap WheelButton");
        Assert.Equal("SPIN for 100", Label("SpinButtonText"));
        Do("tap SpinButton");
        Assert.Equal(1400, UserDataHolder.GetCoins());
    }
}

public class LivesJobsTests : PlayerWorld
{
    [Fact]
    public void PlaySpendsALifeThatComesBackAfterThirtyMinutes()
    {
        Assert.Equal("", Label("TimerText"));
        Do("tap PlayButton", "wait 1");
        Assert.Equal("game", Application.loadedLevelName);
        Assert.Equal(4, UserDataHolder.GetLives());
        Do("tap FieldGUI/ExitButton", "tap BackButton", "tap CloseButton", "wait 2");
        // After Play spends a life, the restore timer shows 29 minutes and some seconds.
        Assert.Matches("^29:\\d\\d$", Label("TimerText"));
        UserData saved = PlayerPrefsSaver.ReadUserData();
        // Moving the last life time 31 minutes back, past the 30-minute restore, refills lives to
        // 5 on Start.
        saved.LiveTime = System.DateTime.Now.AddMinutes(-31).ToString(UserData.TIME_PATTERN);
        PlayerPrefsSaver.WriteUserData(saved);
        Start();
        Assert.Equal("5", Label("livesCount"));
    }

    /// <summary>Also on a device whose culture writes times with dots, as id-ID does.</summary>
    [Theory]
    [InlineData("")]
    [InlineData("id-ID")]
    public void WithNoLivesPlayOpensTheCountdownWhoseButtonOpensTheLivesPage(string culture)
    {
        System.Globalization.CultureInfo device = System.Globalization.CultureInfo.CurrentCulture;
        // The culture is changed only for this run and restored in finally, so later tests see the
        // device culture again.
        if (culture != "") System.Globalization.CultureInfo.CurrentCulture = new System.Globalization.CultureInfo(culture);
        try { NoLivesCountdown(); } finally { System.Globalization.CultureInfo.CurrentCulture = device; }
    }

    void NoLivesCountdown()
    {
        UserData saved = PlayerPrefsSaver.ReadUserData();
        saved.Lives = 0;
        // The time is written with the invariant culture, so the saved text is the same under
        // id-ID.
        saved.LiveTime = System.DateTime.Now.AddMinutes(-10).ToString(UserData.TIME_PATTERN, System.Globalization.CultureInfo.InvariantCulture);
        PlayerPrefsSaver.WriteUserData(saved);
        Start();
        // 30 minus the 10 minutes already passed leaves 20. A few seconds into the countdown it
        // reads 19:5x.
        Assert.Matches("^19:5\\d$", Label("livesTimer"));
        Do("tap PlayButton");
        Assert.Equal(new[] { "NoMoreLivesWindow" }, Windows());
        Assert.Matches("^19:5\\d$", Label("TimerText"));
        Do("tap BuyButton");
        // BuyButton in NoMoreLivesWindow opens the bank on the lives page at −760.
        Assert.Equal(-760f, Object.FindObjectsOfType<BankWindow>().Single().Pages.localPosition.x);
    }
}
