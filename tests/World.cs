using System;
using System.IO;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>A fresh player for each test: no objects, empty saves in a folder of its own.</summary>
public abstract class World : IDisposable
{
    protected World()
    {
        Engine.Reset();
        Application.persistentDataPath = Path.Combine(Path.GetTempPath(), "game-tests", Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(Application.persistentDataPath);
    }

    public virtual void Dispose() { Engine.Reset(); }

    /// <summary>Forgets the PlayerPrefs read into memory, as a new process of the game would.</summary>
    public static void ForgetLoadedPrefs()
    {
        typeof(PlayerPrefs).GetField("values", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).SetValue(null, null);
    }
}

/// <summary>A fresh player with the two stand-in servers running and the game's outside addresses sent to them.</summary>
public abstract class OnlineWorld : World
{
    public const string TrackerUrl = "http://tracker.example/";
    protected readonly Servers.GameServer Game = new Servers.GameServer();
    protected readonly Servers.SocialWebServer Web;

    protected OnlineWorld()
    {
        Web = new Servers.SocialWebServer(Game.Port);
        Web.Route(TrackerUrl);
        Web.SeedProgress(Game);
    }

    /// <summary>Runs frames of 0.05 s game time, paced to real time as the servers are, until the condition holds.</summary>
    protected static void RunUntil(System.Func<bool> condition, float seconds = 20f)
    {
        for (float t = 0; t < seconds && !condition(); t += 0.05f)
        {
            Engine.Step(0.05f);
            System.Threading.Thread.Sleep(50);
        }
        Assert.True(condition(), "the game did not get there in time");
    }

    public override void Dispose()
    {
        base.Dispose();
        Web.Dispose();
        Game.Dispose();
    }
}
