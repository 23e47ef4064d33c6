/*
 * Checks the board's rules one game at a time. It covers how a level file builds the board and its
 * goals, which swaps cost a move and score, how holes stop falling tiles, which lines make
 * specials, what specials clear, the shuffle and hint on a stuck board, and the boosters. Row,
 * Specials and Jumping read the live board, partly by reflection on private fields.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class BoardJobsTests : BoardWorld
{
    // No line and no move but those the tests make.
    static readonly string[] Plain = {
        "rrbrpoyg",
        "gbrpoygb",
        "bypoygbp",
        "ypoygbpo",
        "poygbpoy",
        "oygbpoyg",
        "ygbpoygb",
        "gbpoygbp" };

    /// <summary>
    /// Each row is written as eight capitals from column 0 to 7. A fish's letter comes from its
    /// offset from FishRed, RunFish is shown as R, and anything that is not a Fish is '#'. Example:
    /// the Plain row 0 reads "RRBRPOYG".
    /// </summary>
    static string Row(int row) { return new string(Enumerable.Range(0, 8).Select(c => Field[c, row] is Fish f ? "RGBYPOW"[f.Type == ItemType.RunFish ? 0 : f.Type - ItemType.FishRed] : '#').ToArray()); }
    /// <summary>
    /// Counts the fish anywhere on the board whose super type equals the one asked for.
    /// </summary>
    static int Specials(FigureType type) { return Field.Cast<BaseItem>().Count(i => i is Fish f && f.GetSuperType() == type); }

    [Fact]
    public void PlaySpendsALifeAndBuildsTheBoardWithItsGoals()
    {
        // The static Plain array is cloned so that editing rows here cannot change the board of
        // other tests.
        string[] rows = (string[])Plain.Clone();
        rows[7] = "HbpoygbH";
        // Row 7 has a hole at each end. The back rows put jars at (0,0) and (6,3), and the goal
        // asks for 2 jars.
        Play(rows, new[] { "J.......", "........", "........", "......J.", "........", "........", "........", "........" }, moves: 17, tasks: "{\"jar\":2}");
        // The 5 starting lives minus the one that Play spends.
        Assert.Equal(4, UserDataHolder.GetLives());
        Assert.Equal("RRBRPOYG", Row(0));
        Assert.Equal(ItemType.Hole, Field[0, 7].Type);
        // Jars live on the private back layer, which is indexed [column, row]. So back[6,3] is the
        // J in row 3, column 6.
        BaseItem[,] back = (BaseItem[,])typeof(FieldController).GetField("_backField", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).GetValue(Controller);
        Assert.True(back[0, 0] is Jar && back[6, 3] is Jar && back[1, 3] == null);
        Assert.Equal(17, Moves);
        Assert.Equal("2", Label("taskText"));
        Assert.Contains(Object.FindObjectsOfType<tk2dSprite>(), s => s.spriteName == "taskJar");
        Swap(2, 0, 3, 0);
        // The red line covers the jar at (0,0), which takes the goal count from 2 to 1.
        Assert.Equal("1", Label("taskText"));
    }

    [Fact]
    public void ALineClearsAndScoresWhileOtherSwapsCostNothing()
    {
        Play(Plain);
        // One swap is two columns apart and the other makes no line. Both leave row 0 unchanged,
        // moves at 25 and points at 0.
        Swap(0, 0, 2, 0);
        Swap(4, 0, 5, 0);
        Assert.Equal("RRBRPOYG", Row(0));
        Assert.Equal(25, Moves);
        Assert.Equal(0, Points);
        Swap(2, 0, 3, 0);
        Assert.Equal(24, Moves);
        // Three fish at 5 points each give at least 15. Cascades add more, always in steps of 5.
        Assert.True(Points >= 15 && Points % 5 == 0);
        // Row 0 no longer shows "RRRBPOYG", the result of the swap, so the line was cleared and
        // refilled.
        Assert.NotEqual("RRRBPOYG", Row(0));
        Assert.DoesNotContain(Field.Cast<BaseItem>(), i => i == null);
    }

    [Fact]
    public void RandomCellsTakeOnlyTheColoursTheLevelEnables()
    {
        // Every cell is random. The 0 in the first place of the chances keeps FishRed out, while
        // orange can still appear.
        Play(Enumerable.Repeat("........", 8).ToArray(), chances: "[0,1,1,1,1,1,0]");
        Assert.DoesNotContain(Field.Cast<BaseItem>(), i => i.Type == ItemType.FishRed);
        Assert.Contains(Field.Cast<BaseItem>(), i => i.Type == ItemType.FishOrange);
    }

    [Fact]
    public void TilesAboveAHoleStopOnItWhileTheCellsBelowAreRefilled()
    {
        string[] rows = (string[])Plain.Clone();
        // There is a hole at (2,3). Row 5 gets reds so that swapping (2,5) with (3,5) clears a
        // line below the hole.
        rows[3] = "ypHygbpo";
        rows[5] = "rrbrpoyg";
        Play(rows);
        BaseItem above = Field[2, 2];
        Swap(2, 5, 3, 5);
        // The tile above the hole stays the same object, because the hole stops it from falling.
        Assert.Same(above, Field[2, 2]);
        Assert.Equal(ItemType.Hole, Field[2, 3].Type);
        Assert.DoesNotContain(Field.Cast<BaseItem>(), i => i == null);
    }

    [Fact]
    public void OneSwapMakingTwoCrossesMakesTwoCrossSpecials()
    {
        // Swapping (3,3) with (4,3) makes row 3 "yrrrgggo". The reds meet column 3's reds in rows
        // 1 to 3, and the greens meet column 4's greens in rows 3 to 5. That is two crosses.
        Play(new[] { "rrbypoyg", "gbrroygb", "byprygbp", "yrrgrggo", "poyggpoy", "oygbgoyg", "ygbpoygb", "gbpoygbp" });
        Swap(3, 3, 4, 3);
        Assert.Equal(2, Specials(FigureType.Cross));
    }

    /// <summary>
    /// The test expects the game to shuffle this board without any swap.
    /// </summary>
    static readonly string[] NoMove = {
        "rgbyrgby", "byrgbyrg", "rgbyrgby", "byrgbyrg", "rgbyrgby", "byrgbyrg", "rgbyrgby", "byrgbyrg" };

    [Theory]
    [InlineData("rrbrpoyg", "gbrpoygb", "bypoygbp", 2, 0, 2, 1, FigureType.LongHorizontal)]
    [InlineData("rrbrrpoy", "gbrpoygb", "bypoygbp", 2, 0, 2, 1, FigureType.SuperLong)]
    [InlineData("rrbrpoyg", "gbrpoygb", "bgrpoygb", 2, 0, 3, 0, FigureType.Cross)]
    public void FourFiveAndCrossingLinesMakeTheirSpecials(string row0, string row1, string row2, int col, int row, int toCol, int toRow, FigureType made)
    {
        string[] rows = (string[])Plain.Clone();
        rows[0] = row0; rows[1] = row1; rows[2] = row2;
        Play(rows);
        Swap(col, row, toCol, toRow);
        Assert.Equal(1, Specials(made));
    }

    [Fact]
    public void SpecialsBlastTheirRowAColourOrBothWhenHitOrSwappedTogether()
    {
        Play(Plain);
        // The row special at (0,0) is inside the red line. Its 8 tiles at 5 points each give at
        // least 40.
        At(0, 0).ChangeSuperType(FigureType.LongHorizontal);
        Swap(2, 0, 3, 0);
        Assert.True(Points >= 8 * 5, "the row special clears its row: " + Points);

        int before = Points;
        At(3, 4).ChangeSuperType(FigureType.LongHorizontal);
        At(3, 5).ChangeSuperType(FigureType.LongVertical);
        Swap(3, 4, 3, 5);
        // A row and a column together are 8 + 8 − 1 = 15 tiles, so at least 75 points.
        Assert.True(Points - before >= 15 * 5, "two lines blast a row and a column: " + (Points - before));

        before = Points;
        At(5, 5).ChangeSuperType(FigureType.SuperLong);
        ItemType colour = Field[5, 6].Type;
        // The number of fish of the neighbour's colour is counted before the swap, because the
        // super fish clears that colour.
        int sameColour = Field.Cast<BaseItem>().Count(i => i.Type == colour);
        Swap(5, 5, 5, 6);
        Assert.True(Points - before >= sameColour * 5, "the super fish clears the colour: " + (Points - before));
    }

    [Fact]
    public void ABoardWithNoMoveIsShuffledAndAnIdleBoardHints()
    {
        Play(NoMove);
        // With no swap made, any row that differs from its capitalised NoMove row shows the
        // shuffle.
        Assert.True(Player.RunUntil(() => Enumerable.Range(0, 8).Any(r => Row(r) != NoMove[r].ToUpper()), 10f));
        Assert.True(Player.RunUntil(() => Field.Cast<BaseItem>().Any(i => i is SelectableItem s && Jumping(s)), 10f));
    }

    static bool Jumping(SelectableItem item)
    {
        // Reads the private jump flag by reflection; a hint makes a tile jump.
        return (bool)typeof(SelectableItem).GetField("_isJumpAnimationPlayed", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).GetValue(item);
    }

    [Fact]
    public void BoostersAreUsedWhenOwnedAndSoldForAHundredCoinsWhenNot()
    {
        Play(Plain);
        Do("tap HoopButton");
        Assert.True(Player.RunUntil(() => Points > 0 && !Locked, 10f));
        // Each booster starts at 5, so one use leaves 4. No move is spent, and Moves stays at 25.
        Assert.Equal(4, UserDataHolder.GetBonus(BonusTypes.Hoop));
        Assert.Equal("4", Label("HoopQuantity"));
        int before = Points;
        Do("tap DolphinButton");
        Assert.True(Player.RunUntil(() => Points > before && !Locked, 10f));
        Assert.Equal(4, UserDataHolder.GetBonus(BonusTypes.Dolphin));
        string[] rows = Enumerable.Range(0, 8).Select(Row).ToArray();
        Do("tap TornadoButton");
        Assert.True(Player.RunUntil(() => !Enumerable.Range(0, 8).Select(Row).SequenceEqual(rows) && !Locked, 10f));
        Assert.Equal(4, UserDataHolder.GetBonus(BonusTypes.Tornado));
        Assert.Equal(25, Moves);

        // Uses the last four tornadoes, from 3 left down to 0, waiting for the board to unlock
        // before each tap.
        for (int left = 3; left >= 0; left--)
        {
            Assert.True(Player.RunUntil(() => !Locked, 20f));
            Do("tap TornadoButton");
            Assert.Equal(left, UserDataHolder.GetBonus(BonusTypes.Tornado));
        }
        Assert.True(Player.RunUntil(() => !Locked, 20f));
        Do("tap TornadoButton");
        Assert.Equal(new[] { "BuyBonusIngameWindow" }, Windows());
        Do("tap BuyButton");
        // With no tornado left, the offered purchase costs 100 of the 1500 coins and gives exactly
        // one.
        Assert.Equal(1400, UserDataHolder.GetCoins());
        Assert.Equal(1, UserDataHolder.GetBonus(BonusTypes.Tornado));
    }

    [Theory]
    [InlineData("poygrbrr", 6, 0, FigureType.Cross, 6, 0, FigureType.Cross, 5, 0, 4, 0, ".......J", 1)]
    [InlineData("rrbrpoyg", 6, 3, FigureType.Cross, 6, 4, FigureType.LongVertical, 6, 3, 6, 4, ".......J", 7)]
    public void BlastsOnTheSeventhColumnReachTheLast(string row0, int col1, int row1, FigureType type1, int col2, int row2, FigureType type2,
        int col, int row, int toCol, int toRow, string jarRow, int jarAt)
    {
        string[] rows = { row0, "gbrpoygb", "bypoygbp", "ypoygbpo", "poygbpoy", "oygbpoyg", "ygbpoygb", "ggpgygbp" };
        string[] back = Enumerable.Repeat("........", 8).ToArray();
        back[jarAt] = jarRow;
        Play(rows, back);
        // Waits for the board to settle before the specials are placed.
        Player.Run(1f);
        At(col1, row1).ChangeSuperType(type1);
        At(col2, row2).ChangeSuperType(type2);
        Host.Swap(col, row, toCol, toRow);
        // The bonus window appears only once the jar in column 7 has been cleared.
        Assert.True(Player.RunUntil(() => Windows().Contains("BonusGameWindow"), 8f), "the jar in the last column stays");
    }
}
