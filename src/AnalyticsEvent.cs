/*
 * Collects one analytics event's values, together with balances read from UserDataHolder when the
 * object is built, and turns them into key-value form. Callers fill the public fields after
 * construction. ToDictionary maps each field to a fixed key string, and ToJsonString and
 * ToStringDictionary both build on that one map, so a field added to the payload only needs adding
 * there. Fields never set keep their defaults, zero for numbers and null for strings, except the
 * few the constructor fills.
 */
using System.Collections.Generic;
using JsonObject;
using UnityEngine;

public class AnalyticsEvent : IAnalycicsObject
{
	public const int TASK_FACTOR = 10000;
	public const int TASK_FACTOR_2 = 1000000;
	public string event_id;
	public string event_name;
	public string event_category;
	public string event_label;
	public int event_value;
	public int event_count;
	public int coin_operations;

	public int item_operations;
	public int value2;
	public int value3;
	public int value4;
	public int value5;
	public int value6;
	public string screen;
	public int balance_coin;
	public int balance_item;
	public int balance_attempts;
	public int location_star_total;
	public int level;
	public string level_label;
	public int max_level;
	public int game_count;
	public string app_version;
	public string environment;
	public string idfv_gadid;
	public string android_id;
	public string device_language;
	public string device_manufacturer;
	public string device_model;
	public string location_category;
	public string screen_resolution;
	public string os_version;
	public string install_time;
	public string uid;
	public int user_age_app;
	public string user_gender_app;
	public string user_country_app;
	public string user_city_app;
	public int user_friends_total;
	public int user_friends_app;
	public int user_friends_invitable;
	public string device_root;
	private const string EVENT_NAME_KEY = "event";
	private const string EVENT_CATEGORY_KEY = "event_category";
	private const string EVENT_LABEL_KEY = "event_label";
	private const string EVENT_VALUE_KEY = "event_value";
	private const string EVENT_COUNT_KEY = "event_count";
	private const string COIN_OPERATIONS_KEY = "coin_operations";
	private const string ITEM_OPERATIONS_KEY = "item_operations";
	private const string VALUE2_KEY = "value2";
	private const string VALUE3_KEY = "value3";
	private const string VALUE4_KEY = "value4";
	private const string VALUE5_KEY = "value5";
	private const string VALUE6_KEY = "value6";
	private const string SCREEN_KEY = "screen";
	private const string BALANCE_COIN_KEY = "balance_coin";
	private const string BALANCE_ITEM_KEY = "balance_item";
	private const string BALANCE_ATTEMPTS_KEY = "balance_attempts";
	private const string LOCATION_STAR_TOTAL_KEY = "location_star_total";
	private const string LEVEL_KEY = "level";
	private const string LEVEL_LABEL_KEY = "level_label";
	private const string MAX_LEVEL_KEY = "max_level";
	private const string GAME_COUNT_KEY = "game_count";
	private const string LOCATION_CATEGORY = "location_category";
	private const string APP_VERSION_KEY = "app_version";
	private const string ENVIRONMENT_KEY = "environment";
	private const string IDFV_GADID_KEY = "idfv_gadid";
	private const string ANDROID_ID_KEY = "android_id";
	private const string DEVICE_LANGUAGE_KEY = "device_language";
	private const string DEVICE_MANUFACTURER_KEY = "device_manufacturer";
	private const string DEVICE_MODEL_KEY = "device_model";
	private const string UID_KEY = "uid";
	private const string USER_AGE_APP_KEY = "user_age_app";
	private const string USER_GENDER_APP_KEY = "user_gender_app";
	private const string USER_COUNTRY_APP_KEY = "user_country_app";
	private const string USER_CITY_APP_KEY = "user_city_app";
	private const string USER_FRIENDS_TOTAL_KEY = "user_friends_total";
	private const string USER_FRIENDS_APP_KEY = "user_friends_app";
	private const string USER_FRIENDS_INVITABLE_KEY = "user_friends_invitable";
	private const string INSTALL_TIME_KEY = "install_time";
	private const string SCREEN_RESOLUTION_KEY = "screen_resolution";
	private const string OS_VERSION_KEY = "os_version";
	private const string EVENT_ID_KEY = "event_id";
	private const string DEVICE_ROOT_KEY = "device_root";
	/// <summary>
	/// Snapshots the player's balances at the moment the event is created, so later changes to
	/// coins, bonuses or lives are not reflected unless the fields are set again. For example, 5
	/// Dolphin, 2 Hoop and 0 Tornado bonuses give balance_item 7.
	/// </summary>
	public AnalyticsEvent()
	{
		balance_coin = UserDataHolder.GetCoins();
		balance_item = UserDataHolder.GetBonus(BonusTypes.Dolphin) + UserDataHolder.GetBonus(BonusTypes.Hoop) + UserDataHolder.GetBonus(BonusTypes.Tornado);
		// When the unlimited state is on, the lives count is not read and balance_attempts is
		// reported as 999 instead.
		if (!UserDataHolder.GetUnlimitedState())
		{
			balance_attempts = UserDataHolder.GetLives();
		}
		else
		{
			balance_attempts = 999;
		}
		// These defaults hold until a caller overwrites them: event_label starts empty rather than
		// null, level_label starts as "z" and uid as "N/A".
		event_label = string.Empty;
		level_label = "z";
		uid = "N/A";
	}

	/// <summary>
	/// Hands the map from ToDictionary to the JSON type from JsonObject and returns its serialized
	/// form, so the output carries the same keys as ToDictionary.
	/// </summary>
	public string ToJsonString()
	{
		JSON json = new JSON();
		json.fields = ToDictionary();
		return json.serialized;
	}

	/// <summary>
	/// Converts each value of ToDictionary to text with ToString, so numbers become their decimal
	/// form; for example, event_value 42 becomes "42". A string field that is still null when this
	/// runs makes ToString throw a NullReferenceException, so callers need event_name and every
	/// other unset text field assigned first.
	/// </summary>
	public Dictionary<string, string> ToStringDictionary()
	{
		Dictionary<string, string> dictionary = new Dictionary<string, string>();
		Dictionary<string, object> fields = ToDictionary();
		foreach (KeyValuePair<string, object> item in fields)
		{
			dictionary.Add(item.Key, item.Value.ToString());
		}
		return dictionary;
	}

	/// <summary>
	/// Builds a fresh map on each call, with every field under its key constant. Dictionary.Add
	/// throws on a repeated key, so each key constant must stay distinct. Integer fields are boxed
	/// as int, and strings go in as they are, null included.
	/// </summary>
	public Dictionary<string, object> ToDictionary()
	{
		Dictionary<string, object> dictionary = new Dictionary<string, object>();
		// The event name goes under the key "event", not "event_name".
		dictionary.Add(EVENT_NAME_KEY, event_name);
		dictionary.Add(EVENT_CATEGORY_KEY, event_category);
		dictionary.Add(EVENT_LABEL_KEY, event_label);
		dictionary.Add(EVENT_VALUE_KEY, event_value);
		dictionary.Add(EVENT_COUNT_KEY, event_count);
		dictionary.Add(COIN_OPERATIONS_KEY, coin_operations);
		dictionary.Add(ITEM_OPERATIONS_KEY, item_operations);
		dictionary.Add(VALUE2_KEY, value2);
		dictionary.Add(VALUE3_KEY, value3);
		dictionary.Add(VALUE4_KEY, value4);
		dictionary.Add(VALUE5_KEY, value5);
		dictionary.Add(VALUE6_KEY, value6);
		dictionary.Add(SCREEN_KEY, screen);
		dictionary.Add(BALANCE_COIN_KEY, balance_coin);
		dictionary.Add(BALANCE_ITEM_KEY, balance_item);
		dictionary.Add(BALANCE_ATTEMPTS_KEY, balance_attempts);
		dictionary.Add(LOCATION_STAR_TOTAL_KEY, location_star_total);
		dictionary.Add(LEVEL_KEY, level);
		dictionary.Add(LEVEL_LABEL_KEY, level_label);
		dictionary.Add(MAX_LEVEL_KEY, max_level);
		dictionary.Add(GAME_COUNT_KEY, game_count);
		dictionary.Add(LOCATION_CATEGORY, location_category);
		dictionary.Add(APP_VERSION_KEY, app_version);
		dictionary.Add(ENVIRONMENT_KEY, environment);
		dictionary.Add(IDFV_GADID_KEY, idfv_gadid);
		dictionary.Add(ANDROID_ID_KEY, android_id);
		dictionary.Add(DEVICE_LANGUAGE_KEY, device_language);
		dictionary.Add(DEVICE_MANUFACTURER_KEY, device_manufacturer);
		dictionary.Add(DEVICE_MODEL_KEY, device_model);
		dictionary.Add(INSTALL_TIME_KEY, install_time);
		dictionary.Add(UID_KEY, uid);
		dictionary.Add(USER_AGE_APP_KEY, user_age_app);
		dictionary.Add(USER_GENDER_APP_KEY, user_gender_app);
		dictionary.Add(USER_COUNTRY_APP_KEY, user_country_app);
		dictionary.Add(USER_CITY_APP_KEY, user_city_app);
		dictionary.Add(USER_FRIENDS_TOTAL_KEY, user_friends_total);
		dictionary.Add(USER_FRIENDS_APP_KEY, user_friends_app);
		dictionary.Add(USER_FRIENDS_INVITABLE_KEY, user_friends_invitable);
		dictionary.Add(SCREEN_RESOLUTION_KEY, screen_resolution);
		dictionary.Add(OS_VERSION_KEY, os_version);
		dictionary.Add(EVENT_ID_KEY, event_id);
		dictionary.Add(DEVICE_ROOT_KEY, device_root);
		return dictionary;
	}
}
