/// <summary>
/// Per-level result record: win flag, level identity, score, limits and usage, stars and three task
/// numbers.
/// </summary>
public class LevelEndData {
    public bool IsWin;
    public int LevelNumber;
    public int Season;
    public LevelType Type;
    public int Points;
    public int Moves;
    public int Time;
    public int Stars;
    public TermsData Terms;
    public int Task1Number;
    public int Task2Number;
    public int Task3Number;
    public int UsedMoves;
    public int UsedTime;   
}
