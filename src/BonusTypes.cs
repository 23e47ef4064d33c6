/// <summary>
/// The in-level boosters: Hoop is the bomb, Dolphin the shovel, Tornado the mixer.
/// </summary>
public enum BonusTypes {
	Hoop,
	Dolphin,
	Tornado
}
