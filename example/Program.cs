using System;
using System.Collections.Concurrent;
using System.IO;
using System.Threading;
using UnityEngine;

/// <summary>
/// The start: plays the game in real time and reads commands, one a line, from standard input:
/// tap NAME, swap COL ROW COL ROW, key escape, wait SECONDS, look, pause, resume, quit.
/// The first argument, if any, is the folder that keeps the player's saves.
/// </summary>
public static class Program
{
    public static int Main(string[] args)
    {
        string data = args.Length > 0 ? args[0] : Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "match3-player");
        Debug.enabled = Environment.GetEnvironmentVariable("GAME_LOG") == "1";
        if (int.TryParse(Environment.GetEnvironmentVariable("GAME_SEED"), out int seed)) UnityEngine.Random.InitState(seed);
        BlockingCollection<string> lines = new BlockingCollection<string>();
        new Thread(() => { string l; while ((l = Console.ReadLine()) != null) lines.Add(l); lines.CompleteAdding(); }) { IsBackground = true }.Start();

        using (Player player = new Player(data))
        {
            Player.RunUntil(() => Application.loadedLevelName == "menu", 15f);
            Player.Run(1.2f);
            while (!Application.hasQuit)
            {
                if (lines.TryTake(out string line, 0))
                {
                    Console.WriteLine("> " + line);
                    if (!player.Command(line)) Console.WriteLine("Commands: tap NAME, swap COL ROW COL ROW, key escape, wait SECONDS, look, pause, resume, quit");
                    Player.Run(0.5f);
                }
                else if (lines.IsCompleted) Application.Quit();
                else Player.Run(0.1f);
            }
        }
        return 0;
    }
}
