/// <summary>
/// The shape of a match and the special fish it makes.
/// </summary>
public enum FigureType {
	Simple,
	LongHorizontal,
	LongVertical,
	Cross,
	SuperLong,
	SixStarHorizontal,
	SixStarVertical,
	EigthStar
}
