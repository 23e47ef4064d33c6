/*
 * Plays whole games on a scripted board through to their endings: meeting every goal, running out
 * of moves, the offer at three moves left, and leaving for the menu. Each test builds its board
 * with Play from BoardWorld and then swipes, taps and waits on the player. It checks the windows
 * that open, the labels, and the saved coins, experience, lives and tracker events.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class BoardEndTests : BoardWorld
{
    /// <summary>
    /// Swapping (2,0) with (3,0) turns row 0 from "rrbrpoyg" into "rrrbpoyg", which gives three
    /// reds at the top. Most of the tests here start with that swap.
    /// </summary>
    static readonly string[] Plain = {
        "rrbrpoyg", "gbrpoygb", "bypoygbp", "ypoygbpo", "poygbpoy", "oygbpoyg", "ygbpoygb", "gbpoygbp" };
    /// <summary>
    /// There is one jar at column 0, row 0, under the red line made by the first swap. With the
    /// default goal of one jar, that single swap meets every goal.
    /// </summary>
    static readonly string[] JarUnderTheLine = { "J.......", "........", "........", "........", "........", "........", "........", "........" };

    [Fact]
    public void MeetingEveryGoalShowsTheBonusNoticeAndTheNextBoardWithAHundredAMoveLeft()
    {
        Play(Plain, JarUnderTheLine, moves: 10);
        // Host.Swap only starts the swipe. The Swap helper would wait for the board to become
        // idle, and the test needs to catch the bonus window while it is opening.
        Host.Swap(2, 0, 3, 0);
        Assert.True(Player.RunUntil(() => Windows().Contains("BonusGameWindow"), 10f));
        Assert.True(Player.RunUntil(() => Windows().Length == 0 && !Locked, 15f));
        // The line of three is worth 15 points, and each of the 9 moves left (10 minus the one
        // spent) is worth 100. That makes at least 915.
        Assert.True(Points >= 15 + 9 * 100, "points: " + Points);
        Assert.Equal(1, AppController.GetInstance().currentTry);
        Assert.Equal("game", Application.loadedLevelName);
        Assert.DoesNotContain(Field.Cast<BaseItem>(), i => i == null);
    }

    [Fact]
    public void OutOfMovesTwoHundredCoinsBuyFifteenMoreAndDecliningEndsTheRunWithItsScore()
    {
        Play(Plain, moves: 1);
        // There is no life timer text before the game ends.
        Assert.Equal("", Label("TimerText"));
        Swap(2, 0, 3, 0);
        Assert.True(Player.RunUntil(() => Windows().Contains("EndMovesWindow"), 10f));
        // Buying costs 200 of the 1500 starting coins, which leaves 1300, and sets the counter to
        // 15 moves.
        Do("tap BuyButton");
        Assert.Equal(1300, UserDataHolder.GetCoins());
        Assert.Equal(15, Moves);
        Assert.Empty(Windows());
        int score = Points;

        Do("tap LooseButton");
        // After LooseButton the counter reads 1, so one more counted swap ends the moves again.
        // FindSwap picks a swap that makes a line, so the move is spent.
        Assert.Equal(1, Moves);
        int[] swap = FindSwap();
        Swap(swap[0], swap[1], swap[2], swap[3]);
        Assert.True(Player.RunUntil(() => Windows().Contains("EndMovesWindow"), 10f));
        Do("tap BackButton");
        Assert.Equal(new[] { "WinLevelWindow" }, Windows());
        Assert.True(Player.RunUntil(() => Label("TimerText") != "", 2f));
        // TrimStart removes any of the letters of "Score:" from the front. What is left must equal
        // the saved experience.
        Assert.Equal(UserDataHolder.GetPlayerExp().ToString(), Label("ScoreText").Replace(" ", "").TrimStart('S', 'c', 'o', 'r', 'e', ':'));
        Do("tap CloseButton");
        Assert.True(Player.RunUntil(() => Application.loadedLevelName == "menu", 10f));
        Assert.Equal(UserDataHolder.GetPlayerExp().ToString(), Label("PlayerExpLabel"));
        Assert.True(UserDataHolder.GetPlayerExp() >= score);
        // The result of this wait is not checked, because the assertion below checks the same
        // event.
        Player.RunUntil(() => Events().Any(e => e.Contains("\"event\":\"lose game\"")), 5f);
        Assert.Contains(Events(), e => e.Contains("\"event\":\"get extra moves\"") && e.Contains("\"coin_operations\":200"));
        Assert.Contains(Events(), e => e.Contains("\"event\":\"lose game\""));
        Start();
        Assert.Equal(UserDataHolder.GetPlayerExp().ToString(), Label("PlayerExpLabel"));
        // After the restart, lives still read 4. The one spent by Play has not come back.
        Assert.Equal("4", Label("livesCount"));
    }

    [Fact]
    public void ThreeMovesLeftOffersMoreMoves()
    {
        // With 4 moves, one swap leaves 3. That opens BuyLivesWindow, and its RestoreButton leads
        // on to EndMovesWindow.
        Play(Plain, moves: 4);
        Swap(2, 0, 3, 0);
        Assert.Equal(3, Moves);
        Assert.Equal(new[] { "BuyLivesWindow" }, Windows());
        Do("tap RestoreButton");
        Assert.Equal(new[] { "EndMovesWindow" }, Windows());
    }

    [Fact]
    public void LeavingTheBoardGoesThroughTheExitPromptAndTheScoreWindowToTheMenuWithALevelUpPrize()
    {
        // Experience is saved as 9990 before Start so the restarted game reads it. The points from
        // this board then lead to LevelUpWindow and player level 2.
        UserData saved = PlayerPrefsSaver.ReadUserData();
        saved.Exp = 9990;
        PlayerPrefsSaver.WriteUserData(saved);
        Start();
        Play(Plain);
        Swap(2, 0, 3, 0);
        // Escape and the field's own exit button both open ExitWindow. PlayButton there goes back
        // to the board.
        Do("key escape");
        Assert.Equal(new[] { "ExitWindow" }, Windows());
        Do("tap PlayButton");
        Assert.Empty(Windows());
        Do("tap FieldGUI/ExitButton");
        Assert.Equal(new[] { "ExitWindow" }, Windows());
        Do("tap BackButton");
        Assert.Equal(new[] { "WinLevelWindow" }, Windows());
        Do("tap CloseButton");
        Assert.Equal(new[] { "LevelUpWindow" }, Windows());
        // The level-up prize raises Tornado from its starting 5 to 6.
        Assert.Equal(6, UserDataHolder.GetBonus(BonusTypes.Tornado));
        Do("tap CloseButton");
        Assert.True(Player.RunUntil(() => Application.loadedLevelName == "menu", 10f));
        Assert.Equal("2", Label("PlayerLevelLabel"));
    }
}
