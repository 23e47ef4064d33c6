/// <summary>
/// A level's limits: moves (or seconds for a timed level) and the score thresholds of the three stars.
/// </summary>
public class TermsData {
	public int Moves;
	public int Time;
	public bool IsHasMoves;
	public int Bronze;
	public int Silver;
	public int Gold;
}
