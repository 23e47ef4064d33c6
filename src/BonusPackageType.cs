/// <summary>
/// The booster packages of the buy-bonus window.
/// </summary>
public enum BonusPackageType {
	Package1,
	Package2,
	Package3
}
