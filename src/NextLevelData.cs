/// <summary>
/// Level and season to move on to, with flags for a locked next season and for the last season.
/// </summary>
public class NextLevelData {
	public int NextLevel;
	public int NextSeason;
	public bool IsNextSeasonLocked;
    public bool IsLastSeason;
}
