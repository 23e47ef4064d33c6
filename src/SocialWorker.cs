/*
 * Handles social-network login, friend lists and server sync for the game, and caches friends,
 * friend progress, per-level friend scores and the user profile. Init must run first: it starts
 * Integration and SocketWorker, reads the saved login record from PlayerPrefs, and restores the
 * cached lists, score grid and profile from SocialDataSaver. Public actions such as GetFriends,
 * PostWall, Invite and Request check reachability, then either call Integration directly or log in
 * first and carry on. Login and StartSyncroinzation share one callback chain: LoginIenumerator,
 * app friends, invitable friends, RefreshData over the socket, then OnRefreshDataFinihed saves
 * everything, with every failing step ending in OnQueryFailed.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using ServerDataModel;
using UnityEngine;

public class SocialWorker : MonoBehaviour
{
	/// <summary>
	/// Negative codes put on responses built in this class, separate from the codes Integration
	/// returns, so callers can tell local refusals apart.
	/// </summary>
	public const int CODE_NO_INTERNET = -99;
	public const int CODE_USER_CANCEL = -101;

	/// <summary>
	/// Raised by OnGetFriendsScoreFinished for every socket reply; on timeout or no connection it
	/// carries a FriendsLevelScore with none of its fields filled here.
	/// </summary>
	public event Action<FriendsLevelScore> OnFriendScoreRecieved;
	public event Action<bool, PostWallData> OnPostFinished;
	/// <summary>
	/// Raised by SyncroinizationFinishedCallback with true only when the final response code is
	/// CODE_SUCCESS.
	/// </summary>
	public event Action<bool> OnSyncFinished;
	public event Action<bool, InviteData> OnFriendsRequestFinished;

	public SocialNetworkType LastNetwork;
	public SocketWorker SocketWorker;

	private List<SocialProfile> _appFriends;
	private List<FriendProgress> _friendsProgress;
	/// <summary>
	/// Grid indexed [season, level], sized by SocialDataSaver; entries stay null until a score for
	/// that cell arrives.
	/// </summary>
	private FriendsLevelScore[,] _friendsScores;
	private List<SocialProfile> _invitableFriends;
	/// <summary>
	/// Set in StartSyncroinzation and cleared only in SyncroinizationFinishedCallback; while set,
	/// GetFriendsScore sends nothing and a second sync is refused.
	/// </summary>
	private bool _isSyncronizationStarted;
	/// <summary>
	/// Saved login record: Type None means logged out, an empty UserId means no login ever
	/// finished, and PrevType survives Logout so DetectUserChangeType can compare networks.
	/// </summary>
	private SocialData _socialData;
	private SocialDataSaver _socialDataSaver;
	private SyncHelper _syncHelper;
	private SocialProfile _userProfile;

	public void Init()
	{
		Integration.Init();
		SocketWorker.Init();

		// Read first, because WasLoginedBefore, GetPrevNetworkType and DetectUserChangeType all
		// read this record.
		_socialData = PlayerPrefsSaver.ReadSocialData();
		_appFriends = new List<SocialProfile>();
		_friendsProgress = new List<FriendProgress>();
		_invitableFriends = new List<SocialProfile>();
		WebViewObject.ExitButtonLabel = LangManager.GetText(LangElement.ButtonLabelClose);

		_syncHelper = new SyncHelper();

		_socialDataSaver = new SocialDataSaver();
		_socialDataSaver.ReadData();
		// The out parameters overwrite the three lists created above with the saver's contents.
		_socialDataSaver.GetSocialData(out _friendsProgress, out _appFriends, out _invitableFriends);
		_friendsScores = _socialDataSaver.GetFriendsScore();
		_userProfile = _socialDataSaver.GetUserProfile();
	}

	public void GetUserProfile(GetProfileOptions options, Action<ProfileResponse> callback)
	{
		if (Application.internetReachability != NetworkReachability.NotReachable)
		{
			if (Integration.IsLogined())
			{
				Integration.GetUserProfile(options, callback);
			}
			else
			{
				// ChooseSocialNetwork answers Facebook at once, so this path goes straight to
				// Login.
				ChooseSocialNetwork(delegate(SocialNetworkType type)
				{
					if (type == SocialNetworkType.None)
					{
						ProfileResponse profileResponse = new ProfileResponse();
						profileResponse.Text = "Cancel";
						profileResponse.Code = CODE_USER_CANCEL;
						callback(profileResponse);
					}
					else
					{
						// Success retries the profile request; a login cancel becomes
						// CODE_USER_CANCEL; any other code and text are passed through unchanged.
						Login(type, delegate(LoginResponse loginResponce)
						{
							ProfileResponse profileResponse2 = new ProfileResponse();
							switch (loginResponce.Code)
							{
							case BaseResponse.CODE_SUCCESS:
								Integration.GetUserProfile(options, callback);
								break;
							case LoginResponse.CODE_CANCEL:
								profileResponse2.Text = "Cancel";
								profileResponse2.Code = CODE_USER_CANCEL;
								callback(profileResponse2);
								break;
							default:
								profileResponse2.Text = loginResponce.Text;
								profileResponse2.Code = loginResponce.Code;
								callback(profileResponse2);
								break;
							}
						});
					}
				});
			}
		}
		else
		{
			ProfileResponse profileResponse = new ProfileResponse();
			profileResponse.Code = CODE_NO_INTERNET;
			profileResponse.Text = "No internet";
			callback(profileResponse);
			// The callback runs before the info window is shown.
			ShowNoInternetMessage();
		}
	}

	/// <summary>
	/// Also called from the login chain, first with InApp true for app friends and then with InApp
	/// false for invitable friends.
	/// </summary>
	public void GetFriends(GetFriendsOptions options, Action<FriendsListResponse> callback)
	{
		if (Application.internetReachability != NetworkReachability.NotReachable)
		{
			if (Integration.IsLogined())
			{
				Integration.GetFriends(options, callback);
			}
			else
			{
				ChooseSocialNetwork(delegate(SocialNetworkType type)
				{
					if (type == SocialNetworkType.None)
					{
						FriendsListResponse friendsListResponse = new FriendsListResponse();
						friendsListResponse.Text = "Cancel";
						friendsListResponse.Code = CODE_USER_CANCEL;
						callback(friendsListResponse);
					}
					else
					{
						Login(type, delegate(LoginResponse loginResponce)
						{
							FriendsListResponse friendsListResponse2 = new FriendsListResponse();
							switch (loginResponce.Code)
							{
							case BaseResponse.CODE_SUCCESS:
								Integration.GetFriends(options, callback);
								break;
							case LoginResponse.CODE_CANCEL:
								friendsListResponse2.Text = "Cancel";
								friendsListResponse2.Code = CODE_USER_CANCEL;
								callback(friendsListResponse2);
								break;
							default:
								friendsListResponse2.Text = loginResponce.Text;
								friendsListResponse2.Code = loginResponce.Code;
								callback(friendsListResponse2);
								break;
							}
						});
					}
				});
			}
		}
		else
		{
			FriendsListResponse friendsListResponse = new FriendsListResponse();
			friendsListResponse.Code = CODE_NO_INTERNET;
			friendsListResponse.Text = "No internet";
			callback(friendsListResponse);
			ShowNoInternetMessage();
		}
	}

	public void ChooseSocialNetwork(Action<SocialNetworkType> callback)
	{
		callback(SocialNetworkType.Facebook);
	}

	public void ShowNoInternetMessage()
	{
		// ShowWindow's result is cast to InfoWindow, so WindowType.Info must map to that window
		// class.
		var wind = (InfoWindow) AppController.GetInstance().WindowsController.ShowWindow(WindowType.Info);
		wind.Init("Connection failed", "Check your internet connection and try again!");
	}

	/// <summary>
	/// True while the saved record says a network is in use; Logout sets Type to None.
	/// </summary>
	public bool WasLoginedBefore()
	{
		return _socialData.Type != SocialNetworkType.None;
	}

	public bool NeverLoginedBefore()
	{
		// Logout keeps UserId, so this stays false after the first finished login.
		return string.IsNullOrEmpty(_socialData.UserId);
	}

	public SocialNetworkType GetPrevNetworkType()
	{
		return _socialData.Type;
	}

	/// <summary>
	/// Returns null when the grid is missing or season or level is beyond its dimensions; with a 3
	/// by 20 grid, (3, 0) gives null and (2, 19) returns the stored cell, which may itself be null.
	/// </summary>
	public FriendsLevelScore GetCachedFriendsScore(int season, int level)
	{
		if (_friendsScores == null)
		{
			return null;
		}
		if (season < _friendsScores.GetLength(0) && level < _friendsScores.GetLength(1))
		{
			return _friendsScores[season, level];
		}
		return null;
	}

	/// <summary>
	/// Does nothing, and raises no event, when not logged in, offline or while a sync runs;
	/// otherwise the result arrives through OnFriendScoreRecieved.
	/// </summary>
	public void GetFriendsScore(int season, int level)
	{
		if (IsLogined() && Application.internetReachability != NetworkReachability.NotReachable && !_isSyncronizationStarted)
		{
			FriendsServerMessage friendsServerMessage = new FriendsServerMessage();
			friendsServerMessage.@params.level = level;
			friendsServerMessage.@params.season = season;
			string message = friendsServerMessage.ToJsonString();
			// The closure keeps the request so the reply is filed under the season and level that
			// were asked for.
			SocketWorker.GetFriendScore(message, delegate(string result)
			{
				OnGetFriendsScoreFinished(result, friendsServerMessage);
			});
		}
	}

	/// <summary>
	/// No-connection and timeout replies skip parsing but still fire the event; other replies are
	/// parsed, reduced to known app friends and stored and persisted only when the cell lies inside
	/// the grid.
	/// </summary>
	private void OnGetFriendsScoreFinished(string message, FriendsServerMessage serverMessage)
	{
		FriendsLevelScore friendsLevelScore = new FriendsLevelScore();
		switch (message)
		{
		case SocketConnector.NO_CONNECTION_RESULT:
			break;
		case SocketConnector.TIMEOUT_RESULT:
			break;
		default:
			FriendProgressRoot friendProgressRoot = new FriendProgressRoot();
			friendProgressRoot.ReadFromJson(message);
			friendsLevelScore.Friends = PrepareFriendScoreData(friendProgressRoot);
			friendsLevelScore.Season = serverMessage.@params.season;
			friendsLevelScore.Level = serverMessage.@params.level;
			if (friendsLevelScore.Season < _friendsScores.GetLength(0) && friendsLevelScore.Level < _friendsScores.GetLength(1))
			{
				Debug.Log("save friends score");
				_friendsScores[friendsLevelScore.Season, friendsLevelScore.Level] = friendsLevelScore;
				_socialDataSaver.SaveFriendsScore(friendsLevelScore);
			}
			break;
		}
		FireOnFriendScoreFinished(friendsLevelScore);
	}

	/// <summary>
	/// Pairs each server entry with app friends by matching ppid to Uid; entries with no match are
	/// dropped, and a ppid matching two app friends yields two items.
	/// </summary>
	private List<FriendProgress> PrepareFriendScoreData(FriendProgressRoot serverData)
	{
		List<FriendProgress> list = new List<FriendProgress>();
		for (int i = 0; i < serverData.friendData.Length; i++)
		{
			for (int j = 0; j < _appFriends.Count; j++)
			{
				if (serverData.friendData[i].ppid == _appFriends[j].Uid)
				{
					FriendProgress item = new FriendProgress
					{
						profile = _appFriends[j],
						Score = serverData.friendData[i].data.score
					};
					list.Add(item);
				}
			}
		}
		return list;
	}

	private void FireOnFriendScoreFinished(FriendsLevelScore data)
	{
		if (OnFriendScoreRecieved != null)
		{
			OnFriendScoreRecieved(data);
		}
	}

	/// <summary>
	/// An empty remote array keeps the current list; otherwise a new list replaces it, so
	/// references taken earlier from GetFriendsProgress keep the old data.
	/// </summary>
	private void MergeFriendsProgress(FriendsLastLevel[] remoteProgress)
	{
		if (remoteProgress.Length > 0)
		{
			_friendsProgress = new List<FriendProgress>();
		}
		for (int i = 0; i < remoteProgress.Length; i++)
		{
			for (int j = 0; j < _appFriends.Count; j++)
			{
				if (_appFriends[j].Uid == remoteProgress[i].ppid)
				{
					FriendProgress item = new FriendProgress
					{
						profile = _appFriends[j],
						Level = Constants.MAX_LEVEL_IN_SEASON * remoteProgress[i].season + remoteProgress[i].level + 1
					};
					_friendsProgress.Add(item);
				}
			}
		}
	}

	/// <summary>
	/// Returns the live list, which Logout clears in place and MergeFriendsProgress may replace.
	/// </summary>
	public List<FriendProgress> GetFriendsProgress()
	{
		return _friendsProgress;
	}

	/// <summary>
	/// Returns the list itself when it has 50 or fewer entries, otherwise a contiguous window of 50
	/// at a random start.
	/// </summary>
	public List<SocialProfile> Get50InvitableFriends()
	{
		if (_invitableFriends.Count <= 50)
		{
			return _invitableFriends;
		}
		int maxStart = _invitableFriends.Count - 50;
		// The int overload of Random.Range excludes its max: with 120 friends maxStart is 70 and
		// the start falls in 0 to 69.
		int index = UnityEngine.Random.Range(0, maxStart);
		return _invitableFriends.GetRange(index, 50);
	}

	public List<SocialProfile> GetInvitableFriends()
	{
		return _invitableFriends;
	}

	public List<SocialProfile> Get50AppFriends()
	{
		if (_appFriends.Count <= 50)
		{
			return _appFriends;
		}
		int maxStart = _appFriends.Count - 50;
		int index = UnityEngine.Random.Range(0, maxStart);
		return _appFriends.GetRange(index, 50);
	}

	/// <summary>
	/// Picks from invitable friends only; null when that list is null or empty.
	/// </summary>
	public SocialProfile GetRandomizedFriend()
	{
		if (_invitableFriends != null && _invitableFriends.Count > 0)
		{
			int index = UnityEngine.Random.Range(0, _invitableFriends.Count);
			return _invitableFriends[index];
		}
		return null;
	}

	public bool IsLogined()
	{
		return Integration.IsLogined();
	}

	public SocialNetworkType GetCurrentType()
	{
		return _socialData.Type;
	}

	public SocialProfile GetCurrentSocialProfile()
	{
		return _userProfile;
	}

	/// <summary>
	/// Cleanup runs in Integration's callback whatever its response says; UserId and PrevType are
	/// kept, lists and the score grid are cleared in place, and the caller's callback comes last.
	/// </summary>
	public void Logout(Action callback)
	{
		Integration.Logout(delegate(BaseResponse result)
		{
			_socialData.Type = SocialNetworkType.None;
			PlayerPrefsSaver.WriteSocialData(_socialData);
			ViralController.ClearFriendHelper();
			if (_invitableFriends != null)
			{
				_invitableFriends.Clear();
			}
			if (_appFriends != null)
			{
				_appFriends.Clear();
			}
			if (_friendsProgress != null)
			{
				_friendsProgress.Clear();
			}
			if (_friendsScores != null)
			{
				Array.Clear(_friendsScores, 0, _friendsScores.Length);
			}
			_userProfile = null;
			SocketWorker.CloseConnection();
			ViralController.ReportClearFriends();
			_socialDataSaver.Clear();
			callback();
		}, _socialData.Type);
	}

	/// <summary>
	/// Reports true only for CODE_SUCCESS; nothing happens when no handler is attached.
	/// </summary>
	public void FirePostFinishedEvent(BaseResponse response, PostWallData data)
	{
		if (OnPostFinished != null)
		{
			if (response.Code == BaseResponse.CODE_SUCCESS)
			{
				OnPostFinished(true, data);
			}
			else
			{
				OnPostFinished(false, data);
			}
		}
	}

	public bool IsInternet()
	{
		return Application.internetReachability != NetworkReachability.NotReachable;
	}

	public bool IsSyncStarted()
	{
		return _isSyncronizationStarted;
	}

	/// <summary>
	/// Needs a live Facebook login with at least one app friend and network reachability.
	/// </summary>
	public bool IsCanSendRequest()
	{
		return IsLogined() && _socialData.Type == SocialNetworkType.Facebook && _appFriends.Count > 0 && Application.internetReachability != NetworkReachability.NotReachable;
	}

	/// <summary>
	/// None sends nothing; a network outside the three listed cases is sent with no label.
	/// </summary>
	private void SendStartLoginEvent(SocialNetworkType type)
	{
		if (type == SocialNetworkType.None)
		{
			return;
		}
		AnalyticsEvent analyticsEvent = new AnalyticsEvent();
		analyticsEvent.event_name = "auth-openform";
		analyticsEvent.event_category = "system";
		analyticsEvent.screen = "social";
		analyticsEvent.event_id = "10.19";
		switch (type)
		{
		case SocialNetworkType.Facebook:
			analyticsEvent.event_label = "fb";
			break;
		case SocialNetworkType.OK:
			analyticsEvent.event_label = "ok";
			break;
		case SocialNetworkType.VK:
			analyticsEvent.event_label = "vk";
			break;
		}
		AppController.GetInstance().AnalyticsSender.SendEvent(analyticsEvent);
	}

	private void SendLoginFailEvent(string text)
	{
		AnalyticsEvent analyticsEvent = new AnalyticsEvent();
		analyticsEvent.event_name = "auth-fail";
		analyticsEvent.event_category = "system";
		analyticsEvent.event_label = text;
		analyticsEvent.screen = "social";
		analyticsEvent.event_id = "10.20";
		AppController.GetInstance().AnalyticsSender.SendEvent(analyticsEvent);
	}

	/// <summary>
	/// The server flag picks the screen name; the app-friend figure is the progress count, so 4
	/// progress entries and 30 invitable friends report a total of 34.
	/// </summary>
	private void SendLoginStateFinished(string state, bool server, string eventId)
	{
		AnalyticsEvent analyticsEvent = new AnalyticsEvent();
		analyticsEvent.event_name = state;
		analyticsEvent.event_category = "system";
		analyticsEvent.event_id = eventId;
		if (server)
		{
			analyticsEvent.screen = "appserver";
		}
		else
		{
			analyticsEvent.screen = "social";
		}
		analyticsEvent.user_friends_app = _friendsProgress.Count;
		analyticsEvent.user_friends_invitable = _invitableFriends.Count;
		analyticsEvent.user_friends_total = _friendsProgress.Count + _invitableFriends.Count;
		if (_userProfile != null && !string.IsNullOrEmpty(_userProfile.Uid))
		{
			analyticsEvent.uid = _userProfile.Uid;
		}
		AppController.GetInstance().AnalyticsSender.SendEvent(analyticsEvent);
	}

	/// <summary>
	/// The start-login event goes out only when the saved record shows no network in use; offline
	/// goes to OnQueryFailed with sync false, so a fail event is sent too.
	/// </summary>
	public void Login(SocialNetworkType type, Action<LoginResponse> callback)
	{
		WebViewObject.ExitButtonLabel = LangManager.GetText(LangElement.ButtonLabelClose);
		if (IsInternet())
		{
			if (!WasLoginedBefore())
			{
				SendStartLoginEvent(type);
			}
			Integration.Login(new LoginOptions
			{
				SocialNetwork = type
			}, delegate(LoginResponse response)
			{
				OnLoginFinished(response, callback, false);
			});
		}
		else
		{
			LoginResponse loginResponse = new LoginResponse();
			loginResponse.Text = "No internet";
			loginResponse.Code = CODE_NO_INTERNET;
			OnQueryFailed(callback, loginResponse, false);
		}
	}

	/// <summary>
	/// Logs back into the saved network; the flag is set before the asynchronous login so a call
	/// made while one runs takes the refusal branch below.
	/// </summary>
	public void StartSyncroinzation()
	{
		WebViewObject.ExitButtonLabel = LangManager.GetText(LangElement.ButtonLabelClose);
		if (IsInternet())
		{
			if (!_isSyncronizationStarted)
			{
				_isSyncronizationStarted = true;
				Integration.Login(new LoginOptions
				{
					SocialNetwork = GetPrevNetworkType()
				}, delegate(LoginResponse response)
				{
					OnLoginFinished(response, SyncroinizationFinishedCallback, true);
				});
			}
			else
			{
				LoginResponse loginResponse = new LoginResponse();
				loginResponse.Text = "syncronization already started";
				// This reuses the no-internet code even though the cause is a sync already in
				// progress. The running sync keeps its flag and alone reports to OnSyncFinished.
				loginResponse.Code = CODE_NO_INTERNET;
				OnQueryFailed(EmptyLoginCallback, loginResponse, true);
			}
		}
		else
		{
			LoginResponse loginResponse2 = new LoginResponse();
			loginResponse2.Text = "No internet";
			loginResponse2.Code = CODE_NO_INTERNET;
			// The offline path still ends in SyncroinizationFinishedCallback, clearing the flag
			// and reporting false.
			OnQueryFailed(SyncroinizationFinishedCallback, loginResponse2, true);
		}
	}

	/// <summary>
	/// The flag stays set until this runs at the end of the sync chain.
	/// </summary>
	private void SyncroinizationFinishedCallback(BaseResponse response)
	{
		_isSyncronizationStarted = false;
		if (OnSyncFinished != null)
		{
			OnSyncFinished(response.Code == BaseResponse.CODE_SUCCESS);
		}
	}

	/// <summary>
	/// Shows the auth window; choosing None does nothing, and the login result is discarded.
	/// </summary>
	public void LoginAnyPlace()
	{
		AuthWindow authWindow = (AuthWindow)AppController.GetInstance().WindowsController.ShowWindow(WindowType.Auth);
		authWindow.Init(delegate(SocialNetworkType result)
		{
			if (result != SocialNetworkType.None)
			{
				Login(result, EmptyLoginCallback);
			}
		});
	}

	private void EmptyLoginCallback(LoginResponse response)
	{
	}

	private void OnLoginFinished(LoginResponse loginResponse, Action<LoginResponse> callback, bool sync)
	{
		// Runs as a coroutine on this MonoBehaviour, so it stops if the game object is deactivated
		// or destroyed.
		StartCoroutine(LoginIenumerator(loginResponse, callback, sync));
	}

	private IEnumerator LoginIenumerator(LoginResponse loginResponse, Action<LoginResponse> callback, bool sync)
	{
		// Waits for the asset unload to finish and one more frame before rechecking reachability.
		yield return Resources.UnloadUnusedAssets();
		yield return null;
		if (IsInternet())
		{
			switch (loginResponse.Code)
			{
			case BaseResponse.CODE_SUCCESS:
			{
				GetFriendsOptions options = new GetFriendsOptions();
				options.InApp = true;
				GetFriends(options, delegate(FriendsListResponse inAppFriends)
				{
					OnGetAppFriendsFinished(inAppFriends, callback, loginResponse, sync);
				});
				break;
			}
			default:
				OnQueryFailed(callback, loginResponse, sync);
				break;
			}
		}
		else
		{
			// Reachability may have dropped during the wait; the code is overwritten but the text
			// is kept.
			loginResponse.Code = CODE_NO_INTERNET;
			OnQueryFailed(callback, loginResponse, sync);
		}
	}

	/// <summary>
	/// On success, Facebook replaces the app-friend list outright while other networks merge new
	/// Uids into it, then invitable friends are requested; a failure copies the friends code into
	/// the login response before OnQueryFailed.
	/// </summary>
	private void OnGetAppFriendsFinished(FriendsListResponse friendsListResponse, Action<LoginResponse> callback, LoginResponse loginResponse, bool sync)
	{
		if (IsInternet())
		{
			if (friendsListResponse.Code == BaseResponse.CODE_SUCCESS)
			{
				if (!sync)
				{
					SendLoginStateFinished("get-friends-in-app", false, "10.21");
				}
				if (loginResponse.Type == SocialNetworkType.Facebook)
				{
					_appFriends = friendsListResponse.FriendsList;
				}
				else
				{
					foreach (SocialProfile friend in friendsListResponse.FriendsList)
					{
						bool isKnown = false;
						foreach (SocialProfile appFriend in _appFriends)
						{
							if (friend.Uid == appFriend.Uid)
							{
								isKnown = true;
								break;
							}
						}
						if (!isKnown)
						{
							_appFriends.Add(friend);
						}
					}
				}
				GetFriendsOptions options = new GetFriendsOptions();
				options.InApp = false;
				GetFriends(options, delegate(FriendsListResponse invFriends)
				{
					OnGetInvFriendsFinished(invFriends, callback, loginResponse, sync);
				});
			}
			else
			{
				loginResponse.Code = friendsListResponse.Code;
				OnQueryFailed(callback, loginResponse, sync);
			}
		}
		else
		{
			loginResponse.Code = CODE_NO_INTERNET;
			OnQueryFailed(callback, loginResponse, sync);
		}
	}

	/// <summary>
	/// Same replace-or-merge rule as for app friends, applied to invitable friends, followed by the
	/// server sync in RefreshData.
	/// </summary>
	private void OnGetInvFriendsFinished(FriendsListResponse invFriends, Action<LoginResponse> callback, LoginResponse loginResponse, bool sync)
	{
		if (IsInternet())
		{
			if (invFriends.Code == BaseResponse.CODE_SUCCESS)
			{
				if (!sync)
				{
					SendLoginStateFinished("get-all-friends", false, "10.22");
				}
				// Strips from the response anyone who is already an app friend, changing the
				// response's own list before it is stored.
				foreach (SocialProfile appFriend in _appFriends)
				{
					for (int i = 0; i < invFriends.FriendsList.Count; i++)
					{
						if (appFriend.Uid == invFriends.FriendsList[i].Uid)
						{
							invFriends.FriendsList.Remove(invFriends.FriendsList[i]);
						}
					}
				}
				if (loginResponse.Type == SocialNetworkType.Facebook)
				{
					_invitableFriends = invFriends.FriendsList;
				}
				else
				{
					foreach (SocialProfile friend in invFriends.FriendsList)
					{
						bool isKnown = false;
						foreach (SocialProfile invitableFriend in _invitableFriends)
						{
							if (invitableFriend.Uid == friend.Uid)
							{
								isKnown = true;
								break;
							}
						}
						if (!isKnown)
						{
							_invitableFriends.Add(friend);
						}
					}
				}
				RefreshData(loginResponse, delegate(bool dataRefreshed)
				{
					OnRefreshDataFinihed(dataRefreshed, loginResponse, callback, sync);
				});
			}
			else
			{
				loginResponse.Code = invFriends.Code;
				OnQueryFailed(callback, loginResponse, sync);
			}
		}
		else
		{
			loginResponse.Code = CODE_NO_INTERNET;
			OnQueryFailed(callback, loginResponse, sync);
		}
	}

	private void OnRefreshDataFinihed(bool dataRefreshed, LoginResponse loginResponse, Action<LoginResponse> callback, bool sync)
	{
		// The profile is read before the branch, so it is updated even when the sync failed.
		_userProfile = Integration.GetUserProfile();
		if (dataRefreshed)
		{
			// Checked before _socialData is replaced below, while the old record still shows
			// whether a login ever finished.
			if (NeverLoginedBefore())
			{
				UserDataHolder.OnSucessLoginedFirstTime();
			}
			if (!sync)
			{
				SendLoginStateFinished("get-user-data", true, "10.23");
			}
			// A fresh record replaces the old one, with PrevType equal to the new type.
			_socialData = new SocialData();
			_socialData.UserId = loginResponse.UserId;
			_socialData.Type = loginResponse.Type;
			_socialData.PrevType = loginResponse.Type;
			_socialData.AccessToken = loginResponse.AccessToken;
			_socialDataSaver.SaveUserProfile(_userProfile);
			_socialDataSaver.SaveSocialData(_friendsProgress, _appFriends, _invitableFriends);
			// Three or more app friends triggers the viral report, e.g. 3 friends reports and 2
			// does not.
			if (_appFriends.Count >= 3)
			{
				ViralController.Report3FriendsInGame();
			}
			AppController.GetInstance().AnalyticsSender.AddSocialData(_userProfile, _friendsProgress.Count, _invitableFriends.Count);
			PlayerPrefsSaver.WriteSocialData(_socialData);
			callback(loginResponse);
		}
		else
		{
			loginResponse.Code = BaseResponse.CODE_HTTP_ERROR;
			OnQueryFailed(callback, loginResponse, sync);
		}
	}

	/// <summary>
	/// If Integration is logged in but the saved record shows no network, the attempt was a first
	/// login that failed midway, so it is logged out before the callback runs; the fail event is
	/// sent immediately and may go out before that delayed callback.
	/// </summary>
	private void OnQueryFailed(Action<LoginResponse> callback, LoginResponse response, bool syncroinization)
	{
		if (Integration.IsLogined())
		{
			if (!WasLoginedBefore())
			{
				Logout(delegate
				{
					callback.Invoke(response);
				});
			}
			else
			{
				callback(response);
			}
		}
		else
		{
			callback(response);
		}
		if (!syncroinization)
		{
			SendLoginFailEvent(response.Text);
		}
	}

	/// <summary>
	/// Builds the auth message from the network, user id and app-friend Uids, resets local progress
	/// when another user is detected, lets UserDataHolder add its data, then sends it; the reply
	/// goes to OnSocketAuthMessageSended.
	/// </summary>
	public void RefreshData(LoginResponse response, Action<bool> callback, bool testUser = false)
	{
		AuthenticationMessage authenticationMessage = new AuthenticationMessage();
		authenticationMessage.@params.first_name = string.Empty;
		authenticationMessage.@params.last_name = string.Empty;
		if (testUser)
		{
			Debug.LogError("test user");
			authenticationMessage.@params.type = "fb_mobile";
			authenticationMessage.@params.ppid = "TEST_USER_ID";
		}
		else
		{
			switch (response.Type)
			{
			case SocialNetworkType.Facebook:
				authenticationMessage.@params.type = "fb_mobile";
				break;
			case SocialNetworkType.OK:
				authenticationMessage.@params.type = "ok_mobile";
				break;
			case SocialNetworkType.VK:
				authenticationMessage.@params.type = "vk_mobile";
				break;
			}
			authenticationMessage.@params.ppid = response.UserId;
			// Uids are sent in the current order of the app-friend list.
			authenticationMessage.@params.friends = new string[_appFriends.Count];
			for (int i = 0; i < authenticationMessage.@params.friends.Length; i++)
			{
				authenticationMessage.@params.friends[i] = _appFriends[i].Uid;
			}
		}
		// Must run before OnRefreshDataFinihed replaces _socialData, since it compares against the
		// old record.
		UserChangeType userChangeType = DetectUserChangeType(response);
		if (userChangeType == UserChangeType.Another)
		{
			UserDataHolder.ResetProgress();
		}
		UserDataHolder.PrepareMessage(_syncHelper, authenticationMessage);
		SocketWorker.Sync(authenticationMessage, delegate(string result)
		{
			OnSocketAuthMessageSended(result, callback);
		});
	}

	/// <summary>
	/// Empty saved UserId gives FirstConnect, a different id gives Another; with the same id, a
	/// live saved Type gives SameRefresh, and after logout a matching or None PrevType gives
	/// SameLogout.
	/// </summary>
	private UserChangeType DetectUserChangeType(LoginResponse response)
	{
		UserChangeType result = UserChangeType.Another;
		if (string.IsNullOrEmpty(_socialData.UserId))
		{
			result = UserChangeType.FirstConnect;
		}
		else if (response.UserId == _socialData.UserId)
		{
			// Example: same id, Type None, PrevType VK, new login Facebook gives Another, so
			// progress is reset.
			result = ((_socialData.Type != SocialNetworkType.None) ? UserChangeType.SameRefresh : ((_socialData.PrevType == response.Type) ? UserChangeType.SameLogout : ((_socialData.PrevType == SocialNetworkType.None) ? UserChangeType.SameLogout : UserChangeType.Another)));
		}
		else
		{
			result = UserChangeType.Another;
		}
		return result;
	}

	/// <summary>
	/// True only for a non-empty reply that parses with requestId of zero or more and success set;
	/// that merges friend progress and refreshes user progress, while timeout and no connection
	/// give false.
	/// </summary>
	private void OnSocketAuthMessageSended(string message, Action<bool> callback)
	{
		bool isSynced = false;
		switch (message)
		{
		case SocketConnector.NO_CONNECTION_RESULT:
			break;
		case SocketConnector.TIMEOUT_RESULT:
			break;
		default:
			if (!string.IsNullOrEmpty(message))
			{
				SocialPlayerData socialPlayerData = new SocialPlayerData();
				socialPlayerData.ReadFromJson(message);
				if (socialPlayerData.requestId >= 0 && socialPlayerData.success)
				{
					MergeFriendsProgress(socialPlayerData.data.friends_last_levels);
					if (socialPlayerData != null)
					{
						UserDataHolder.RefreshUserProgress(_syncHelper, socialPlayerData);
					}
					isSynced = true;
				}
			}
			break;
		}
		callback(isSynced);
	}

	/// <summary>
	/// Same handling as the auth reply, except that an unsuccessful or negative-id reply also
	/// closes the socket.
	/// </summary>
	private void OnSocketSyncMessageSended(string message, Action<bool> callback)
	{
		bool isSynced = false;
		switch (message)
		{
		case SocketConnector.NO_CONNECTION_RESULT:
			break;
		case SocketConnector.TIMEOUT_RESULT:
			break;
		default:
			if (!string.IsNullOrEmpty(message))
			{
				SocialPlayerData socialPlayerData = new SocialPlayerData();
				socialPlayerData.ReadFromJson(message);
				if (socialPlayerData.requestId >= 0 && socialPlayerData.success)
				{
					MergeFriendsProgress(socialPlayerData.data.friends_last_levels);
					if (socialPlayerData != null)
					{
						UserDataHolder.RefreshUserProgress(_syncHelper, socialPlayerData);
					}
					isSynced = true;
				}
				else
				{
					SocketWorker.CloseConnection();
				}
			}
			break;
		}
		callback(isSynced);
	}

	/// <summary>
	/// Same reachability, login and cancel pattern as GetUserProfile, ending in
	/// Integration.WallPost.
	/// </summary>
	public void PostWall(PostWallData post, Action<BaseResponse> callback)
	{
		if (Application.internetReachability != NetworkReachability.NotReachable)
		{
			if (Integration.IsLogined())
			{
				Integration.WallPost(post, callback);
			}
			else
			{
				ChooseSocialNetwork(delegate(SocialNetworkType type)
				{
					OnPostWallSocialNetworkChoosen(type, post, callback);
				});
			}
		}
		else
		{
			BaseResponse baseResponse = new BaseResponse();
			baseResponse.Code = CODE_NO_INTERNET;
			baseResponse.Text = "No internet";
			callback(baseResponse);
			ShowNoInternetMessage();
		}
	}

	public void OnPostWallSocialNetworkChoosen(SocialNetworkType type, PostWallData post, Action<BaseResponse> callback)
	{
		if (type == SocialNetworkType.None)
		{
			BaseResponse baseResponse = new BaseResponse();
			baseResponse.Text = "Cancel";
			baseResponse.Code = CODE_USER_CANCEL;
			callback(baseResponse);
		}
		else
		{
			Login(type, delegate(LoginResponse loginResponce)
			{
				PostWallLoginFinished(loginResponce, post, callback);
			});
		}
	}

	/// <summary>
	/// On success the post goes out and Integration's reply reaches the callback, so this method
	/// returns without calling it.
	/// </summary>
	public void PostWallLoginFinished(LoginResponse loginResponse, PostWallData post, Action<BaseResponse> callback)
	{
		BaseResponse baseResponse = new BaseResponse();
		switch (loginResponse.Code)
		{
		case BaseResponse.CODE_SUCCESS:
			Integration.WallPost(post, callback);
			return;
		case LoginResponse.CODE_CANCEL:
			baseResponse.Text = "Cancel";
			baseResponse.Code = CODE_USER_CANCEL;
			break;
		default:
			baseResponse.Text = loginResponse.Text;
			baseResponse.Code = loginResponse.Code;
			break;
		}
		callback(baseResponse);
	}

	/// <summary>
	/// Sends the result to OnPostFinished instead of a caller's callback.
	/// </summary>
	public void PostWallNoCallback(PostWallData data)
	{
		PostWall(data, delegate(BaseResponse response)
		{
			FirePostFinishedEvent(response, data);
		});
	}

	/// <summary>
	/// Same reachability, login and cancel pattern as PostWall, ending in
	/// Integration.InviteFriends.
	/// </summary>
	public void Invite(InviteData invite, Action<BaseResponse> callback)
	{
		if (Application.internetReachability != NetworkReachability.NotReachable)
		{
			if (Integration.IsLogined())
			{
				Integration.InviteFriends(invite, callback);
			}
			else
			{
				ChooseSocialNetwork(delegate(SocialNetworkType type)
				{
					if (type == SocialNetworkType.None)
					{
						BaseResponse baseResponse = new BaseResponse();
						baseResponse.Text = "Cancel";
						baseResponse.Code = CODE_USER_CANCEL;
						callback(baseResponse);
					}
					else
					{
						Login(type, delegate(LoginResponse loginResponce)
						{
							BaseResponse baseResponse2 = new BaseResponse();
							switch (loginResponce.Code)
							{
							case BaseResponse.CODE_SUCCESS:
								Integration.InviteFriends(invite, callback);
								return;
							case LoginResponse.CODE_CANCEL:
								baseResponse2.Text = "Cancel";
								baseResponse2.Code = CODE_USER_CANCEL;
								break;
							default:
								baseResponse2.Text = loginResponce.Text;
								baseResponse2.Code = loginResponce.Code;
								break;
							}
							callback(baseResponse2);
						});
					}
				});
			}
		}
		else
		{
			BaseResponse baseResponse = new BaseResponse();
			baseResponse.Code = CODE_NO_INTERNET;
			baseResponse.Text = "No internet";
			callback(baseResponse);
			ShowNoInternetMessage();
		}
	}

	/// <summary>
	/// The result is discarded.
	/// </summary>
	public void Invite(InviteData invite)
	{
		Invite(invite, delegate
		{
		});
	}

	/// <summary>
	/// Same pattern as Invite, ending in Integration.AppRequest.
	/// </summary>
	public void Request(InviteData data, Action<BaseResponse> callback)
	{
		if (Application.internetReachability != NetworkReachability.NotReachable)
		{
			if (Integration.IsLogined())
			{
				Integration.AppRequest(data, callback);
			}
			else
			{
				ChooseSocialNetwork(delegate(SocialNetworkType type)
				{
					if (type == SocialNetworkType.None)
					{
						BaseResponse baseResponse = new BaseResponse();
						baseResponse.Text = "Cancel";
						baseResponse.Code = CODE_USER_CANCEL;
						callback(baseResponse);
					}
					else
					{
						Login(type, delegate(LoginResponse loginResponce)
						{
							BaseResponse baseResponse2 = new BaseResponse();
							switch (loginResponce.Code)
							{
							case BaseResponse.CODE_SUCCESS:
								Integration.AppRequest(data, callback);
								return;
							case LoginResponse.CODE_CANCEL:
								baseResponse2.Text = "Cancel";
								baseResponse2.Code = CODE_USER_CANCEL;
								break;
							default:
								baseResponse2.Text = loginResponce.Text;
								baseResponse2.Code = loginResponce.Code;
								break;
							}
							callback(baseResponse2);
						});
					}
				});
			}
		}
		else
		{
			BaseResponse baseResponse = new BaseResponse();
			baseResponse.Code = CODE_NO_INTERNET;
			baseResponse.Text = "No internet";
			callback(baseResponse);
			ShowNoInternetMessage();
		}
	}

	/// <summary>
	/// Sends the result to OnFriendsRequestFinished, true only for CODE_SUCCESS.
	/// </summary>
	public void Request(InviteData data)
	{
		Request(data, delegate(BaseResponse responce)
		{
			if (OnFriendsRequestFinished != null)
			{
				OnFriendsRequestFinished(responce.Code == BaseResponse.CODE_SUCCESS, data);
			}
		});
	}
}
