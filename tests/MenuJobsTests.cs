/*
 * Drives the menu screen. Language and sound choices must survive a restart by Start. Help and
 * exit windows open and close. A shop purchase is saved, and an old save file is taken over only
 * once. BackgroundJobsTests pauses and resumes the app to check reminders and tracker events.
 */
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

public class MenuJobsTests : PlayerWorld
{
    /// <summary>
    /// Takes the last button with that name and reads the sprite of its first child tk2dSprite;
    /// that sprite shows the on or off state.
    /// </summary>
    static string Sprite(string button) { return Object.FindObjectsOfType<tk2dUIItem>().Last(b => b.name == button).GetComponentInChildren<tk2dSprite>().spriteName; }

    [Fact]
    public void LanguageButtonsSwitchTheTextsAndTheChoiceOutlivesARestart()
    {
        Assert.Equal("Play", Label("PlayLabel"));
        // LanguageButton1 switches the texts to Russian. After Start, both the label and the main
        // LanguageButton still show that choice.
        Do("tap LanguageButton1");
        Assert.Equal("Играть", Label("PlayLabel"));
        Start();
        Assert.Equal("Играть", Label("PlayLabel"));
        Assert.Equal(LangType.RU, Object.FindObjectsOfType<MenuGUILanguageButton>().First(b => b.name == "LanguageButton").Language);
    }

    [Fact]
    public void MusicAndSoundTurnOffAndStayOffAfterARestart()
    {
        Assert.True(AppController.GetInstance().TitleMusic.isPlaying);
        Do("tap MusicButton", "tap SoundButton");
        // Music stops as soon as the button is tapped, before any restart.
        Assert.False(AppController.GetInstance().TitleMusic.isPlaying);
        Assert.Equal("btnSoundOff", Sprite("SoundButton"));
        Start();
        Assert.False(AppController.GetInstance().TitleMusic.isPlaying);
        Assert.Equal("btnMusicOff", Sprite("MusicButton"));
        Assert.False(UserDataHolder.Options.Sound);
    }

    [Fact]
    public void HelpOpensAndCloses()
    {
        Do("tap HelpButton");
        Assert.Equal(new[] { "HelpWindow" }, Windows());
        Do("tap CloseButton");
        Assert.Empty(Windows());
    }

    [Fact]
    public void ExitButtonAndEscapeOpenTheExitPromptWhoseExitQuits()
    {
        Do("tap Menu/ExitButton");
        Assert.Equal(new[] { "GameExitWindow" }, Windows());
        // BackButton closes the prompt and escape opens it again.
        Do("tap BackButton", "key escape");
        Assert.Equal(new[] { "GameExitWindow" }, Windows());
        // The game must not quit until ExitButton is tapped.
        Assert.False(Application.hasQuit);
        Do("tap ExitButton");
        Assert.True(Application.hasQuit);
    }

    [Fact]
    public void ProgressOutlivesARestartAndAnOldSaveIsTakenOverOnce()
    {
        // Buying a hoop costs 100 coins and raises hoops from 5 to 6. The values read after Start
        // come from the save.
        Do("tap ShopButton", "tap GoodsHoop");
        Assert.Equal(new[] { "ShopInfoWindow" }, Windows());
        Start();
        Assert.Equal("1400", Label("candiesCount"));
        Assert.Equal(6, UserDataHolder.GetBonus(BonusTypes.Hoop));

        const string old = "/data/data/com.obviren.candyboom/app_data/gameSettings.json";
        Directory.CreateDirectory(Path.GetDirectoryName(old));
        try
        {
            // The old file's coins are shown multiplied by 100, so 7 becomes 700, and lives become
            // 3.
            File.WriteAllText(old, "{\"coins\":7,\"live\":3,\"bonus1\":1,\"bonus2\":2,\"bonus3\":4,\"level\":2,\"scores\":150}");
            Start();
            Assert.Equal("700", Label("candiesCount"));
            Assert.Equal("3", Label("livesCount"));
            // A second old file with 9 coins is ignored. The 700 coins stay, which shows the
            // takeover happens only once.
            File.WriteAllText(old, "{\"coins\":9}");
            Start();
            Assert.Equal("700", Label("candiesCount"));
        }
        finally { File.Delete(old); }
    }
}

public class BackgroundJobsTests : PlayerWorld
{
    /// <summary>
    /// Counts the hours from 9:00 up to, but not including, 21:00.
    /// </summary>
    static bool Daytime(System.DateTime t) { return t.Hour >= 9 && t.Hour < 21; }

    [Fact]
    public void PauseSchedulesTheDaytimeRemindersAndResumeCancelsThem()
    {
        Do("tap PlayButton", "wait 1", "pause");
        var scheduled = LocalNotificationManager.Scheduled;
        Assert.All(scheduled, n => Assert.True(Daytime(n.Due)));
        // The lives reminder, 30 minutes from now, is scheduled exactly when that time falls in
        // the daytime. The other reminders use the same time on the next day.
        Assert.Equal(Daytime(System.DateTime.Now.AddMinutes(30)), scheduled.Any(n => n.Message.Contains("lives are restored")));
        Assert.Equal(Daytime(System.DateTime.Now.AddMinutes(30).AddDays(1)), scheduled.Any(n => !n.Message.Contains("lives are restored")));
        Do("resume");
        Assert.Empty(LocalNotificationManager.Scheduled);
    }

    [Fact]
    public void StartUpAndLevelStartEventsReachTheTrackerWithTheDeviceFields()
    {
        Do("tap PlayButton", "wait 1");
        // The result of this wait is not checked; the assertions below check the events.
        Player.RunUntil(() => Events().Length >= 3, 5f);
        Assert.Contains(Events(), e => e.Contains("\"event\":\"run\""));
        string start = Events().Single(e => e.Contains("\"event\":\"new game\""));
        Assert.Contains("\"device_model\":\"Stand-in device\"", start);
        // The new game event carries 4 attempts, the lives left after Play spends one.
        Assert.Contains("\"balance_attempts\":4", start);
        Assert.Contains("\"event_id\":\"2.4\"", start);
    }
}
