/// <summary>
/// What a board cell holds. The fish colours lie together, from FishRed to FishWhite, in the colour order of
/// LevelFieldData.Chances; level data and the scenes store these by number.
/// </summary>
public enum ItemType {
	NONE = 0,
	FishRed = 1,
	FishGreen = 2,
	FishBlue = 3,
	FishYellow = 4,
	FishPurple = 5,
	FishOrange = 6,
	FishWhite = 7,
	RandomFish,
	RunFish,
	Hole,
	Jar,
	Jar2,
	Boot,
	Bottle,
	Wheel,
	Anchor,
	Turtle,
	Coral
}
