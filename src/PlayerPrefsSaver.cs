using UnityEngine;
using ViralDataModel;

/// <summary>
/// Keeps the player's data in PlayerPrefs, each model as the JSON of its own methods. A read of something never
/// saved gives the model's defaults.
/// </summary>
public static class PlayerPrefsSaver {
	private const string USER_DATA_KEY = "user_data";
	private const string USER_OPTIONS_KEY = "user_options";
	private const string SOCIAL_DATA_KEY = "social_data";
	private const string SOCIAL_CONTAINER_KEY = "social_container";
	private const string VIRAL_DATA_KEY = "viral_data";
	private const string AD_SESSIONS_KEY = "ad_sessions";

	public static UserData ReadUserData() {
		UserData data = new UserData();
		if (PlayerPrefs.HasKey(USER_DATA_KEY)) {
			data.ReadFormJson(PlayerPrefs.GetString(USER_DATA_KEY));
		}
		return data;
	}

	public static void WriteUserData(UserData data) {
		PlayerPrefs.SetString(USER_DATA_KEY, data.ToJsonString());
	}

	public static UserOptions ReadUserOptions() {
		UserOptions options = new UserOptions();
		if (PlayerPrefs.HasKey(USER_OPTIONS_KEY)) {
			options.ReadFromJson(new JsonObject.JSON(PlayerPrefs.GetString(USER_OPTIONS_KEY)));
		}
		return options;
	}

	public static void WriteUserOptions(UserOptions options) {
		PlayerPrefs.SetString(USER_OPTIONS_KEY, options.ToJsonString());
	}

	public static SocialData ReadSocialData() {
		SocialData data = new SocialData();
		if (PlayerPrefs.HasKey(SOCIAL_DATA_KEY)) {
			data.ReadFromJson(new JsonObject.JSON(PlayerPrefs.GetString(SOCIAL_DATA_KEY)));
		}
		return data;
	}

	public static void WriteSocialData(SocialData data) {
		PlayerPrefs.SetString(SOCIAL_DATA_KEY, data.ToJsonString());
	}

	public static SocialDataContainer ReadSocialDataContainer() {
		SocialDataContainer container = new SocialDataContainer();
		container.UserProfile = new SocialProfile();
		if (PlayerPrefs.HasKey(SOCIAL_CONTAINER_KEY)) {
			container.ReadFromJson(PlayerPrefs.GetString(SOCIAL_CONTAINER_KEY));
		}
		return container;
	}

	public static void WriteSocialDataContainer(SocialDataContainer container) {
		PlayerPrefs.SetString(SOCIAL_CONTAINER_KEY, container.ToJsonString());
	}

	public static void ClearSocialDataContainer() {
		PlayerPrefs.DeleteKey(SOCIAL_CONTAINER_KEY);
	}

	public static ViralData ReadViralData() {
		ViralData data = new ViralData();
		if (PlayerPrefs.HasKey(VIRAL_DATA_KEY)) {
			data.ReadFromJson(PlayerPrefs.GetString(VIRAL_DATA_KEY));
		}
		return data;
	}

	public static void WriteViralData(ViralData data) {
		PlayerPrefs.SetString(VIRAL_DATA_KEY, data.ToJsonString());
	}

	public static int ReadAdData() {
		return PlayerPrefs.GetInt(AD_SESSIONS_KEY);
	}

	public static void WriteAdData(int sessions) {
		PlayerPrefs.SetInt(AD_SESSIONS_KEY, sessions);
	}
}
