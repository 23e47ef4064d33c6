using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;

/// <summary>
/// Plays the Unity player's part: starts the stand-in servers, registers the scenes, loads the preloader and
/// turns a player's commands into taps, swipes and keys.
/// </summary>
public class Player : IDisposable
{
    public const string TrackerUrl = "http://tracker.example/";
    public readonly Servers.GameServer Game;
    public readonly Servers.SocialWebServer Web;
    readonly bool ownServers;

    /// <summary>Starts the game; the outside servers are started too unless running ones are given, as they outlive a restart.</summary>
    public Player(string dataFolder, Servers.GameServer game = null, Servers.SocialWebServer web = null)
    {
        Application.persistentDataPath = dataFolder;
        Directory.CreateDirectory(dataFolder);
        ownServers = game == null;
        Game = game ?? new Servers.GameServer();
        Web = web ?? new Servers.SocialWebServer(Game.Port);
        Web.Route(TrackerUrl);
        if (ownServers) Web.SeedProgress(Game);
        Engine.Reset();
        Scenes.Register();
        Application.LoadLevel("preloader");
    }

    /// <summary>Runs frames of dt game seconds for the given real time, pacing them to the clock.</summary>
    public static void Run(float seconds, float dt = 1f / 30f)
    {
        DateTime end = DateTime.Now.AddSeconds(seconds);
        while (DateTime.Now < end && !Application.hasQuit)
        {
            DateTime next = DateTime.Now.AddSeconds(dt);
            Engine.Step(dt);
            TimeSpan rest = next - DateTime.Now;
            if (rest > TimeSpan.Zero) System.Threading.Thread.Sleep(rest);
        }
    }

    /// <summary>Runs until the condition holds or the time is up.</summary>
    public static bool RunUntil(Func<bool> condition, float seconds)
    {
        for (DateTime end = DateTime.Now.AddSeconds(seconds); !condition() && DateTime.Now < end && !Application.hasQuit;) Run(0.1f);
        return condition();
    }

    /// <summary>Carries out one command; false when it is not understood.</summary>
    public bool Command(string line)
    {
        string[] w = line.Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries);
        if (w.Length == 0) return true;
        switch (w[0])
        {
            case "tap": return Tap(string.Join(" ", w.Skip(1)));
            case "swap": return w.Length == 5 && Swap(int.Parse(w[1]), int.Parse(w[2]), int.Parse(w[3]), int.Parse(w[4]));
            case "key": if (w.Length > 1 && w[1] == "escape") { Input.TapKey(KeyCode.Escape); return true; } return false;
            case "wait": Run(float.Parse(w[1], System.Globalization.CultureInfo.InvariantCulture)); return true;
            case "look": Console.Write(Look()); return true;
            case "pause": Engine.Broadcast("OnApplicationPause", true); return true;
            case "resume": Engine.Broadcast("OnApplicationPause", false); return true;
            case "quit": Application.Quit(); return true;
            default: return false;
        }
    }

    /// <summary>Presses the newest visible button of that name (or the button inside the object of that name), the one on top.</summary>
    public bool Tap(string name)
    {
        tk2dUIItem item = UnityEngine.Object.FindObjectsOfType<Transform>().Where(t => t.name == name || Path(t) == name || Path(t).EndsWith("/" + name))
            .Select(t => t.GetComponentInChildren<tk2dUIItem>()).LastOrDefault(i => i != null && i.HasListeners);
        if (item == null) { Console.WriteLine("No button \"" + name + "\" on the screen."); return false; }
        item.Press();
        return true;
    }

    /// <summary>Drags the tile at one cell onto a neighbour, as a finger does.</summary>
    public bool Swap(int col, int row, int toCol, int toRow)
    {
        BaseItem[,] field = Field();
        BaseItem from = field?[col, row], to = field?[toCol, toRow];
        if (from == null || to == null) { Console.WriteLine("No tile there."); return false; }
        Input.SetMouseButton(true);
        Input.Touch(from.gameObject, "OnMouseDown");
        Engine.Step();
        Input.Touch(to.gameObject, "OnMouseEnter");
        Input.SetMouseButton(false);
        Input.Touch(to.gameObject, "OnMouseUp");
        return true;
    }

    /// <summary>The board's tiles, [column, row], or its back field of jars.</summary>
    static BaseItem[,] Field(string name = "_mainField")
    {
        FieldController fc = UnityEngine.Object.FindObjectOfType<FieldController>();
        return fc == null ? null : (BaseItem[,])typeof(FieldController).GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(fc);
    }

    /// <summary>What the screen shows: the open windows, the visible labels and buttons, and the board.</summary>
    public static string Look()
    {
        System.Text.StringBuilder s = new System.Text.StringBuilder();
        s.AppendLine("Scene: " + Application.loadedLevelName);
        string[] windows = UnityEngine.Object.FindObjectsOfType<BaseWindow>().Select(w => w.GetType().Name).ToArray();
        s.AppendLine("Windows: " + (windows.Length == 0 ? "none" : string.Join(", ", windows)));
        foreach (TextMesh t in UnityEngine.Object.FindObjectsOfType<TextMesh>().Where(t => !string.IsNullOrEmpty(t.text)))
            s.AppendLine("  " + t.name + ": " + t.text.Replace("\n", " "));
        string[] buttons = UnityEngine.Object.FindObjectsOfType<tk2dUIItem>().Where(b => b.HasListeners).Select(ButtonLabel).ToArray();
        if (buttons.Length > 0) s.AppendLine("Buttons: " + string.Join(", ", buttons));
        BaseItem[,] field = Field(), back = Field("_backField");
        if (field != null)
            for (int row = 0; row < field.GetLength(1); row++)
            {
                s.Append("  ");
                for (int col = 0; col < field.GetLength(0); col++) s.Append(Letter(field[col, row]));
                s.Append("   ");
                for (int col = 0; col < back.GetLength(0); col++) s.Append(back[col, row] is Jar ? 'J' : '.');
                s.AppendLine();
            }
        return s.ToString();
    }

    static string Path(Transform t) { return t.parent == null ? t.name : Path(t.parent) + "/" + t.name; }

    /// <summary>A button's name, with its parent's where another visible button has the same name.</summary>
    static string ButtonLabel(tk2dUIItem b)
    {
        MenuGUILanguageButton lang = b.GetComponent<MenuGUILanguageButton>();
        bool twin = UnityEngine.Object.FindObjectsOfType<tk2dUIItem>().Count(o => o.name == b.name && o.HasListeners) > 1;
        string name = twin && b.transform.parent != null ? b.transform.parent.name + "/" + b.name : b.name;
        tk2dBaseSprite sprite = b.GetComponentInChildren<tk2dBaseSprite>();
        if (sprite != null && !string.IsNullOrEmpty(sprite.spriteName)) name += " [" + sprite.spriteName + "]";
        return lang == null ? name : name + " (" + lang.Language + ")";
    }

    static char Letter(BaseItem item)
    {
        if (item == null) return '.';
        switch (item.Type)
        {
            case ItemType.Hole: return '#';
            case ItemType.RunFish: return '*';
            default:
                char c = item.Type >= ItemType.FishRed && item.Type <= ItemType.FishWhite ? "RGBYPOW"[item.Type - ItemType.FishRed] : '?';
                Fish fish = item as Fish;
                return fish != null && fish.GetSuperType() != FigureType.Simple ? char.ToLower(c) : c;
        }
    }

    public void Dispose()
    {
        Engine.Reset();
        if (!ownServers) return;
        Web.Dispose();
        Game.Dispose();
    }
}
