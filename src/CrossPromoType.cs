/// <summary>
/// The cross-promoted games.
/// </summary>
public enum CrossPromoType {
	None,
	FunnyFarm,
	Goodies
}
