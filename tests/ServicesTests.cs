/*
 * Unit-tests services under World without driving the menu. It covers task cloning, save defaults
 * and reading back after the cache is dropped, how sync merges local and remote progress, language
 * fallback, and fresh level data from LevelLoader.
 */
using UnityEngine;
using Xunit;

public class ServicesTests : World
{
    [Fact]
    public void TaskCloneKeepsTheOriginalCounters()
    {
        TaskData task = new TaskData();
        task.Tasks.Add(TaskType.jar, 6);
        // CloneTaskItems copies the task counters, so changing the copy leaves 6 in the original.
        // It shares the same Terms object.
        TaskData copy = task.CloneTaskItems();
        copy.Tasks[TaskType.jar] = 0;
        Assert.Equal(6, task.Tasks[TaskType.jar]);
        Assert.Same(task.Terms, copy.Terms);
    }

    [Fact]
    public void SaveHasDefaultsOnFirstRunAndReadsBackAfterARestart()
    {
        UserData fresh = PlayerPrefsSaver.ReadUserData();
        // On a first run the save starts with 1500 coins and 5 lives.
        Assert.Equal(1500, fresh.Coins);
        Assert.Equal(5, fresh.Lives);
        Assert.NotNull(PlayerPrefsSaver.ReadSocialDataContainer().UserProfile);

        fresh.Coins = 42;
        PlayerPrefsSaver.WriteUserData(fresh);
        UserOptions options = PlayerPrefsSaver.ReadUserOptions();
        options.Music = false;
        PlayerPrefsSaver.WriteUserOptions(options);
        // Drops the loaded prefs so the reads below come from storage, as after a restart.
        World.ForgetLoadedPrefs();

        Assert.Equal(42, PlayerPrefsSaver.ReadUserData().Coins);
        Assert.False(PlayerPrefsSaver.ReadUserOptions().Music);
        // Sound was never changed, so it keeps its default of true.
        Assert.True(PlayerPrefsSaver.ReadUserOptions().Sound);
    }

    [Fact]
    public void SyncSendsPlayedLevelsAndKeepsTheBetterResult()
    {
        UserData local = new UserData();
        local.Seasons[0].Levels[0].Score = 900;
        local.Seasons[0].Levels[1].Score = 100;
        AuthenticationMessageParams message = new AuthenticationMessageParams();
        SyncHelper helper = new SyncHelper();
        helper.PrepareMessage(local, message);
        // Unlocks are sent for all 26 entries. Only played levels carry scores: levels 0 and 1 do,
        // level 2 and season 1 are null.
        Assert.Equal(26, message.unlocked_levels.Length);
        Assert.True(message.unlocked_levels[0]);
        Assert.Equal(900, message.seasons[0].levels[0].score);
        Assert.Null(message.seasons[0].levels[2]);
        Assert.Null(message.seasons[1]);

        ServerDataModel.SocialPlayerData remote = new ServerDataModel.SocialPlayerData();
        remote.ReadFromJson("{\"success\":true,\"data\":{\"player\":{\"seasons\":{\"0\":{\"levels\":{\"0\":{\"score\":500},\"1\":{\"score\":700,\"stars\":2}}}},\"unlocked_levels\":{\"2\":{\"39\":true}}}}}");
        // The merge keeps the better score for each level. Level 0 keeps the local 900 over 500,
        // and level 1 takes the remote 700 over 100 along with its 2 stars. The remote unlock
        // opens season 2 and not season 1.
        helper.ChangeUserProgress(local, remote);
        Assert.Equal(900, local.Seasons[0].Levels[0].Score);
        Assert.Equal(700, local.Seasons[0].Levels[1].Score);
        Assert.Equal(2, local.Seasons[0].Levels[1].Stars);
        Assert.True(local.Seasons[2].IsOpened);
        Assert.False(local.Seasons[1].IsOpened);
    }

    [Fact]
    public void LanguagesWithoutATableFallBackToEnglish()
    {
        LangManager.LoadData();
        LangManager.ChangeLanguage(LangType.RU);
        Assert.Equal("Сегодня", LangManager.GetText(LangElement.Today));
        // French is chosen as the language but has no table, so its texts fall back to English.
        // Finnish picks EN outright.
        LangManager.ChangeLanguage(LangManager.ChooseDefaultLanguage(SystemLanguage.French));
        Assert.Equal(LangType.FR, LangManager.CurrentLanguage);
        Assert.Equal("Today", LangManager.GetText(LangElement.Today));
        Assert.Equal(LangType.EN, LangManager.ChooseDefaultLanguage(SystemLanguage.Finnish));
    }

    [Fact]
    public void EveryLoadGivesAFreshBoardWhoseJarGoalsItCanMeet()
    {
        LevelLoader loader = new LevelLoader();
        LevelFieldData first = loader.GetCandyBoomLevel();
        first.MainField[0, 1] = ItemType.FishRed;
        // Each load gives a new array, so the edit to first does not show in second.
        LevelFieldData second = loader.GetCandyBoomLevel();
        Assert.Equal(ItemType.RandomFish, second.MainField[0, 1]);
        Assert.Equal(ItemType.Hole, second.MainField[0, 0]);
        int jars = 0;
        foreach (ItemType cell in second.BackField) if (cell == ItemType.Jar) jars++;
        // The jar goal equals the number of jars in the back field.
        Assert.Equal(jars, second.Task.Tasks[TaskType.jar]);
        Assert.True(second.Task.Terms.IsHasMoves);
        Assert.True(second.Task.Terms.Bronze < second.Task.Terms.Silver && second.Task.Terms.Silver < second.Task.Terms.Gold);
    }
}
