/// <summary>
/// Goods sold for coins: Bomb is the hoop, Shovel the dolphin, Mixer the tornado.
/// </summary>
public enum CandyShopType {
	Bomb,
	Lives,
	Mixer,
	Shovel
}
