using System;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

/// <summary>A board of the test's own: its level file stands in for the game's, and the refills follow a seed.</summary>
public abstract class BoardWorld : PlayerWorld
{
    readonly string resources = Path.Combine(Path.GetTempPath(), "game-tests", Guid.NewGuid().ToString("N"), "Resources");
    readonly string original = Resources.root;

    /// <summary>Plays the board: rows top first, letters r g b y p o w for fish, H for a hole; J in the back rows for a jar.</summary>
    protected void Play(string[] rows, string[] back = null, int moves = 25, string tasks = "{\"jar\":1}", int seed = 1, string chances = "[1,1,1,1,1,1,0]")
    {
        CopyDirectory(original, resources);
        string level = "{\"columns\":8,\"rows\":8,\"chances\":" + chances + ",\"field\":[" + string.Join(",", rows.Select(r => "\"" + r + "\"")) + "]," +
            "\"back\":[" + string.Join(",", (back ?? Enumerable.Repeat("........", 8).ToArray()).Select(r => "\"" + r + "\"")) + "]," +
            "\"tasks\":" + tasks + ",\"moves\":" + moves + ",\"time\":0,\"bronze\":1000,\"silver\":2000,\"gold\":3000}";
        File.WriteAllText(Path.Combine(resources, "Levels", "candyboom.json"), level);
        Resources.root = resources;
        UnityEngine.Random.InitState(seed);
        Do("tap PlayButton");
        Assert.True(Player.RunUntil(() => Field != null && !Locked, 10f));
    }

    static void CopyDirectory(string from, string to)
    {
        foreach (string dir in Directory.GetDirectories(from, "*", SearchOption.AllDirectories)) Directory.CreateDirectory(dir.Replace(from, to));
        Directory.CreateDirectory(to);
        foreach (string file in Directory.GetFiles(from, "*", SearchOption.AllDirectories)) File.Copy(file, file.Replace(from, to), true);
    }

    protected static FieldController Controller { get { return UnityEngine.Object.FindObjectOfType<FieldController>(); } }
    protected static BaseItem[,] Field { get { return Controller == null ? null : (BaseItem[,])typeof(FieldController).GetField("_mainField", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(Controller); } }
    protected static bool Locked { get { return Controller.GetInputLockedState(); } }

    /// <summary>Swipes one tile onto another and waits until the board is still again.</summary>
    protected void Swap(int col, int row, int toCol, int toRow)
    {
        Assert.True(Host.Swap(col, row, toCol, toRow));
        Player.Run(0.2f);
        Assert.True(Player.RunUntil(() => !Locked, 20f));
        Player.Run(0.5f);
    }

    /// <summary>A swap that makes a line on the board as it stands, found as a player would look for one.</summary>
    protected static int[] FindSwap()
    {
        for (int col = 0; col < 8; col++)
            for (int row = 0; row < 8; row++)
                foreach (int[] d in new[] { new[] { 1, 0 }, new[] { 0, 1 } })
                {
                    int toCol = col + d[0], toRow = row + d[1];
                    if (toCol > 7 || toRow > 7 || !(Field[col, row] is Fish) || !(Field[toCol, toRow] is Fish)) continue;
                    ItemType[,] grid = new ItemType[8, 8];
                    for (int c = 0; c < 8; c++) for (int r = 0; r < 8; r++) grid[c, r] = Field[c, r].Type;
                    (grid[col, row], grid[toCol, toRow]) = (grid[toCol, toRow], grid[col, row]);
                    if (HasLine(grid)) return new[] { col, row, toCol, toRow };
                }
        return null;
    }

    static bool HasLine(ItemType[,] g)
    {
        for (int a = 0; a < 8; a++)
            for (int b = 0; b < 6; b++)
                if (g[a, b] >= ItemType.FishRed && g[a, b] <= ItemType.FishWhite && g[a, b] == g[a, b + 1] && g[a, b] == g[a, b + 2]
                    || g[b, a] >= ItemType.FishRed && g[b, a] <= ItemType.FishWhite && g[b, a] == g[b + 1, a] && g[b, a] == g[b + 2, a]) return true;
        return false;
    }

    protected static int Points { get { return int.Parse(Label("PointsText")); } }
    protected static int Moves { get { return int.Parse(Label("StepsText")); } }
    protected static Fish At(int col, int row) { return Field[col, row] as Fish; }

    public override void Dispose()
    {
        Resources.root = original;
        base.Dispose();
    }
}
