/*
 * Connects the game's social layer to VK: it logs in through the VK SDK plugin or restores a token
 * saved in PlayerPrefs, then calls VK API methods over HTTP for the profile, friends, wall posts,
 * invites and group membership. Each operation builds a method URL with PrepareRequest, passes it
 * to StartWebRequest, and ends in a handler that maps the HttpResponse type to a BaseResponse code
 * before invoking the caller's callback. Later calls read the login state in _accessToken,
 * _userID, _userProfile and IsLogined. SDK login is asynchronous: LoginWithSDK stores a pending
 * callback, which a plugin event handler subscribed in OnEnable completes, or a two-second timeout
 * after the app resumes. Posting a picture chains four requests: upload server lookup, an external
 * image service, saveWallPhoto, then wall.post.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using IntegrationData.HttpUtils;
using JsonObject;
using UnityEngine;

/// <summary>
/// The Unity message methods OnEnable, OnDisable and OnApplicationPause below drive the SDK event
/// wiring and the login timeout.
/// </summary>
public class VKMobileAdapter : BaseSocialAdapter
{
	public VKMobileAdapter()
	{
	}

	/// <summary>
	/// Keeps the base auth data and only stamps the network type as VK.
	/// </summary>
	public override LoginResponse GetAuthData()
	{
		var result = base.GetAuthData();
		result.Type = SocialNetworkType.VK;
		return result;
	}

	/// <summary>
	/// Pending SDK login completion. LoginWithSDK sets it. The LoggedIn event invokes it with an
	/// "access_token=..." string. AccessDenied or the resume timeout invokes it with null, which
	/// GetTokenCallback turns into a cancel.
	/// </summary>
	private Action<string> _sdkLoginCallback;
	/// <summary>
	/// Completion for SDK logout, invoked from the LoggedOut event.
	/// </summary>
	private Action _sdkLogoutCallback;
	/// <summary>
	/// True from LoginWithSDK until any plugin event arrives; OnApplicationPause and WaitCallback
	/// use it to tell whether a login is still pending.
	/// </summary>
	private bool _isLoginWithSDKStarted;
	/// <summary>
	/// Stops OnApplicationPause from starting a second WaitCallback while one is already running.
	/// </summary>
	private bool _isWaitTimeOutStarted;

	/// <summary>
	/// PlayerPrefs key for the encrypted auth JSON written by SaveLoginData and read by
	/// LoadAuthData.
	/// </summary>
	public const string VK_KEY = "VK";

	/// <summary>
	/// Without saved data this goes straight to SDK login. With saved data it first validates the
	/// stored token through CheckToken, and the checked result decides between a restored session,
	/// a timeout report or a fresh SDK login.
	/// </summary>
	public override void Login(Action<LoginResponse> callback)
	{
		var data = LoadAuthData();
		if (data == null)
		{
			DefaultLogin(callback);
		}
		else
		{
			CheckToken(data.access_token, data.user_id, checkTokenResult =>
			{
				var result = new LoginResponse();
				result.IsTryRefreshSession = true;
				switch (checkTokenResult.Code)
				{
					// A restored session copies the saved token and id into the adapter state;
					// _userProfile was already cached by OnCheckTokenFinished.
					case BaseResponse.CODE_SUCCESS:
						result.Code = BaseResponse.CODE_SUCCESS;
						IsLogined = true;
						_accessToken = data.access_token;
						_userID = data.user_id;
						result.UserId = _userID;
						result.AccessToken = _accessToken;
						result.Type = SocialNetworkType.VK;
						result.Text = "Restored session";
						break;
					// A timeout is reported as is, with no fallback to SDK login.
					case BaseResponse.CODE_TIMEOUT:
						result.Code = BaseResponse.CODE_TIMEOUT;
						result.Text = "Timeout";
						break;
					// CheckToken reports both transport errors and a VK error payload (such as a
					// rejected token) as CODE_HTTP_ERROR. The return stops this lambda from also
					// invoking the callback, because DefaultLogin will.
					case BaseResponse.CODE_HTTP_ERROR:
						DefaultLogin(callback);
						return;
				}
				// Also reached for any other code, such as UNKNOWN_ERROR when the token belongs to
				// a different user id; then Code keeps the LoginResponse default and only
				// IsTryRefreshSession is set.
				callback.Invoke(result);
			});
		}
	}

	/// <summary>
	/// Clears local state and the saved token at once and always reports CODE_SUCCESS. The callback
	/// is delivered only after the SDK raises LoggedOut.
	/// </summary>
	public override void Logout(Action<BaseResponse> callback)
	{
		IsLogined = false;
		_accessToken = String.Empty;
		_userID = String.Empty;
		ClearLoginData();
		BaseResponse response = new BaseResponse();
		response.Code = BaseResponse.CODE_SUCCESS;
		StartCoroutine(LogoutWithSdkDelay(callback, response));
	}

	private IEnumerator LogoutWithSdkDelay(Action<BaseResponse> callback, BaseResponse response)
	{
		// The SDK logout starts 0.3 seconds after the local state is cleared.
		yield return new WaitForSeconds(0.3f);
		LogoutWithSDK(() => { callback.Invoke(response); });
	}

	/// <summary>
	/// The picture link is appended to the message after a space and also sent as an attachment.
	/// For example, message "Hi" with link L becomes "Hi L".
	/// </summary>
	public override void PostWall(PostWallData post, Action<BaseResponse> callback)
	{
		string message;
		string pictureLink;
		string pictureUrl;
		post.GetData(SocialNetworkType.VK, out message, out pictureLink, out pictureUrl);
		message = message + " " + pictureLink;
		if (!String.IsNullOrEmpty(pictureUrl))
		{
			// A pictureUrl containing "photo-" is passed straight through as the attachment id.
			// Any other URL is uploaded first, and the upload's Text (the saved photo id) becomes
			// the attachment.
			if (pictureUrl.Contains("photo-"))
			{
				PerformWallPost(message, pictureLink, pictureUrl, callback);
			}
			else
			{
				UploadPhoto(pictureUrl, uploadResult =>
				{
					switch (uploadResult.Code)
					{
						case BaseResponse.CODE_SUCCESS:
							PerformWallPost(message, pictureLink, uploadResult.Text, callback);
							break;
						default:
							callback.Invoke(uploadResult);
							break;
					}
				});
			}
		}
		else
		{
			PerformWallPost(message, pictureLink, String.Empty, callback);
		}
	}

	#region IInvitable implementation
	/// <summary>
	/// Only the first user id is used; a null or empty list returns a default response without any
	/// request.
	/// </summary>
	public override void Invite(InviteData invite, Action<BaseResponse> callback)
	{
		BaseResponse response = new BaseResponse();
		string uids = String.Empty;
		if (invite.UserIds != null && invite.UserIds.Length > 0)
		{
			uids = invite.UserIds[0];
		}
		else
		{
			callback.Invoke(response);
			return;
		}
		Dictionary<string, string> dic = new Dictionary<string, string>();
		dic.Add("access_token", _accessToken);
		dic.Add("text", "Привет, мне нужна твоя помощь в игре!");
		dic.Add("type", "invite");
		dic.Add("user_id", uids);
		dic.Add("v", "5.37");
		var request = new HttpRequest();
		// isAddVkApi is false, so the URL is the bare "apps.sendRequest?..." method string handed
		// to the SDK's Call.
		request.Url = PrepareRequest("apps.sendRequest", dic, false);
		// The SDK call gets null callbacks, so the response below is the default BaseResponse,
		// sent immediately, and does not reflect the API result.
		com.playGenesis.VkUnityPlugin.VkApi.VkApiInstance.Call(request.Url, null, null);
		callback.Invoke(response);
	}
	#endregion

	#region IFriendsFilter, IFriendsProvider implementation
	/// <summary>
	/// InApp chooses friends.getAppUsers, otherwise friends.get; both return an id list, which
	/// PerformGetFriends turns into profiles with a second request.
	/// </summary>
	public override void GetFriends(GetFriendsOptions options, Action<FriendsListResponse> callback)
	{
		Dictionary<string, string> parameters = new Dictionary<string, string>();
		parameters.Add("access_token", _accessToken);
		string url = String.Empty;
		if (options.InApp)
		{
			url = PrepareRequest("friends.getAppUsers", parameters);
		}
		else
		{
			url = PrepareRequest("friends.get", parameters);
		}
		PerformGetFriends(url, callback);
	}
	#endregion

	private const string USERS_GET = "users.get";

	/// <summary>
	/// One field set shared by the profile, token check and friend profile requests, so every
	/// SocialProfile cast sees the same fields.
	/// </summary>
	private const string PROFILE_FORMAT = "first_name,last_name,photo_medium,sex,bdate,city,country";

	/// <summary>
	/// Uses the current _accessToken, so it only makes sense after a token is set. GetTokenCallback
	/// calls it right after taking the token.
	/// </summary>
	public override void GetUserProfile(GetProfileOptions options, Action<ProfileResponse> callback)
	{
		Dictionary<string, string> parameters = new Dictionary<string, string>();
		parameters.Add("fields", PROFILE_FORMAT);
		parameters.Add("access_token", _accessToken);
		parameters.Add("v", "5.29");
		var url = PrepareRequest(USERS_GET, parameters);
		var request = new HttpRequest();
		request.Url = url;
		StartWebRequest(request, httpResponse =>
		{
			OnGetUserProfileFinished(httpResponse, callback);
		});
	}

	/// <summary>
	/// Same users.get request as GetUserProfile but with the given token and no user_ids;
	/// OnCheckTokenFinished compares the returned user's uid with id.
	/// </summary>
	public override void CheckToken(string token, string id, Action<BaseResponse> callback)
	{
		Dictionary<string, string> parameters = new Dictionary<string, string>();
		parameters.Add("fields", PROFILE_FORMAT);
		parameters.Add("access_token", token);
		parameters.Add("v", "5.29");
		var url = PrepareRequest(USERS_GET, parameters);
		var request = new HttpRequest();
		request.Url = url;
		StartWebRequest(request, httpResponse =>
		{
			OnCheckTokenFinished(httpResponse, id, callback);
		});
	}

	private void OnGetUserProfileFinished(HttpResponse httpResponse, Action<ProfileResponse> callback)
	{
		ProfileResponse response = new ProfileResponse();
		switch (httpResponse.Type)
		{
			case HttpResponseType.Success:
				response.Code = BaseResponse.CODE_SUCCESS;
				var person = new VKPesonResponce();
				var personJson = new JSON(httpResponse.www.text);
				Debug.Log(httpResponse.www.text);
				person.ReadFromJson(personJson);
				response.Profile = (SocialProfile)person.response[0];
				response.Text = httpResponse.www.text;
				break;
			case HttpResponseType.Error:
				response.Code = BaseResponse.CODE_HTTP_ERROR;
				response.Text = httpResponse.www.error;
				break;
			case HttpResponseType.Timeout:
				response.Code = BaseResponse.CODE_TIMEOUT;
				break;
		}
		callback.Invoke(response);
	}

	/// <summary>
	/// Empty or null input (denied, timed out) yields CODE_CANCEL. Otherwise the string is split on
	/// '#', '&amp;' and '?', then each part on '='. For example, "access_token=abc" gives
	/// ["access_token", "abc"], while a part with extra '=' signs has more than two pieces and is
	/// skipped.
	/// </summary>
	private void GetTokenCallback(string webViewString, Action<LoginResponse> callback)
	{
		LoginResponse result = new LoginResponse();
		if (String.IsNullOrEmpty(webViewString))
		{
			result.Code = LoginResponse.CODE_CANCEL;
			result.Text = "Cancel";
			callback.Invoke(result);
			return;
		}
		char[] separatorMain = { '#', '&', '?' };
		char[] separator = { '=' };
		string[] components = webViewString.Split(separatorMain);
		foreach (string item in components)
		{
			string[] component = item.Split(separator);
			if (component.Length == 2 && component[0] == "access_token")
			{
				_accessToken = component[1];
				IsLogined = true;
				// IsLogined is already true before this profile fetch returns, and stays true if
				// the fetch fails.
				GetUserProfile(new GetProfileOptions(), profileResponse =>
				{
					OnGetUserProfileTokenFinished(profileResponse, callback);
				});
				return;
			}
		}
		// No access_token part was found; the caller gets a LoginResponse with its default code.
		callback.Invoke(result);
	}

	/// <summary>
	/// Only the success branch persists the token and user id, which a later Login restores through
	/// CheckToken. The HTTP error branch carries no text.
	/// </summary>
	private void OnGetUserProfileTokenFinished(ProfileResponse profileResponse, Action<LoginResponse> callback)
	{
		LoginResponse result = new LoginResponse();
		switch (profileResponse.Code)
		{
			case BaseResponse.CODE_SUCCESS:
				var authData = new BaseAuthData();
				authData.access_token = _accessToken;
				authData.user_id = profileResponse.Profile.Uid;
				_userID = profileResponse.Profile.Uid;
				SaveLoginData(authData);
				result.Code = BaseResponse.CODE_SUCCESS;
				result.AccessToken = _accessToken;
				result.UserId = _userID;
				result.Type = SocialNetworkType.VK;
				result.Text = profileResponse.Text;
				_userProfile = profileResponse.Profile;
				break;
			case BaseResponse.CODE_HTTP_ERROR:
				result.Code = BaseResponse.CODE_HTTP_ERROR;
				break;
			case BaseResponse.CODE_TIMEOUT:
				result.Code = BaseResponse.CODE_TIMEOUT;
				result.Text = "Timeout";
				break;
		}
		callback.Invoke(result);
	}

	/// <summary>
	/// Starts as UNKNOWN_ERROR, which stays if the token is valid but the returned uid differs from
	/// id.
	/// </summary>
	private void OnCheckTokenFinished(HttpResponse httpResponse, string id, Action<BaseResponse> callback)
	{
		BaseResponse response = new BaseResponse();
		response.Code = BaseResponse.UNKNOWN_ERROR;
		switch (httpResponse.Type)
		{
			case HttpResponseType.Success:
				var person = new VKPesonResponce();
				var json = new JSON(httpResponse.www.text);
				Debug.Log("RESPONSE: " + httpResponse.www.text);
				Debug.Log(json.ToJSON("error").ToInt("error_code"));
				// A positive error_code inside a successful HTTP reply is reported as
				// CODE_HTTP_ERROR, so Login falls back to SDK login.
				if (json.ToJSON("error").ToInt("error_code") > 0)
				{
					response.Code = BaseResponse.CODE_HTTP_ERROR;
					response.Text = httpResponse.www.text;
				}
				else
				{
					person.ReadFromJson(json);
					if (person.response[0].uid.ToString() == id)
					{
						response.Code = BaseResponse.CODE_SUCCESS;
						response.Text = httpResponse.www.text;
						// Caches the profile so a restored session needs no separate
						// GetUserProfile call.
						_userProfile = (SocialProfile)person.response[0];
					}
				}
				break;
			case HttpResponseType.Timeout:
				response.Code = BaseResponse.CODE_TIMEOUT;
				response.Text = "Timeout";
				break;
			case HttpResponseType.Error:
				response.Code = BaseResponse.CODE_HTTP_ERROR;
				response.Text = httpResponse.www.text;
				break;
		}
		callback.Invoke(response);
	}

	/// <summary>
	/// Bridges the SDK's raw token string into a LoginResponse through GetTokenCallback.
	/// </summary>
	private void DefaultLogin(Action<LoginResponse> callback)
	{
		LoginWithSDK(result =>
		{
			GetTokenCallback(result, callback);
		});
	}

	private void PerformGetFriends(string url, Action<FriendsListResponse> callback)
	{
		var request = new HttpRequest();
		request.Url = url;
		StartWebRequest(request, httpResponse =>
		{
			OnGetFriendsArrayFinished(httpResponse, callback);
		});
	}

	/// <summary>
	/// The success path with ids does not invoke the callback here; OnGetFriendsProfilesFinished
	/// does after the profile request. The empty and failure paths call back directly.
	/// </summary>
	private void OnGetFriendsArrayFinished(HttpResponse httpResponse, Action<FriendsListResponse> callback)
	{
		FriendsListResponse response = new FriendsListResponse();
		switch (httpResponse.Type)
		{
			case HttpResponseType.Success:
				var jsonObject = new JSON(httpResponse.www.text);
				var vkidsResponce = new VKIdsResponce();
				vkidsResponce.ReadFormJson(jsonObject);
				if (vkidsResponce.response.Length > 0)
				{
					string userIds = String.Empty;
					// At most the first 1000 ids are considered. Above 250, a 250-id window is
					// picked at random with count in [250, length). For example, with 600 ids and
					// count 400, index is 150 and ids 150 to 399 are requested.
					int length = Mathf.Min(vkidsResponce.response.Length, 1000);
					int index = 0;
					int count = length;
					if (length > 250)
					{
						count = UnityEngine.Random.Range(250, length);
						index = count - 250;
					}
					for (int i = index; i < count; i++)
					{
						userIds = userIds + vkidsResponce.response[i] + ",";
					}
					// Removes the trailing comma left by the join loop.
					string uids = userIds.Trim(new char[] { ',' });
					Dictionary<string, string> parameters = new Dictionary<string, string>();
					parameters.Add("fields", PROFILE_FORMAT);
					parameters.Add("v", "5.29");
					parameters.Add("access_token", _accessToken);
					parameters.Add("user_ids", uids);
					var request = new HttpRequest();
					request.Url = PrepareRequest(USERS_GET, parameters);
					StartWebRequest(request, httpResponseProfiles =>
					{
						OnGetFriendsProfilesFinished(httpResponseProfiles, callback);
					});
				}
				else
				{
					response.Code = BaseResponse.CODE_SUCCESS;
					response.Text = "no friends";
					var vk = new VKPesonResponce();
					vk.ReadFromJson(jsonObject);
					var list = new List<SocialProfile>();
					response.FriendsList = list;
					callback.Invoke(response);
				}
				break;
			case HttpResponseType.Timeout:
				response.Code = BaseResponse.CODE_TIMEOUT;
				response.Text = "Timeout";
				callback.Invoke(response);
				break;
			case HttpResponseType.Error:
				response.Code = BaseResponse.CODE_HTTP_ERROR;
				response.Text = httpResponse.www.text;
				callback.Invoke(response);
				break;
		}
	}

	/// <summary>
	/// Each parsed person is cast to SocialProfile in response order.
	/// </summary>
	private void OnGetFriendsProfilesFinished(HttpResponse httpResponse, Action<FriendsListResponse> callback)
	{
		FriendsListResponse response = new FriendsListResponse();
		switch (httpResponse.Type)
		{
			case HttpResponseType.Success:
				response.Code = BaseResponse.CODE_SUCCESS;
				response.Text = httpResponse.www.text;
				var vk = new VKPesonResponce();
				var jsonObject = new JSON(httpResponse.www.text);
				vk.ReadFromJson(jsonObject);
				var list = new List<SocialProfile>();
				for (int i = 0; i < vk.response.Length; i++)
				{
					list.Add((SocialProfile)vk.response[i]);
				}
				response.FriendsList = list;
				break;
			case HttpResponseType.Error:
				response.Code = BaseResponse.CODE_HTTP_ERROR;
				response.Text = httpResponse.www.text;
				break;
			case HttpResponseType.Timeout:
				response.Code = BaseResponse.CODE_TIMEOUT;
				response.Text = "Timeout";
				break;
		}
		callback.Invoke(response);
	}

	#region Post Wall
	/// <summary>
	/// The message is URL-escaped here because PrepareRequest does not escape values. Attachments
	/// are the picture id then the link, comma-joined (for example "photo-1_2,L"), and the
	/// parameter is left out when both are empty.
	/// </summary>
	private void PerformWallPost(string message, string linkUrl, string pictureID, Action<BaseResponse> callback)
	{
		Dictionary<string, string> parameters = new Dictionary<string, string>();
		parameters.Add("access_token", _accessToken);
		parameters.Add("message", WWW.EscapeURL(message));
		string targetUrl = String.Empty;
		if (!String.IsNullOrEmpty(pictureID))
		{
			targetUrl = targetUrl + pictureID + ",";
		}
		if (!String.IsNullOrEmpty(linkUrl))
		{
			targetUrl = targetUrl + linkUrl + ",";
		}
		if (!String.IsNullOrEmpty(targetUrl))
		{
			parameters.Add("attachments", targetUrl.Trim(new char[] { ',' }));
		}
		var url = PrepareRequest("wall.post", parameters);
		var request = new HttpRequest();
		request.Url = url;
		StartWebRequest(request, httpResponse =>
		{
			OnPerformWallPostFinished(httpResponse, callback);
		});
	}

	private void OnPerformWallPostFinished(HttpResponse httpResponse, Action<BaseResponse> callback)
	{
		BaseResponse result = GetBaseResponeFromHttp(httpResponse);
		callback.Invoke(result);
	}

	/// <summary>
	/// Step one of the upload chain: ask VK for the wall upload server URL.
	/// </summary>
	private void UploadPhoto(string pictureUrl, Action<BaseResponse> callback)
	{
		Dictionary<string, string> parameters = new Dictionary<string, string>();
		parameters.Add("access_token", _accessToken);
		var request = new HttpRequest();
		request.Url = PrepareRequest("photos.getWallUploadServer", parameters);
		StartWebRequest(request, httpResponseUploadServer =>
		{
			OnGetUploadServerFinised(httpResponseUploadServer, pictureUrl, callback);
		});
	}

	/// <summary>
	/// Builds a request to an external image service with the picture URL as src and the escaped VK
	/// upload_url as dst. Its reply is parsed as VK's upload result (server, photo, hash). Any
	/// unlisted response type calls back with a default result.
	/// </summary>
	private void OnGetUploadServerFinised(HttpResponse httpResponse, string pictureUrl, Action<BaseResponse> callback)
	{
		BaseResponse result = new BaseResponse();
		switch (httpResponse.Type)
		{
			case HttpResponseType.Success:
				var uploadServer = new VKUploadServerRoot();
				uploadServer.ReadFromJson(new JSON(httpResponse.www.text));
				var cutImageUrl = new System.Text.StringBuilder("http://images.example/PostImage.ashx?src=");
				cutImageUrl.Append(pictureUrl);
				cutImageUrl.Append("&dst=");
				cutImageUrl.Append(WWW.EscapeURL(uploadServer.response.upload_url));
				var request = new HttpRequest();
				request.Url = cutImageUrl.ToString();
				StartWebRequest(request, httpResponseCut =>
				{
					OnCutImageFinised(httpResponseCut, callback);
				});
				break;
			case HttpResponseType.Timeout:
				result.Code = BaseResponse.CODE_TIMEOUT;
				callback.Invoke(result);
				break;
			case HttpResponseType.Error:
				result.Code = BaseResponse.CODE_HTTP_ERROR;
				result.Text = httpResponse.www.error;
				callback.Invoke(result);
				break;
			default:
				callback.Invoke(result);
				break;
		}
	}

	/// <summary>
	/// On success, server, photo and hash are passed back to photos.saveWallPhoto. The whole URL is
	/// escaped because PrepareRequest leaves these values raw. The return skips the final callback
	/// so the caller hears only from OnUploadFinished.
	/// </summary>
	private void OnCutImageFinised(HttpResponse httpResponse, Action<BaseResponse> callback)
	{
		BaseResponse response = new BaseResponse();
		switch (httpResponse.Type)
		{
			case HttpResponseType.Success:
				var uploadResult = new UploadResult();
				uploadResult.ReadFromJson(new JSON(httpResponse.www.text));
				Dictionary<string, string> parameters = new Dictionary<string, string>();
				parameters.Add("server", uploadResult.server.ToString());
				parameters.Add("photo", uploadResult.photo.ToString());
				parameters.Add("hash", uploadResult.hash.ToString());
				parameters.Add("access_token", _accessToken);
				var url = PrepareRequest("photos.saveWallPhoto", parameters);
				url = Uri.EscapeUriString(url);
				var request = new HttpRequest();
				request.Url = url;
				StartWebRequest(request, httpResponseUpload =>
				{
					OnUploadFinished(httpResponseUpload, callback);
				});
				return;
			case HttpResponseType.Timeout:
				response.Code = BaseResponse.CODE_TIMEOUT;
				response.Text = "Timeout";
				break;
			case HttpResponseType.Error:
				response.Code = BaseResponse.CODE_HTTP_ERROR;
				response.Text = httpResponse.www.error;
				break;
		}
		callback.Invoke(response);
	}

	/// <summary>
	/// On success Text holds the id of the first saved photo, which PostWall attaches to the wall
	/// post.
	/// </summary>
	private void OnUploadFinished(HttpResponse httpResponse, Action<BaseResponse> callback)
	{
		BaseResponse response = new BaseResponse();
		switch (httpResponse.Type)
		{
			case HttpResponseType.Success:
				response.Code = BaseResponse.CODE_SUCCESS;
				var photoResult = new VKPhotoRoot();
				photoResult.ReadFromJson(new JSON(httpResponse.www.text));
				response.Text = photoResult.response[0].id;
				break;
			case HttpResponseType.Timeout:
				response.Code = BaseResponse.CODE_TIMEOUT;
				response.Text = "Timeout";
				break;
			case HttpResponseType.Error:
				response.Code = BaseResponse.CODE_HTTP_ERROR;
				response.Text = httpResponse.www.error;
				break;
		}
		callback.Invoke(response);
	}
	#endregion

	private const string VKAPI = "https://api.vk.com/method/";
	private const string LOGIN_URL = "https://oauth.vk.com/authorize?";

	/// <summary>
	/// Joins the method name and args into a query string with no escaping. For example,
	/// ("users.get", {fields=a, v=5.29}) gives VKAPI + "users.get?fields=a&amp;v=5.29". The trim
	/// drops the trailing '&amp;', and with no args the result ends in "?".
	/// </summary>
	private string PrepareRequest(string methodName, Dictionary<string, string> args = null, bool isAddVkApi = true)
	{
		System.Text.StringBuilder url = new System.Text.StringBuilder();
		if (isAddVkApi)
		{
			url.Append(VKAPI);
		}
		url.AppendFormat("{0}?", methodName);
		if (args != null)
		{
			foreach (KeyValuePair<string, string> s in args)
			{
				url.AppendFormat("{0}={1}&", s.Key, s.Value);
			}
		}
		return url.ToString().Trim(new char[] { '&' });
	}

	/// <summary>
	/// Sends the logged-in user id without an access token. The raw HttpResponse goes to the caller
	/// unparsed.
	/// </summary>
	public void PerformIsMember(string groupId, Action<HttpResponse> callback)
	{
		Dictionary<string, string> parameters = new Dictionary<string, string>();
		parameters.Add("user_id", _userID);
		parameters.Add("group_id", groupId);
		parameters.Add("extended", "0");
		var request = new HttpRequest();
		string url = PrepareRequest("groups.isMember", parameters);
		request.Url = url;
		StartWebRequest(request, callback);
	}

	/// <summary>
	/// Needs the access token; the raw HttpResponse goes to the caller unparsed.
	/// </summary>
	public void PerformJoinGroup(string groupId, Action<HttpResponse> callback)
	{
		Dictionary<string, string> parameters = new Dictionary<string, string>();
		parameters.Add("group_id", groupId);
		parameters.Add("access_token", _accessToken);
		var request = new HttpRequest();
		string url = PrepareRequest("groups.join", parameters);
		request.Url = url;
		StartWebRequest(request, callback);
	}
		
	/// <summary>
	/// The serialized auth JSON goes through Encrypt before storage, and LoadAuthData reverses it
	/// with Decrypt.
	/// </summary>
	void SaveLoginData(BaseAuthData data)
	{
		string jsonData = data.GetJson().serialized;
		
		PlayerPrefs.SetString(VK_KEY, Encrypt(jsonData));
	}

	public override void ClearLoginData()
	{
		if (PlayerPrefs.HasKey(VK_KEY))
		{
			PlayerPrefs.DeleteKey(VK_KEY);
		}
	}

	/// <summary>
	/// Returns null when the key is absent or decrypts to an empty string; Login treats null as a
	/// reason to start SDK login.
	/// </summary>
	BaseAuthData LoadAuthData()
	{
		if (PlayerPrefs.HasKey(VK_KEY))
		{
			var data = Decrypt(PlayerPrefs.GetString(VK_KEY));
			if (!String.IsNullOrEmpty(data))
			{
				JSON json = new JSON(data);
				BaseAuthData authData = new BaseAuthData();
				authData.ReadFromJson(json);
				return authData;
			}
			return null;
		}
		return null;
	}

	/// <summary>
	/// After two seconds, a login that is still pending completes with null (a cancel). The
	/// callback is then cleared, so a late LoggedIn event cannot invoke it a second time. If an
	/// event arrived first, the flag is already false and nothing happens.
	/// </summary>
	private IEnumerator WaitCallback()
	{
		_isWaitTimeOutStarted = true;
		yield return new WaitForSeconds(2);
		if (_isLoginWithSDKStarted)
		{
			if (_sdkLoginCallback != null)
			{
				_sdkLoginCallback.Invoke(null);
				_sdkLoginCallback = null;
			}
			_isWaitTimeOutStarted = false;
		}
	}

	/// <summary>
	/// Overwrites any pending callback, so only the latest login request gets the SDK result.
	/// </summary>
	private void LoginWithSDK(Action<string> callback)
	{
		_isLoginWithSDKStarted = true;
		_sdkLoginCallback = callback;
		com.playGenesis.VkUnityPlugin.VkApi.VkApiInstance.Login();
	}

	private void LogoutWithSDK(Action callback)
	{
		_sdkLogoutCallback = callback;
		com.playGenesis.VkUnityPlugin.VkApi.VkApiInstance.Logout();
	}

	/// <summary>
	/// Subscribes to the plugin events; OnDisable removes the same three handlers, so a disabled
	/// adapter gets no events and re-enabling does not subscribe twice.
	/// </summary>
	void OnEnable()
	{
		com.playGenesis.VkUnityPlugin.VkApi.VkApiInstance.LoggedIn += VkApiInstance_LoggedIn;
		com.playGenesis.VkUnityPlugin.VkApi.VkApiInstance.LoggedOut += VkApiInstance_LoggedOut;
		com.playGenesis.VkUnityPlugin.VkApi.VkApiInstance.AccessDenied += VkApiInstance_AccessDenied;
	}

	void OnDisable()
	{
		com.playGenesis.VkUnityPlugin.VkApi.VkApiInstance.LoggedIn -= VkApiInstance_LoggedIn;
		com.playGenesis.VkUnityPlugin.VkApi.VkApiInstance.LoggedOut -= VkApiInstance_LoggedOut;
		com.playGenesis.VkUnityPlugin.VkApi.VkApiInstance.AccessDenied -= VkApiInstance_AccessDenied;
	}

	/// <summary>
	/// Reports logout completion and clears both login flags, which also stops a pending
	/// WaitCallback from acting.
	/// </summary>
	void VkApiInstance_LoggedOut()
	{
		if (_sdkLogoutCallback != null)
		{
			_sdkLogoutCallback.Invoke();
		}
		_isLoginWithSDKStarted = false;
		_isWaitTimeOutStarted = false;
		Debug.Log(_isLoginWithSDKStarted);
	}

	/// <summary>
	/// Wraps the SDK token as "access_token=&lt;token&gt;" so GetTokenCallback's parser can extract
	/// it.
	/// </summary>
	void VkApiInstance_LoggedIn()
	{
		if (_sdkLoginCallback != null)
		{
			_sdkLoginCallback.Invoke(String.Format("access_token={0}", com.playGenesis.VkUnityPlugin.VkApi.currentToken.access_token));
		}
		_isLoginWithSDKStarted = false;
		_isWaitTimeOutStarted = false;
		Debug.Log(_isLoginWithSDKStarted);
	}

	/// <summary>
	/// Completes a pending login as a cancel, clears the flags, then runs a full Logout to remove
	/// the saved token and SDK session; its result is ignored.
	/// </summary>
	void VkApiInstance_AccessDenied(object sender, com.playGenesis.VkUnityPlugin.ErrorInfo e)
	{
		if (_sdkLoginCallback != null)
		{
			_sdkLoginCallback.Invoke(null);
		}
		_isLoginWithSDKStarted = false;
		_isWaitTimeOutStarted = false;
		Debug.Log(_isLoginWithSDKStarted);
		Logout(response => { });
	}

	/// <summary>
	/// If the app resumes while an SDK login is pending and no timeout is running, WaitCallback
	/// cancels the login unless a plugin event arrives within two seconds.
	/// </summary>
	private void OnApplicationPause(bool paused)
	{
		if (!paused && _isLoginWithSDKStarted && !_isWaitTimeOutStarted)
		{
			Debug.Log("Wait timeout started");
			StartCoroutine(WaitCallback());
		}	
	}


}

/// <summary>
/// Holds the photos.getWallUploadServer reply; only upload_url is used in this code.
/// </summary>
public class VKUploadServer
{
	public string upload_url;
	public int aid;
	public int mid;

	public VKUploadServer()
	{
	}

	public void ReadFromJson(JSON jsonObject)
	{
		upload_url = jsonObject.ToString("upload_url");
		aid = jsonObject.ToInt("aid");
		mid = jsonObject.ToInt("mid");
	}
}

/// <summary>
/// Unwraps the top-level "response" object of the upload server reply.
/// </summary>
public class VKUploadServerRoot
{
	public VKUploadServer response;

	public VKUploadServerRoot()
	{
	}

	public void ReadFromJson(JSON jsonObject)
	{
		response = new VKUploadServer();
		response.ReadFromJson(jsonObject.ToJSON("response"));
	}
}

/// <summary>
/// The upload reply fields that OnCutImageFinised sends back to photos.saveWallPhoto.
/// </summary>
public class UploadResult
{
	public int server;
	public string photo;
	public string hash;

	public UploadResult()
	{
	}

	public void ReadFromJson(JSON jsonObject)
	{
		server = jsonObject.ToInt("server");
		photo = jsonObject.ToString("photo");
		hash = jsonObject.ToString("hash");
	}
}

/// <summary>
/// Builds one VKPhoto for each element of the "response" array; OnUploadFinished reads only the
/// first.
/// </summary>
public class VKPhotoRoot
{
	public VKPhoto[] response;

	public VKPhotoRoot()
	{
	}

	public void ReadFromJson(JSON jsonOject)
	{
		JSON[] array = jsonOject.ToArray<JSON>("response");
		response = new VKPhoto[array.Length];
		for (int i = 0; i < response.Length; i++)
		{
			response[i] = new VKPhoto();
			response[i].ReadFromJson(array[i]);
		}
	}
}

/// <summary>
/// One saved photo from photos.saveWallPhoto; id is read as a string because OnUploadFinished uses
/// it directly as the attachment text.
/// </summary>
public class VKPhoto
{
	public int pid;
	public string id;
	public int aid;
	public int owner_id;
	public string src;
	public string src_big;
	public string src_small;
	public int width;
	public int height;
	public string text;
	public int created;

	public VKPhoto()
	{
	}

	public void ReadFromJson(JSON jsonObject)
	{
		pid = jsonObject.ToInt("pid");
		id = jsonObject.ToString("id");
		aid = jsonObject.ToInt("aid");
		owner_id = jsonObject.ToInt("owner_id");
		src = jsonObject.ToString("src");
		src_big = jsonObject.ToString("src_big");
		src_small = jsonObject.ToString("src_small");
		width = jsonObject.ToInt("width");
		height = jsonObject.ToInt("height");
		text = jsonObject.ToString("text");
		created = jsonObject.ToInt("created");
	}
}
