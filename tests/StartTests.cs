using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>The game as the host starts it: its scenes, its servers, a fresh save folder.</summary>
public abstract class PlayerWorld : IDisposable
{
    protected readonly string Folder = Path.Combine(Path.GetTempPath(), "game-tests", Guid.NewGuid().ToString("N"));
    protected Player Host;
    readonly Servers.GameServer game = new Servers.GameServer();
    Servers.SocialWebServer web;

    /// <summary>A new device: no network's SDK remembers a sign-in.</summary>
    protected PlayerWorld()
    {
        web = new Servers.SocialWebServer(game.Port);
        web.SeedProgress(game);
        FB.Logout();
        Start();
    }

    /// <summary>Starts the game, or starts it again as after the player closed it; the outside web too, if asked.</summary>
    protected void Start(bool newWeb = false)
    {
        Host?.Dispose();
        if (newWeb) { web.Dispose(); web = new Servers.SocialWebServer(game.Port); }
        typeof(MenuGUIController).GetField("firstLaunch", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).SetValue(null, true);
        World.ForgetLoadedPrefs();
        Host = new Player(Folder, game, web);
        Assert.True(Player.RunUntil(() => Application.loadedLevelName == "menu", 15f));
        Player.Run(1.2f);
    }

    protected static string Label(string name)
    {
        return UnityEngine.Object.FindObjectsOfType<TextMesh>().Last(t => t.name == name).text;
    }

    protected static string[] Windows()
    {
        return UnityEngine.Object.FindObjectsOfType<BaseWindow>().Select(w => w.GetType().Name).ToArray();
    }

    /// <summary>The tracker's events so far, copied under the web stand-in's lock as its requests add to them.</summary>
    protected string[] Events()
    {
        lock (Host.Web.Events) return Host.Web.Events.ToArray();
    }

    protected void Do(params string[] commands)
    {
        foreach (string c in commands) { Assert.True(Host.Command(c), c); Player.Run(0.3f); }
    }

    public virtual void Dispose()
    {
        Host.Dispose();
        web.Dispose();
        game.Dispose();
    }
}

public class StartTests : PlayerWorld
{
    [Fact]
    public void PreloaderLeadsToTheMenuWithTheNewPlayersLabels()
    {
        Assert.Equal("menu", Application.loadedLevelName);
        Assert.Equal("5", Label("livesCount"));
        Assert.Equal("1500", Label("candiesCount"));
        Assert.Equal("1", Label("PlayerLevelLabel"));
        Assert.Empty(Windows());
    }
}
