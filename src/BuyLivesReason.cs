/// <summary>
/// Why the buy-lives window was opened.
/// </summary>
public enum BuyLivesReason {
	Retry,
	Store
}
