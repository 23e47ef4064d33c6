/// <summary>
/// Gathers the game's tuning numbers and fixed strings in one class so other code reads them by
/// name instead of repeating literals. Every member is a compile-time constant except WHEEL_PRICE,
/// which is a static field and so the only value that can be reassigned while the game runs. Where
/// a name carries a suffix such as _MINUTES, that suffix gives the unit; many counts and prices
/// state no unit in the code.
/// </summary>
public class Constants {
    
    public const int CELL_SIZE = 90;
    public const int ITEM_SPEED = 750;

    #region extreme

    public const int FIELD_SIZE = 8;

    public const int LONG_COUNT = 4;
    public const int SUPER_LONG_COUNT = 5;
    public const int BOOT_POINTS = 5000;
    public const int FISH_POINTS = 5;
    public const int FISH_TARGET_POINTS = 500;
    public const int JAR_POINTS = 0;
    public const int TURTLE_POINTS = 5000;
    public const int PACKAGE_POINTS = 1000;

    public const int BONUS_PRICE_HOOP = 100;
    public const int BONUS_PRICE_DOLPHIN = 100;
    public const int BONUS_PRICE_TORNADO = 100;
    public const int BONUS_PRICE = 100;
    public const int MOVES_PRICE = 200;

    public const int MOVES_RESTORED = 15;
    public const int TIME_RESTORED = 30;

    public const int MOVES_REQUEST = 5;
    public const int TIME_REQUEST = 15;

    public const int HELPER_STEPS = 3;

    public const int MAX_LIVES = 5;

    public const int MAX_LEVEL_IN_SEASON = 40;
    public const int MAX_BONUS_LEVEL_COUNT = 6;
    public const int MAX_SEASON_COUNT = 26;

    public const int CONCHES_TO_BOUNS = 20;

    public const int DEFAULT_COINS = 1500;

    /// <summary>
    /// 1440 minutes is one day and 2880 minutes is two days.
    /// </summary>
    public const int GIFT_MIN_MINUTES = 1440;
    public const int GIFT_MAX_MINUTES = 2880;
    public const int GIFT_DAYS = 7;

    public const int CROSSPROMO_MIN_MINUTES = 1440;
    public const int CROSSPROMO_MIN_LEVEL = 5; 

    public const int SEASON_PRICE = 750;

    /// <summary>
    /// 4320 minutes is three days and 15840 minutes is eleven days.
    /// </summary>
    public const int ACTION_TIME_MINUTES = 4320;
    public const int ACTION_TIME_MINUTES_MAX = 15840;
    public const int ACTION_VIP_MONEY = 20;
    public const int AUTH_REWARD = 0;

    public const int LIVE_RESTORE_TIME = 1800;
    /// <summary>
    /// Written as a product to keep the parts readable: 3 days times 24 hours times 60 minutes
    /// times 60 seconds gives 259200 seconds.
    /// </summary>
    public const int UNLIMITED_TIME = 3 * 24 * 60 * 60;

    public const int COINS_1 = 500;
    public const int COINS_2 = 2500;
    public const int COINS_3 = 5000;

    public const int LIVES_PRICE = 300;
    /// <summary>
    /// Unlike its neighbours this is static, not const. WheelWindow checks the player's coins
    /// against it before a paid spin, so changing it at runtime changes that check.
    /// </summary>
    public static int WHEEL_PRICE = 100;

    public const int PACKAGE_1 = 3200;
    public const int PACKAGE_2 = 4300;
    public const int PACKAGE_3 = 5300;

    public const int PACKAGE_1_SIZE = 5;
    public const int PACKAGE_2_SIZE = 6;
    public const int PACKAGE_3_SIZE = 7;

    public const int DUMMY2_SCORE = 6000;
    public const int QUEST_COINS = 700;
    public const int REQUEST_MINUTES = 1440;
    public const int MAX_REQUESTS = 20;
    public const int REQUEST_COINS = 10;

    public const int TUTORIAL_HOOP = 5;
    public const int TUTORIAL_DOLPHIN = 8;
    public const int TUTORIAL_TORNADO = 12;

    public const int LEVEL_SPECIAL_OFFER = 38;

    #endregion

    public const string APP_LINK_FB = "http://apps.facebook.com/candy_boom";
    public const string APP_LINK_VK = "http://vk.com/app4347111";
    public const string APP_LINK_OK = "http://ok.ru/game/mermaid";
    public const string RATE_URL = "market://details?id=com.brileren.Mermaid";
    public const string RATE_URL_IOS = "itms-apps://itunes.apple.com/app/id968356357";
    public const string EngCollectionName = "Eng";
    public const string RusCollectionName = "Ru";

    public const int AD_SESSIONS = 3;
    public const int AD_REWARD = 30;
    public const string AD_ID_ANDROID = "YOUR_ANDROID_AD_APP_ID";
    public const string AD_ID_IOS = "YOUR_IOS_AD_APP_ID";

    public const int APP_REQUEST_TIMEOUT = 24;

    public const int OFFER_SESSION = 3;
    public const int OFFER_TIMEOUT = 24;
    public const int MAX_OFFER_TIMER = 3600;
    public const int OFFER_GAMES_COUNT = 3;
}
