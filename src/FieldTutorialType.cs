/// <summary>
/// The board tutorials; the numbers index FieldTutorialsContoller.Tutorials, in the order of its table.
/// </summary>
public enum FieldTutorialType {
	None,
	ThreeInLine,
	JarLevel,
	TimeLevel,
	FourInLine,
	FiveInLine,
	BonusSingle,
	Down,
	BonusLine,
	Mixer,
	Aquarium,
	Conch,
	Oil,
	Explosive,
	Coral,
	Turtle
}
