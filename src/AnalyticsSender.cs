/*
 * Stamps analytics events with device, build, progress and social metadata and hands each one to
 * every registered worker. It also launches the Adjust SDK and keeps persistent counters in
 * PlayerPrefs. Init must run before SendEvent, because it creates the worker list, initialises
 * IdBridge and resolves the install time. The device id arrives through a callback. Until it is
 * stored, events fall back to SystemInfo.deviceUniqueIdentifier. AddSocialData and SetSuperUser
 * change state that every later event picks up.
 */
using System.Collections.Generic;

using UnityEngine;
using com.adjust.sdk;

public class AnalyticsSender : MonoBehaviour
{
    /// <summary>
    /// PlayerPrefs keys for the persisted counters and the install time, so they survive app
    /// restarts.
    /// </summary>
    private const string EVENT_ID_KEY = "event_id";
    private const string GAMES_COUNT_KEY = "games_count";
    private const string NORMAL_TRIES_KEY = "normal_tries";
    private const string JAR_TRIES_KEY = "jar_tries";
    private const string TIME_TRIES_KEY = "time_tries";
    private const string INNER_TRANSACTION_ID_KEY = "inner_transaction_id";
    private const string OUT_TRANSACTION_ID_KEY = "out_transaction_id";
    private const string VIRAL_ID_KEY = "viral_id";
    private const string INSTALL_TIME_KEY = "install_time";
    private const string CONSUMED_RES_KEY = "consumed_res";

    /// <summary>
    /// Filled only by Init, and SendEvent iterates it, so sending before Init has no list to
    /// iterate.
    /// </summary>
    private List<IAnalyticsWorker> _workers;

    public FieldReplayReason FReplayReason;

    /// <summary>
    /// Static, so every AnalyticsSender instance sees the same transaction item and reason.
    /// </summary>
    public static TransactionItem Item;
    public static TransactionReason Reason;

    public DeviceIdBridge IdBridge = null;

    private string android_id;
    private string device_id;
    public string bundle_version;

    /// <summary>
    /// Local time text captured on first launch and reused on every later launch.
    /// </summary>
    private string install_time;

    private SocialProfile _profile = null;
    private int app_friends = 0;
    private int inv_friends = 0;
    private int all_friends = 0;

    public bool Sandbox = false;
    public string AdjustIosToken;
    public string AdjustAndroidToken;
    public string EventTrackerAppAndroid;
    public string EventTrackerAppIOS;
    public string EventTrackerUrl;

    /// <summary>
    /// Static progress snapshot read while building events; while it is null, max_level is not set.
    /// </summary>
    public static OpenedLevelData OLevelData = null;

    private bool _superUser = false;

    /// <summary>
    /// Packages and single bonuses use separate UserDataHolder price lookups. None and any unlisted
    /// item both price at 0.
    /// </summary>
    public static int GetPriceOpenItem(TransactionItem item)
    {
        switch (item)
        {
            case TransactionItem.None:
                return 0;
            case TransactionItem.Package1:
                return UserDataHolder.GetBonusPackagePrice(BonusPackageType.Package1);
            case TransactionItem.Package2:
                return UserDataHolder.GetBonusPackagePrice(BonusPackageType.Package2);
            case TransactionItem.Package3:
                return UserDataHolder.GetBonusPackagePrice(BonusPackageType.Package3);
            case TransactionItem.Hoop:
                return UserDataHolder.GetBonusPrice(BonusTypes.Hoop);
            case TransactionItem.Dolphin:
                return UserDataHolder.GetBonusPrice(BonusTypes.Dolphin);
            case TransactionItem.Tornado:
                return UserDataHolder.GetBonusPrice(BonusTypes.Tornado);
            default:
                return 0;
        }
    }

    public void Init()
    {
        var token = string.Empty;

        // On any other platform, such as the editor, the token stays empty and Adjust is not
        // launched.
        if (Application.platform == RuntimePlatform.IPhonePlayer)
        {
            token = AdjustIosToken;
        }
        else if (Application.platform == RuntimePlatform.Android)
        {
            token = AdjustAndroidToken;
        }

        if (!string.IsNullOrEmpty(token))
        {
            // Sandbox selects both the Adjust environment and the log verbosity, Verbose for
            // testing and Info for production.
            if (Sandbox)
            {
                Adjust.appDidLaunch(token, AdjustUtil.AdjustEnvironment.Sandbox, AdjustUtil.LogLevel.Verbose, true);
            }
            else
            {
                Adjust.appDidLaunch(token, AdjustUtil.AdjustEnvironment.Production, AdjustUtil.LogLevel.Info, true);
            }
        }


        _workers = new List<IAnalyticsWorker>();
        // Only iPhone gets the iOS app id. Every other platform, the editor included, gets the
        // Android app id.
        _workers.Add(new EventTrackerWorker(EventTrackerUrl, Application.platform == RuntimePlatform.IPhonePlayer ? EventTrackerAppIOS : EventTrackerAppAndroid));

        // IdBridge must be assigned before Init, since it is used here without a null check.
        IdBridge.Init();

        android_id = IdBridge.GetAndroidID();
        // The id is stored by OnDeviceIdToken whenever the bridge invokes it, and events sent
        // before then use the fallback identifier.
        IdBridge.Getidfv_gadid(OnDeviceIdToken);

        // Writing the time only when the key is absent keeps the first-install timestamp fixed
        // across launches.
        if (!PlayerPrefs.HasKey(INSTALL_TIME_KEY))
        {
            install_time = System.DateTime.Now.ToString("yyyy.MM.dd HH:mm:ss");
            PlayerPrefs.SetString(INSTALL_TIME_KEY, install_time);
        }
        else
        {
            install_time = PlayerPrefs.GetString(INSTALL_TIME_KEY);
        }
    }

    public void SetSuperUser(bool superUser)
    {
        _superUser = superUser;
    }

    private void OnDeviceIdToken(string id)
    {
        device_id = id;
    }

    /// <summary>
    /// Overwrites the event's shared fields in place. Environment, device, build and install data
    /// are always set, while game, profile and progress fields depend on current state.
    /// </summary>
    private void AddEvaTrackerMetadata(AnalyticsEvent ev)
    {
        AppController appCont = AppController.GetInstance();
        if (Sandbox)
            ev.environment = "sandbox";
        else
            ev.environment = "production";

        // Empty or missing device id falls back to Unity's own device identifier, so idfv_gadid is
        // never left empty.
        if (!string.IsNullOrEmpty(device_id))
            ev.idfv_gadid = device_id;
        else
            ev.idfv_gadid = SystemInfo.deviceUniqueIdentifier;

        ev.android_id = android_id;
        ev.app_version = bundle_version;
        ev.device_language = Application.systemLanguage.ToString();
        ev.device_manufacturer = SystemInfo.deviceModel;
        ev.device_model = SystemInfo.deviceModel;
        ev.screen_resolution = string.Format("{0}x{1}", Screen.width, Screen.height);
        ev.os_version = SystemInfo.operatingSystem;

        ev.location_star_total = UserDataHolder.GetStarsForSeason(appCont.currentSeason);
        if (OLevelData != null)
            ev.max_level = OLevelData.OpenedSeason * Constants.MAX_LEVEL_IN_SEASON + OLevelData.OpenedLevel + 1;

        // Game-specific fields are set only while the game scene is loaded. Otherwise they keep
        // whatever the caller put in the event.
        if (Application.loadedLevelName == AppController.GAME_SCENE_NAME)
        {
            ev.game_count = GetGamesCount();
            ev.level = appCont.currentLevel + appCont.currentSeason * Constants.MAX_LEVEL_IN_SEASON + 1;

            // Level type is reported as a one-letter label, with "z" for any type not listed.
            switch (appCont.currentLevelVersion)
            {
                case LevelType.Normal:
                    ev.level_label = "a";
                    break;
                case LevelType.Jar:
                    ev.level_label = "b";
                    break;
                case LevelType.Time:
                    ev.level_label = "c";
                    break;
                default:
                    ev.level_label = "z";
                    break;
            }
        }

        ev.install_time = install_time;

        // Profile fields are filled only after AddSocialData has supplied a non-null profile.
        if (_profile != null)
        {
            ev.uid = _profile.Uid;
            ev.user_friends_app = app_friends;
            ev.user_friends_invitable = inv_friends;
            ev.user_friends_total = all_friends;
            ev.user_city_app = _profile.City;
            ev.user_age_app = _profile.Age;
            ev.user_country_app = _profile.Country;
            // Sex values other than 0, 1 or 2 leave user_gender_app untouched.
            switch (_profile.Sex)
            {
                case 0:
                    ev.user_gender_app = "z";
                    break;
                case 1:
                    ev.user_gender_app = "f";  
                    break;
                case 2:
                    ev.user_gender_app = "m";
                    break;
            }
        }

        // Flag comes from SetSuperUser, and an empty string means the device is not reported as
        // rooted.
        if (_superUser)
            ev.device_root = "rooted";
        else
            ev.device_root = string.Empty;
    }

    public void AddSocialData(SocialProfile profile, int inAppFriendsCount, int invFriendsCount)
    {
        _profile = profile;

        app_friends = inAppFriendsCount;
        inv_friends = invFriendsCount;
        // Total is the sum of both counts, e.g. 3 in-app plus 7 invitable gives 10.
        all_friends = app_friends + inv_friends;
    }

    /// <summary>
    /// The passed event is modified before sending, and the same object goes to each worker in list
    /// order.
    /// </summary>
    public void SendEvent(AnalyticsEvent @event)
    {
        AddEvaTrackerMetadata(@event);

        foreach (var worker in _workers)
        {
            worker.SendObject(@event);
        }
    }

    #region DataStoring

    /// <summary>
    /// Each call consumes one id and persists it immediately. The first call ever returns 0, then
    /// 1, 2 and so on.
    /// </summary>
    public int GetEventID()
    {
        var eventID = 0;
        if (PlayerPrefs.HasKey(EVENT_ID_KEY))
        {
            eventID = PlayerPrefs.GetInt(EVENT_ID_KEY) + 1;
        }

        PlayerPrefs.SetInt(EVENT_ID_KEY, eventID);

        return eventID;
    }

    /// <summary>
    /// A missing key is seeded with 1 and returned, so the first game counts as 1.
    /// </summary>
    public int GetGamesCount()
    {
        if (PlayerPrefs.HasKey(GAMES_COUNT_KEY))
        {
            return PlayerPrefs.GetInt(GAMES_COUNT_KEY);
        }
        else
        {
            PlayerPrefs.SetInt(GAMES_COUNT_KEY, 1);
            return 1;
        }
    }

    /// <summary>
    /// Read-then-write: the getter seeds 1 if needed, so the first increment stores 2.
    /// </summary>
    public void IncreaseGamesCount()
    {
        var gamesCount = GetGamesCount();
        gamesCount += 1;
        PlayerPrefs.SetInt(GAMES_COUNT_KEY, gamesCount);
    }

    /// <summary>
    /// Same seed-with-1 pattern as the games counter, kept under its own key.
    /// </summary>
    public int GetNormalModeTriesCount()
    {
        if (PlayerPrefs.HasKey(NORMAL_TRIES_KEY))
        {
            return PlayerPrefs.GetInt(NORMAL_TRIES_KEY);
        }
        else
        {
            PlayerPrefs.SetInt(NORMAL_TRIES_KEY, 1);
            return 1;
        }
    }
    public void IncreaseNormalModeTriesCount()
    {
        var tries = GetNormalModeTriesCount();
        tries += 1;
        PlayerPrefs.SetInt(NORMAL_TRIES_KEY, tries);
    }

    /// <summary>
    /// Inner and out transaction ids are separate counters. The getter only reads, and the id
    /// advances only through the matching Increase call.
    /// </summary>
    public int GetInnerTransactionId()
    {
        if (PlayerPrefs.HasKey(INNER_TRANSACTION_ID_KEY))
        {
            return PlayerPrefs.GetInt(INNER_TRANSACTION_ID_KEY);
        }
        else
        {
            PlayerPrefs.SetInt(INNER_TRANSACTION_ID_KEY, 1);
            return 1;
        }
    }
    public void IncreaseInnerTransactionId()
    {
        var tries = GetInnerTransactionId();
        tries += 1;
        PlayerPrefs.SetInt(INNER_TRANSACTION_ID_KEY, tries);
    }

    public int GetOutTransactionId()
    {
        if (PlayerPrefs.HasKey(OUT_TRANSACTION_ID_KEY))
        {
            return PlayerPrefs.GetInt(OUT_TRANSACTION_ID_KEY);
        }
        else
        {
            PlayerPrefs.SetInt(OUT_TRANSACTION_ID_KEY, 1);
            return 1;
        }
    }
    public void IncreaseOutTransactionId()
    {
        var tries = GetOutTransactionId();
        tries += 1;
        PlayerPrefs.SetInt(OUT_TRANSACTION_ID_KEY, tries);
    }

    /// <summary>
    /// Viral id follows the same seed-with-1 and read-then-increment rule.
    /// </summary>
    public int GetViralId()
    {
        if (PlayerPrefs.HasKey(VIRAL_ID_KEY))
        {
            return PlayerPrefs.GetInt(VIRAL_ID_KEY);
        }
        else
        {
            PlayerPrefs.SetInt(VIRAL_ID_KEY, 1);
            return 1;
        }
    }
    public void IncreaseViralId()
    {
        var tries = GetViralId();
        tries += 1;
        PlayerPrefs.SetInt(VIRAL_ID_KEY, tries);
    }

    /// <summary>
    /// Unlike the other getters, a missing key returns 1 without storing it. The value is first
    /// persisted by IncreaseConsumeId, which writes 2.
    /// </summary>
    public int GetConsumeId()
    {
        if (PlayerPrefs.HasKey(CONSUMED_RES_KEY))
        {
            return PlayerPrefs.GetInt(CONSUMED_RES_KEY);
        }
        else
        {
            return 1;
        }
    }

    public void IncreaseConsumeId()
    {
        var tries = GetConsumeId();
        tries += 1;
        PlayerPrefs.SetInt(CONSUMED_RES_KEY, tries);
    }

    #endregion
}
