/// <summary>
/// Why the bank was opened.
/// </summary>
public enum BankWindowReason {
	Items,
	Moves,
	OpenStore,
	Season
}
