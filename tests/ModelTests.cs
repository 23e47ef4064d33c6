using JsonObject;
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

    [Fact]
    public void JsonMissingKeysReadAsDefaultsAndNullCellsKeepTheirPlace()
    {
        JSON json = new JSON("{\"a\":[{\"x\":1},null,{\"x\":3}],\"n\":2.5}");
        Assert.Equal(0, json.ToInt("missing"));
        Assert.Null(json.ToString("missing"));
        Assert.Empty(json.ToArray<JSON>("missing"));
        Assert.Equal(0, json.ToJSON("missing").ToJSON("error").ToInt("error_code"));
        JSON[] cells = new JSON(json.serialized).ToArray<JSON>("a");
        Assert.Equal(3, cells.Length);
        Assert.Null(cells[1]);
        Assert.Equal(3, cells[2].ToInt("x"));
    }
}
