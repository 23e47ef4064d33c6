/// <summary>
/// Flags and numbers from a finished battle, with level win data attached. ToString prints only the
/// new level, new season, mode and conch values.
/// </summary>
public class EndBattleResult{
    public bool IsNewLevel;
    public bool IsNewSeason;
    public bool IsFirstWin;
    public int NewMode;
    public bool Conch;

    public bool IsBonusLevel;
    public bool Treasure;
    public bool FriendSecured;

    public LevelEndData levelWinData;
    
    public override string ToString () {
        string text = string.Format("new level: {0}, new season: {1}, new mode: {2}, conch: {3}", IsNewLevel, IsNewSeason, NewMode, Conch);
        return text;
    }
}
