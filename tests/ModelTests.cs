/*
 * Round-trips a UserData through ToJsonString and ReadFormJson, checking plain fields, a nested
 * level score and WheelLastDay.
 */
using Xunit;

public class ModelTests
{
    [Fact]
    public void UserDataReadsBackWhatItWrote()
    {
        UserData data = new UserData { Coins = 321, Lives = 2, Hoops = 9, TotalPurchased = 1.5f };
        data.Seasons[0].Levels[3].Score = 4500;
        UserData read = new UserData();
        read.ReadFormJson(data.ToJsonString());
        Assert.Equal(321, read.Coins);
        Assert.Equal(2, read.Lives);
        Assert.Equal(9, read.Hoops);
        Assert.Equal(1.5f, read.TotalPurchased);
        Assert.Equal(4500, read.Seasons[0].Levels[3].Score);
        Assert.Equal(data.WheelLastDay, read.WheelLastDay);
    }
}
