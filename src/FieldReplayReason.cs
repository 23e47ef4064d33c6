/// <summary>
/// Why a board was started again, for analytics.
/// </summary>
public enum FieldReplayReason {
	FromMap,
	MovesEnd,
	TimeEnd
}
