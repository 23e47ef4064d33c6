/*
 * Holds one player's saved progress (counters, boosters, time strings, flags and a fixed-size
 * array of season records) and converts it to and from a flat JSON object. The constructor
 * supplies starting values, ReadFormJson overwrites fields from a JSON string, and ToJsonString
 * writes the same fields back out. Both directions look fields up through the private key
 * constants, so a key must match on both sides. The Seasons array must already hold Season objects
 * before reading, because ReadFormJson fills the existing objects and does not create new ones.
 */
using JsonObject;

using System;

public class UserData {
	/// <summary>
	/// These strings are the stored field names. A saved value is found only under the exact key
	/// used here, so renaming or respelling one leaves earlier data under the old key unread.
	/// </summary>
	private const string LIVES_KEY = "lives";
	private const string EXP_KEY = "exp";
	private const string PLAYER_LEVEL_KEY = "player_level";
	private const string UNLIMITED_KEY = "unlimited";
	private const string SEASONS_KEY = "seasons";
	private const string LAST_LIVE_TIME_KEY = "live_time";
	private const string COINS_KEY = "coins";
	private const string HOOP_KEY = "hoops";
	private const string DOLPHINS_KEY = "dolphins";
	private const string TORNADOS_KEY = "tornados";
	private const string VISIT_TIME_KEY = "visit_time";
	private const string CROSSPROMO_TIME_KEY = "crosspromo_time";
	private const string DAY_GIFT_KEY = "day_gift";
	private const string GIFT_TOKEN_KEY = "gift_token";
	private const string CROSSPROMO_TOKEN_KEY = "crosspromo_token";
	private const string EXTRA_MOVES_GIFT_KEY = "extra_moves_gift";
	private const string ACTION_TIME_KEY = "special_action_time";
	private const string IS_WHEEL_TODAY_KEY = "is_wheel_today";
	private const string FIRST_ACTION_PURCHASED_KEY = "frist_action_purchased";
	private const string TOTAL_PURCHASED_KEY = "total_purchased";
	/// <summary>
	/// Times written with this pattern use InvariantCulture, so the text does not depend on the
	/// device's locale.
	/// </summary>
	public const string TIME_PATTERN = "yyyy.MM.dd HH:mm:ss";
	private const string TUTORIAL_SELECTION_COMPLETE_KEY = "tutorial_selection";
	private const string TUTORIAL_NORMAL_MODE_COMPLETE_KEY = "tutorial_normal";
	private const string TUTORIAL_JAR_MODE_COMPLETE_KEY = "tutorial_jar";
	private const string TUTORIAL_TIME_MODE_COMPLETE_KEY = "tutorial_time";
	private const string CROSSPROMO_GOODIES_TOKEN_KEY = "crosspromo_goodies_token";
	private const string PREV_OFFER_START = "prev_offer_time";
	private const string LAST_OFFER_PURCHASE_TIME = "last_offer_purchase_time";
	private const string IS_SAVE_TRANSFERED_KEY = "is_save_transfered";


	public int Lives;
	public int Exp;
	public int LastPlayerLevel;
	public string Unlimited;
	public PlayerData.Season[] Seasons;
	public string LiveTime;
	public int Hoops;
	public int Dolphins;
	public int Tornados;
	public int Coins;
	public int DayGift;
	public string VisitTime;
	public string CrossPromoTime;
	public string SpecialActionTime;
	public bool FistActionPurchased;
	public bool GiftToken;
	public bool CrossPromoToken;
	public float TotalPurchased;
	public int ExtraMovesGift;
	public bool CrossPromoGoodiesToken;
	public string WheelLastDay;
	public string PrevOfferStartTime;
	public string LastOfferPurchaseTime;
	public bool IsSaveTransfered;


	public UserData() {
		Exp = 0;
		LastPlayerLevel = 1;
		Lives = 5;
		Hoops = 5;
		Dolphins = 5;
		Tornados = 5;
		// Unlike the other times, this one uses the current culture's short date format, not
		// TIME_PATTERN. Setting it to yesterday means a new profile never starts with today's date
		// in it.
		WheelLastDay = DateTime.Today.AddDays(-1).ToString("d");
		Unlimited = string.Empty;
		VisitTime = string.Empty;
		SpecialActionTime = DateTime.Now.ToString(TIME_PATTERN, System.Globalization.CultureInfo.InvariantCulture);
		ExtraMovesGift = 0;
		// The array has exactly Constants.MAX_SEASON_COUNT slots. Reading and writing both depend
		// on this length.
		Seasons = new PlayerData.Season[Constants.MAX_SEASON_COUNT];
		LiveTime = DateTime.Now.ToString(TIME_PATTERN, System.Globalization.CultureInfo.InvariantCulture);
		Coins = Constants.DEFAULT_COINS;
		DayGift = 0;
		CrossPromoToken = false;
		CrossPromoTime = string.Empty;
		IsSaveTransfered = false;

		// Every slot gets a Season object, so the read loop can fill any index without a null
		// check. Only season 0 starts opened.
		for (int i = 0; i < Seasons.Length; i++) {
			Seasons[i] = new PlayerData.Season();
			if (i == 0) {
				Seasons[i].IsOpened = true;
			}
		}
	}

	/// <summary>
	/// Assigns each field from its key, overwriting the constructor defaults. Seasons are merged
	/// into the existing objects instead of being replaced.
	/// </summary>
	public void ReadFormJson(string inputJson) {
		JSON json = new JSON(inputJson);
		Lives = json.ToInt(LIVES_KEY);
		Exp = json.ToInt(EXP_KEY);
		LastPlayerLevel = json.ToInt(PLAYER_LEVEL_KEY);
		LiveTime = json.ToString(LAST_LIVE_TIME_KEY);
		Coins = json.ToInt(COINS_KEY);
		Unlimited = json.ToString(UNLIMITED_KEY);
		VisitTime = json.ToString(VISIT_TIME_KEY);
		CrossPromoTime = json.ToString(CROSSPROMO_TIME_KEY);
		Hoops = json.ToInt(HOOP_KEY);
		Dolphins = json.ToInt(DOLPHINS_KEY);
		Tornados = json.ToInt(TORNADOS_KEY);
		WheelLastDay = json.ToString(IS_WHEEL_TODAY_KEY);
		DayGift = json.ToInt(DAY_GIFT_KEY);
		GiftToken = json.ToBoolean(GIFT_TOKEN_KEY);
		CrossPromoToken = json.ToBoolean(CROSSPROMO_TOKEN_KEY);
		SpecialActionTime = json.ToString(ACTION_TIME_KEY);
		ExtraMovesGift = json.ToInt(EXTRA_MOVES_GIFT_KEY);
		FistActionPurchased = json.ToBoolean(FIRST_ACTION_PURCHASED_KEY);
		TotalPurchased = json.ToFloat(TOTAL_PURCHASED_KEY);
		PrevOfferStartTime = json.ToString(PREV_OFFER_START);
		LastOfferPurchaseTime = json.ToString(LAST_OFFER_PURCHASE_TIME);
		IsSaveTransfered = json.ToBoolean(IS_SAVE_TRANSFERED_KEY);

		JSON[] jsonArr = json.ToArray<JSON>(SEASONS_KEY);
		// The guard stops at the array's capacity. For example, with 3 slots and 5 stored seasons,
		// indexes 0 to 2 are read and the loop breaks at i = 3. If fewer are stored, the later
		// slots keep their current state.
		for (int i = 0; i < jsonArr.Length; i++) {
			if (i + 1 > Seasons.Length) break;

			Seasons[i].ReadFormJson(jsonArr[i]);
		}

		CrossPromoGoodiesToken = json.ToBoolean(CROSSPROMO_GOODIES_TOKEN_KEY);
	}

	/// <summary>
	/// Converts every season first, then adds each field under the same key that ReadFormJson
	/// reads. The order of the Add calls does not matter because reading looks fields up by key.
	/// </summary>
	public string ToJsonString() {
		JSON json = new JSON();
		JSON[] jsonSeasons = new JSON[Seasons.Length];
		for (int i = 0; i < Seasons.Length; i++) {
			jsonSeasons[i] = Seasons[i].ToJsonObject();
		}

		json.fields.Add(LIVES_KEY, Lives);
		json.fields.Add(EXP_KEY, Exp);
		json.fields.Add(PLAYER_LEVEL_KEY, LastPlayerLevel);

		json.fields.Add(SEASONS_KEY, jsonSeasons);
		json.fields.Add(LAST_LIVE_TIME_KEY, LiveTime);
		json.fields.Add(COINS_KEY, Coins);

		json.fields.Add(UNLIMITED_KEY, Unlimited);

		json.fields.Add(HOOP_KEY, Hoops);
		json.fields.Add(DOLPHINS_KEY, Dolphins);
		json.fields.Add(TORNADOS_KEY, Tornados);

		json.fields.Add(VISIT_TIME_KEY, VisitTime);
		json.fields.Add(CROSSPROMO_TIME_KEY, CrossPromoTime);
		json.fields.Add(DAY_GIFT_KEY, DayGift);
		json.fields.Add(GIFT_TOKEN_KEY, GiftToken);
		json.fields.Add(CROSSPROMO_TOKEN_KEY, CrossPromoToken);
		json.fields.Add(EXTRA_MOVES_GIFT_KEY, ExtraMovesGift);
		json.fields.Add(ACTION_TIME_KEY, SpecialActionTime);
		json.fields.Add(FIRST_ACTION_PURCHASED_KEY, FistActionPurchased);
		json.fields.Add(TOTAL_PURCHASED_KEY, TotalPurchased);
		json.fields.Add(CROSSPROMO_GOODIES_TOKEN_KEY, CrossPromoGoodiesToken);
		json.fields.Add(LAST_OFFER_PURCHASE_TIME, LastOfferPurchaseTime);
		json.fields.Add(PREV_OFFER_START, PrevOfferStartTime);
		json.fields.Add(IS_WHEEL_TODAY_KEY, WheelLastDay);
		json.fields.Add(IS_SAVE_TRANSFERED_KEY, IsSaveTransfered);

		// The result is the text that ReadFormJson takes back in.
		return json.serialized;
	}
}
