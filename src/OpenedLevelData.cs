/// <summary>
/// Furthest opened season and level, plus a per-season conch count array. ToString reports only the
/// season and level.
/// </summary>
public class OpenedLevelData{
    public int[] Conches;
    public int OpenedSeason;
    public int OpenedLevel;
    
    public OpenedLevelData() {
        // Starts with one zero-filled slot for each of MAX_SEASON_COUNT seasons.
        Conches = new int[Constants.MAX_SEASON_COUNT];
    }
    
    public override string ToString() {
        string result = string.Format("season: {0}, level: {1}", OpenedSeason, OpenedLevel);
        return result;
    }
}
