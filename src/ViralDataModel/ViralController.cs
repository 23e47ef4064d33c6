/*
 * Keeps the game's social progress in one static ViralData, which Init loads from
 * PlayerPrefsSaver. Init must run before any other static method, since each one reads _data.
 * Every method that changes the data writes all of it back at once. ViralData converts to and from
 * JSON with fixed keys, nests FriendRequestData entries, and holds per-season helper ids, with
 * slot 0 preset to the mermaid helper.
 */
using UnityEngine;
using System;
using System.Xml.Serialization;
using System.Collections.Generic;
using ViralDataModel;
using JsonObject;

public class ViralController
{
	public const string MERMAID_HELPER = "mermaid";
	
	public ViralController ()
	{
	}
	
	public static void Init ()
	{
		_data = PlayerPrefsSaver.ReadViralData ();	
	}
	
	public static void RefreshDataAfterUnpause ()
	{
	}
	
	#region Quest
	
	/// <summary>
	/// Held only in memory: set by Report3FriendsInGame, cleared by ReportClearFriends, and never
	/// saved.
	/// </summary>
	private static bool _questFriends = false;
	private static ViralData _data = null;
	
	public static void Report3FriendsInGame ()
	{
		_questFriends = true;	
	}
	
	public static void ReportClearFriends ()
	{
		_questFriends = false;	
	}
	
	public static void ReportQuestRewardToken ()
	{
		_data.QuestCompleted = true;
		PlayerPrefsSaver.WriteViralData (_data);
	}
	
	public static ViralQuestData CheckViralQuest ()
	{
		// Combines the unsaved friends flag, a score check on season 0 level 9, and the saved
		// completion flag.
		ViralQuestData data = new ViralQuestData ();
		data.Friends = _questFriends;
		data.Levels = UserDataHolder.GetScoreForLevel (0, 9) > 0;
		data.AlreadyCompleted = _data.QuestCompleted;
		return data;	
	}
	#endregion
	
	#region Request
	public static void ReportLiveRequestSended ()
	{
		// Stored as text in FriendRequestData.TIME_PATTERN and parsed back by
		// IsCanSendLiveRequest.
		_data.LivesRequest = DateTime.Now.ToString (FriendRequestData.TIME_PATTERN);
		PlayerPrefsSaver.WriteViralData (_data);
	}
	
	public static void ReportStepsRequestSended ()
	{
		_data.StepsRequest = DateTime.Now.ToString (FriendRequestData.TIME_PATTERN);
		PlayerPrefsSaver.WriteViralData (_data);
	}
	
	/// <summary>
	/// Allowed when no request was stored or more than 24 hours have passed. A request at 10:00 one
	/// day gives 24.5 hours at 10:30 the next and allows another; at 09:30 it is 23.5 hours and
	/// does not.
	/// </summary>
	public static bool IsCanSendLiveRequest ()
	{
		if (!string.IsNullOrEmpty (_data.LivesRequest)) {
			DateTime time = DateTime.Parse (_data.LivesRequest);
			if ((DateTime.Now - time).TotalHours > 24) {
				return true;
			} else {
				return false;
			}
		} else {
			return true;
		}
	}
	
	public static bool IsCanSendStepsRequest ()
	{
		if (!string.IsNullOrEmpty (_data.StepsRequest)) {
			DateTime time = DateTime.Parse (_data.StepsRequest);
			if ((DateTime.Now - time).TotalHours > 24) {
				return true;
			} else {
				return false;
			}
		} else {
			return true;
		}
	}
	#endregion
	
	#region Friend helper
	public static string GetFirendHelper (int season)
	{
		// Seasons beyond the array return an empty string, which GetHelperFriend treats as having
		// no helper.
		if (season < _data.FriendHelperData.Length) {
			return _data.FriendHelperData [season];
		} else {
			return string.Empty;	
		}
	}
	
	public static void SetFriendHelper (int season, string id)
	{
		if (season < _data.FriendHelperData.Length) {
			_data.FriendHelperData [season] = id;
		}
		// Saves even when the season is out of range and nothing changed.
		PlayerPrefsSaver.WriteViralData (_data);
	}

	/// <summary>
	/// Slot 0 is never touched here. A friend whose uid already appears in slots 1 and up is
	/// skipped. Otherwise the friend takes the first empty slot from 1 upward, and once every slot
	/// is full, later friends are dropped. Example: slots [mermaid, a, null, null] and friends a, b
	/// give [mermaid, a, b, null].
	/// </summary>
	public static void SelectHelperFriends (List<SocialProfile> friendsList)
	{
		foreach (SocialProfile profile in friendsList) {
			bool canAdd = false;
			// Проверяем не занят ли уже этот друг каким либо сезоном.
			for (int idx = 1; idx < _data.FriendHelperData.Length; idx++) {
				if (_data.FriendHelperData [idx] == profile.Uid) {
					canAdd = true;
					break;
				}
			}
			if (!canAdd) {
				for (int idx = 1; idx < _data.FriendHelperData.Length; idx++) {
					if (string.IsNullOrEmpty (_data.FriendHelperData [idx])) {
						_data.FriendHelperData [idx] = profile.Uid;
						break;
					}
				}
			}
		}
		PlayerPrefsSaver.WriteViralData (_data);
	}
	
	public static void ClearFriendHelper ()
	{
		// As in the constructor, slot 0 keeps the mermaid helper.
		_data.FriendHelperData = new string[Constants.MAX_SEASON_COUNT];	
		_data.FriendHelperData [0] = MERMAID_HELPER;
		PlayerPrefsSaver.WriteViralData (_data);
	}
	#endregion
	#region AppRate
	public static bool IsAppRatePressed ()
	{
		return _data.IsAppRatePressed;
	}
	
	public static void ReportAppRatePressed ()
	{
		_data.IsAppRatePressed = true;
		PlayerPrefsSaver.WriteViralData (_data);
	}
	#endregion
}

namespace ViralDataModel
{
	public class ViralData
	{
		
		private const string QUEST_COMPLETED_KEY = "quest_completed";
		private const string FRIEND_REQUESTS_KEY = "friend_requests";
		private const string FRIEND_REQUEST_TIME_KEY = "request_time";
		private const string FRIEND_HELPER = "friend_helper";
		private const string APP_RATE_PRESSED = "app_rate_pressed";
		private const string LIVES_REQUEST = "lives_request_time";
		private const string STEPS_REQUEST = "steps_request_time";
		
		public bool QuestCompleted;
		public List<FriendRequestData> FriendsRequests;
		public string FriendRequestTime;
		public string[] FriendHelperData;
		public bool IsAppRatePressed;
		public string LivesRequest;
		public string StepsRequest;

		public ViralData ()
		{
			FriendsRequests = new List<FriendRequestData> ();
			FriendHelperData = new string[Constants.MAX_SEASON_COUNT];	
			FriendHelperData [0] = ViralController.MERMAID_HELPER;
		}
		
		public string ToJsonString ()
		{
			JSON dataJson = new JSON ();
			dataJson.fields.Add (QUEST_COMPLETED_KEY, QuestCompleted);
			// Each request is serialized on its own and wrapped back into a JSON object, so the
			// field holds an array of objects.
			JSON[] requests = new JSON[FriendsRequests.Count];
			for (int i = 0; i < requests.Length; ++i) {
				requests [i] = new JSON (FriendsRequests [i].ToJsonString ());
			}
			dataJson.fields.Add (FRIEND_REQUESTS_KEY, requests);
			dataJson.fields.Add (FRIEND_REQUEST_TIME_KEY, FriendRequestTime);
			dataJson.fields.Add (FRIEND_HELPER, FriendHelperData);
			dataJson.fields.Add (APP_RATE_PRESSED, IsAppRatePressed);
			dataJson.fields.Add (LIVES_REQUEST, LivesRequest);
			dataJson.fields.Add (STEPS_REQUEST, StepsRequest);
			return dataJson.serialized;
		}
		
		public void ReadFromJson (string json)
		{
			JSON dataJson = new JSON (json);
			QuestCompleted = dataJson.ToBoolean (QUEST_COMPLETED_KEY);
			JSON[] requests = dataJson.ToArray<JSON> (FRIEND_REQUESTS_KEY);
			FriendsRequests = new List<FriendRequestData> ();
			for (int i = 0; i < requests.Length; ++i) {
				FriendRequestData data = new FriendRequestData ();
				data.ReadFromJsonObject (requests [i]);
				FriendsRequests.Add (data);
			}
			FriendRequestTime = dataJson.ToString (FRIEND_REQUEST_TIME_KEY);
			// Without the helper key, the constructor's array stays, with slot 0 as the mermaid.
			if (dataJson.fields.ContainsKey (FRIEND_HELPER)) {
				string[] helpers = dataJson.ToArray<string> (FRIEND_HELPER);
				// A shorter saved array is copied over the front of the default one, so seasons it
				// doesn't cover stay empty. With MAX_SEASON_COUNT or more entries, the saved array
				// replaces the default one.
				if (helpers.Length < Constants.MAX_SEASON_COUNT) {
					Array.Copy (helpers, FriendHelperData, helpers.Length);
				} else {
					FriendHelperData = helpers;
				}
			}
			IsAppRatePressed = dataJson.ToBoolean (APP_RATE_PRESSED);
			LivesRequest = dataJson.ToString (LIVES_REQUEST);
			StepsRequest = dataJson.ToString (STEPS_REQUEST);
		}
	}
	
	public class FriendRequestData
	{	
		/// <summary>
		/// Format of the request timestamps that ViralController writes and parses.
		/// </summary>
		public const string TIME_PATTERN = "yyyy.MM.dd HH:mm:ss";
		
		private const string ID_KEY = "Id";
		private const string LASTTIME_KEY = "LastTime";
		
		public string Id;
		public string LastTime;
		
		public FriendRequestData ()
		{
		}
		
		public void ReadFromJsonObject (JSON jsonObject)
		{
			Id = jsonObject.ToString (ID_KEY);
			LastTime = jsonObject.ToString (LASTTIME_KEY);
		}
		
		public string ToJsonString ()
		{
			JSON dataJson = new JSON ();
			dataJson.fields.Add (ID_KEY, Id);
			dataJson.fields.Add (LASTTIME_KEY, LastTime);
			return dataJson.serialized;
		}
	}
	
	public class ViralQuestData
	{
		public bool Friends;
		public bool Levels;
		public bool AlreadyCompleted;
		
		public ViralQuestData ()
		{
		}
	}
}
