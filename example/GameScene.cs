using UnityEngine;

/// <summary>The board scene.</summary>
public static class GameScene
{
    public static void Build()
    {
    }
}
