/*
 * Connects the app to a social network through the shared BaseSocialAdapter interface, covering
 * login, session restore, friend lists, profile lookup and wall posts. Login first loads stored
 * tokens from PlayerPrefs and checks the access token with a signed users.getCurrentUser call. If
 * the reply contains an error, it refreshes the token at the token endpoint. If the check fails
 * over HTTP, it falls back to a web view authorization-code flow. CheckToken, GetFriends and
 * GetUserProfile build their URLs through PrepareRequset, which signs the arguments with the
 * public key, access token and app key. The access token, refresh token and user id are fields
 * shared by all these callbacks and are saved again after each successful token exchange.
 */
using JsonObject;
using UnityEngine;
using System;
using System.Collections.Generic;
using IntegrationData.HttpUtils;
using System.Text;
using System.Security.Cryptography;

public class OKMobileAdapter : BaseSocialAdapter
{
	/// <summary>
	/// PlayerPrefs key under which SaveLoginData stores the encrypted session and from which
	/// LoadLoginData and ClearLoginData read and delete it.
	/// </summary>
	public const string OK_KEY = "OK";

	private const string OK_LOGIN = "https://www.odnoklassniki.ru/oauth/authorize";
	private const string OK_TOKEN_URL = "https://api.odnoklassniki.ru/oauth/token.do";
	private const string OK_API = "https://api.odnoklassniki.ru/fb.do?";
	private const string REDIRECT = "http://testdev.static.example/OK/index.html";
	/// <summary>
	/// Comma-separated fields requested from users.getInfo for each friend in OnGetFriendsFinished.
	/// </summary>
	private const string PROFILE_FORMAT = "uid,name,pic_1,first_name,last_name,gender,birthday";
	private const string PATTERN_TO_ARRAY = "{ \"{0}\": {1}}";

	/// <summary>
	/// Comes from stored login data or from the code exchange, is sent by RefreshToken to get a new
	/// access token, and is emptied by Logout.
	/// </summary>
	private string _refreshToken;
	/// <summary>
	/// Set in Init and sent as application_key in every signed API call, so Init must run before
	/// Login or any request.
	/// </summary>
	private string _publicKey;

	public override LoginResponse GetAuthData ()
	{
		LoginResponse response = base.GetAuthData ();
		response.Type = SocialNetworkType.OK;
		return response;
	}

	public override void Init (SocialNetworkAppData data, float timeout)
	{
		base.Init (data, timeout);
		_publicKey = data.PublicKey;
	}

	public override void Login (Action<LoginResponse> callback)
	{
		// Null when nothing is stored or when decryption yields an empty string; either case goes
		// straight to the web view login.
		OKLoginData loginData = LoadLoginData ();
		if (loginData == null) {
			DefaultLogin (callback);
		} else {
			// Set before CheckToken because RefreshToken reads _refreshToken and _userID when it
			// saves refreshed login data.
			_refreshToken = loginData.refresh_token;
			_userID = loginData.user_id;
			// CheckToken may call RefreshToken internally; when the refresh succeeds, result is an
			// OKRefreshTokenResponse carrying the new access token.
			CheckToken (loginData.access_token, loginData.user_id, delegate(BaseResponse result) {
				
				LoginResponse response = new LoginResponse ();
				response.IsTryRefreshSession = true;
				switch (result.Code) {
				
				case BaseResponse.CODE_SUCCESS:
					_accessToken = loginData.access_token;
					// On the refresh path the new token replaces the stored one, which
					// RefreshToken has already saved to PlayerPrefs.
					if (result is OKRefreshTokenResponse) {
						_accessToken = (result as OKRefreshTokenResponse).AccessToken;
					}
				
					_refreshToken = loginData.refresh_token;
					_userID = loginData.user_id;
				
					response.Text = "RestoreSession";
					IsLogined = true;
					response.Code = BaseResponse.CODE_SUCCESS;
					response.AccessToken = _accessToken;
					response.UserId = _userID;
					response.Type = SocialNetworkType.OK;
					break;
				
				// A timeout is passed through without opening the login page, so a slow network
				// does not force a new sign-in.
				case BaseResponse.CODE_TIMEOUT:
					response.Code = result.Code;
					response.Text = result.Text;
					break;
				
				// An HTTP error treats the stored session as unusable and runs the full web view
				// login; the return keeps the callback from firing twice, since DefaultLogin
				// reports through the same callback.
				case BaseResponse.CODE_HTTP_ERROR:
					DefaultLogin (callback);
					return;
				
				// Any other code, such as a check whose uid differed from the stored one, reaches
				// the callback with only IsTryRefreshSession set.
				default:
				
					break;
				}
			
				callback (response);
			});
		}
	}

	public override void Logout (Action<BaseResponse> callback)
	{
		// Clears the in-memory session and the stored data before resetting cookies, and reports
		// success once ResetCookes invokes its continuation.
		_accessToken = string.Empty;
		IsLogined = false;
		_userID = string.Empty;
		_refreshToken = string.Empty;
		ClearLoginData ();
		BaseResponse response = new BaseResponse ();
		response.Code = BaseResponse.CODE_SUCCESS;
		ResetCookes (() => callback (response));
	}

	/// <summary>
	/// Signs the request with the token being checked rather than _accessToken; userId is kept for
	/// OnCheckTokenRequestFinished to compare against the returned uid.
	/// </summary>
	public override void CheckToken (string accessToken, string userId, Action<BaseResponse> callback)
	{
		Dictionary<string, string> args = new Dictionary<string, string> ();
		args.Add ("application_key", _publicKey);
		args.Add ("access_token", accessToken);
		string url = PrepareRequset ("users.getCurrentUser", args);
		
		HttpRequest request = new HttpRequest ();
		request.Url = url;
		StartWebRequest (request, delegate(HttpResponse httpResponse) {
			OnCheckTokenRequestFinished (httpResponse, userId, callback);
		});
	}

	/// <summary>
	/// Builds a media-topic attachment with a text block and one app image, signs it, and opens the
	/// posting widget in a web view; OnPostWallWebViewFinished turns the returned URL into the
	/// result.
	/// </summary>
	public override void PostWall (PostWallData post, Action<BaseResponse> callback)
	{
		string message;
		string thumbImageUrl;
		string title;
		string permission;
		post.GetData (SocialNetworkType.OK, out message, out permission, out thumbImageUrl);
		// A missing AppTitle leaves the image title empty rather than failing.
		if (post.AdditionalData.ContainsKey (AdditionalPostDataType.AppTitle))
			title = post.AdditionalData [AdditionalPostDataType.AppTitle];
		else
			title = String.Empty;

		string secretKey = _appKey;
		MediaPostAttachment attachment = new MediaPostAttachment ();
		attachment.app.images [0].url = thumbImageUrl;
		attachment.app.images [0].title = title;
		attachment.app.images [0].mark = "mark";
		attachment.app.text = string.Empty;
		attachment.text.text = message;
		string attachmentJson = attachment.ToJsonString ();
		
		string returnUrl = REDIRECT;

		// The signature covers the raw, unescaped attachment JSON and return URL, concatenated as
		// name=value pairs in alphabetical order with no separators and the app key appended; the
		// URL itself carries the escaped forms.
		string signature = CalcMD5 ("st.attachment=" + attachmentJson
		+ "st.return=" + returnUrl + secretKey);
		
		StringBuilder url = new StringBuilder ();
		url.Append ("https://connect.ok.ru/dk?st.cmd=WidgetMediatopicPost");
		url.AppendFormat ("&st.app={0}", _appId);
		url.AppendFormat ("&st.attachment={0}", WWW.EscapeURL (attachmentJson));
		url.AppendFormat ("&st.return={0}", WWW.EscapeURL (returnUrl));
		url.AppendFormat ("&st.popup={0}", "on");
		url.AppendFormat ("&st.silent={0}", "on");
		url.AppendFormat ("&st.signature={0}", signature);
		Debug.Log (url.ToString ());

		string fullUrl = url.ToString ();
		// REDIRECT is passed so the web view can recognise the widget's return URL; the string it
		// produces goes to OnPostWallWebViewFinished.
		CreateWebView (fullUrl, REDIRECT, SocialNetworkType.OK, delegate(string result) {
			OnPostWallWebViewFinished (result, callback);
		});
	}

	public override void Invite (InviteData invite, Action<BaseResponse> callback)
	{
		// Invite always answers immediately with a default-coded response and this text.
		callback (new BaseResponse () { Text = "Not supported" });
	}

	/// <summary>
	/// Runs in two steps: this request fetches friend uids, then OnGetFriendsFinished requests
	/// profiles for at most 100 of them.
	/// </summary>
	public override void GetFriends (GetFriendsOptions options, Action<FriendsListResponse> callback)
	{
		Dictionary<string, string> args = new Dictionary<string, string> ();
		args.Add ("access_token", _accessToken);
		args.Add ("application_key", _publicKey);

		string url = string.Empty;
		// The flag is captured for the handler because the two methods reply in different shapes.
		bool inApp = options.InApp;
		if (inApp) {
			url = PrepareRequset ("friends.getAppUsers", args);
		} else {
			url = PrepareRequset ("friends.get", args);
		}

		HttpRequest request = new HttpRequest ();
		request.Url = url;

		StartWebRequest (request, delegate(HttpResponse httpReponse) {
			OnGetFriendsFinished (httpReponse, inApp, callback);
		});
	}

	/// <summary>
	/// Sends the same request as CheckToken but with the current _accessToken; the token flows also
	/// call it to learn the user's uid.
	/// </summary>
	public override void GetUserProfile (GetProfileOptions options, Action<ProfileResponse> callback)
	{
		Dictionary<string, string> args = new Dictionary<string, string> ();
		args.Add ("application_key", _publicKey);
		args.Add ("access_token", _accessToken);

		string url = PrepareRequset ("users.getCurrentUser", args);
		
		HttpRequest request = new HttpRequest ();
		request.Url = url;
		StartWebRequest (request, delegate(HttpResponse httpResponse) {
			OnGetUserProfileFinished (httpResponse, callback);
		});
	}
	
	/// <summary>
	/// Null or empty data, as when the view is closed without a result, yields a default response;
	/// otherwise only a reply whose type is success sets the success code.
	/// </summary>
	private void OnPostWallWebViewFinished (string data, Action<BaseResponse> callback)
	{
		BaseResponse response = new BaseResponse ();
		if (string.IsNullOrEmpty (data)) {
			callback (response);
		} else {
			string templateToRemove = REDIRECT + "?result=";
			// The returned URL is unescaped and the redirect prefix up to result= is removed,
			// leaving the JSON body for parsing.
			string responseJson = WWW.UnEscapeURL (data).Replace (templateToRemove, string.Empty);
			MediapostWebViewResponse webResponse = new MediapostWebViewResponse ();
			webResponse.ReadFromJsonString (responseJson);
			if (webResponse.type == "success") {
				response.Code = BaseResponse.CODE_SUCCESS;
			}
			callback (response);
		}
	}

	private void OnPostWallRequestFinished (IntegrationData.HttpUtils.HttpResponse httpResponse, System.Action<BaseResponse> callback)
	{
		BaseResponse response = new BaseResponse ();
		switch (httpResponse.Type) {
			
		case IntegrationData.HttpUtils.HttpResponseType.Success:
			response.Code = BaseResponse.CODE_SUCCESS;
			response.Text = httpResponse.www.text;
			break;
		
		case IntegrationData.HttpUtils.HttpResponseType.Timeout:
			response.Code = BaseResponse.CODE_TIMEOUT;
			response.Text = "Timeout";
			break;
		
		case IntegrationData.HttpUtils.HttpResponseType.Error:
			response.Code = BaseResponse.CODE_HTTP_ERROR;
			response.Text = httpResponse.www.error;
			break;
		}
		callback (response);
	}

	private void OnGetFriendsFinished (HttpResponse httpResponse, bool inApp, System.Action<FriendsListResponse> callback)
	{
		FriendsListResponse response = new FriendsListResponse ();
		
		switch (httpResponse.Type) {
		
		case HttpResponseType.Success:
			string json = string.Empty;
			// The friends.getAppUsers reply already has a uids field, while friends.get returns a
			// bare array, so it is wrapped as an object with a uids field so that one reader
			// handles both.
			if (inApp) {
				json = httpResponse.www.text;
			} else {
				StringBuilder builder = new StringBuilder ();
				builder.Append ("{");
				builder.AppendFormat ("\"uids\":{0}", httpResponse.www.text);
				builder.Append ("}");
				json = builder.ToString ();
			}
			OKAppFriendsList appFriendsList = new OKAppFriendsList ();
			appFriendsList.ReadFromJson (new JSON (json));
			
			// An empty uid list ends with success and an empty FriendsList, without a second
			// request.
			if (appFriendsList.uids.Length > 0) {
				string[] uids = appFriendsList.uids;
				string uidsString = string.Empty;
				int start = 0;
				int count = uids.Length;
				// This takes a random window of 100 uids. With 250 uids, Random.Range(100, 250)
				// returns an int from 100 to 249, say 180; start is 80, so the loop takes uids 80
				// to 179. Lists of 100 or fewer are taken whole.
				if (uids.Length > 100) {
					count = UnityEngine.Random.Range (100, uids.Length);
					start = count - 100;
				}
				
				for (int i = start; i < count; i++) {
					uidsString += uids [i];
					uidsString += ",";
				}
				
				Dictionary<string, string> args = new Dictionary<string, string> ();
				args.Add ("access_token", _accessToken);
				args.Add ("application_key", _publicKey);
				args.Add ("fields", PROFILE_FORMAT);
				// The loop leaves a trailing comma, as in a,b,c, and Trim removes it before the
				// uids are sent.
				args.Add ("uids", uidsString.Trim (','));
				args.Add ("format", "JSON");
				
				string url = PrepareRequset ("users.getInfo", args);
				
				HttpRequest request = new HttpRequest ();
				request.Url = url;
				
				// The profile request's handler makes the final callback, so this path must not
				// call callback itself.
				StartWebRequest (request, delegate(HttpResponse httpResponseGetProfiles) {
					OnGetFriendsProfilesFinished (httpResponseGetProfiles, callback);
				});
			
			} else {
			
				response.Code = BaseResponse.CODE_SUCCESS;
				response.Text = "no friends";
				List<SocialProfile> profiles = new List<SocialProfile> ();                           
				response.FriendsList = profiles;
				callback (response);
			
			}
			// The return skips the shared callback below, because the success path has already
			// replied or handed the reply to the second request.
			return;
		
		case HttpResponseType.Error:
			response.Code = BaseResponse.CODE_HTTP_ERROR;
			response.Text = httpResponse.www.error;
			break;

		case HttpResponseType.Timeout:
			response.Code = BaseResponse.CODE_TIMEOUT;
			response.Text = "Timeout";
			break;
		
		}
		
		callback (response);
	}
	
	/// <summary>
	/// Turns the users.getInfo reply into SocialProfile entries, or reports the raw body as an HTTP
	/// error when the API answered with an error_code.
	/// </summary>
	private void OnGetFriendsProfilesFinished (HttpResponse httpResponse, System.Action<FriendsListResponse> callback)
	{
		FriendsListResponse response = new FriendsListResponse ();
		
		switch (httpResponse.Type) {
		
		case IntegrationData.HttpUtils.HttpResponseType.Success:
			JSON checkError = new JSON (httpResponse.www.text);
			// API errors arrive as a successful HTTP response whose JSON has an error_code field,
			// so they are checked before the body is read as profiles.
			if (checkError.fields.ContainsKey ("error_code")) {
				response.Code = BaseResponse.CODE_HTTP_ERROR;
				response.Text = httpResponse.www.text;
				callback (response);
				return;
			} else {
				response.Code = BaseResponse.CODE_SUCCESS;
			
				StringBuilder profilesJson = new StringBuilder ();
				profilesJson.Append ("{");
				// The profile reply is a bare array, so it is wrapped as an object with a profiles
				// field to fit OKUserInfoRoot.
				profilesJson.AppendFormat ("\"profiles\":{0}", httpResponse.www.text);
				profilesJson.Append ("}");
			
				OKUserInfoRoot friendsProfiles = new OKUserInfoRoot ();
				friendsProfiles.ReadFromJson (new JSON (profilesJson.ToString ()));
			
				List<SocialProfile> friends = new List<SocialProfile> ();
				foreach (OKSocialProfle profile in friendsProfiles.profiles) {
					friends.Add ((SocialProfile)profile);
				}
				response.FriendsList = friends;
			}
			break;
		
		case IntegrationData.HttpUtils.HttpResponseType.Timeout:
			response.Code = BaseResponse.CODE_TIMEOUT;
			response.Text = "Timeout";
			break;
		
		case IntegrationData.HttpUtils.HttpResponseType.Error:
			response.Code = BaseResponse.CODE_HTTP_ERROR;
			response.Text = httpResponse.www.error;
			break;
		
		default:
			break;
		}
		callback (response);
	}
	
	/// <summary>
	/// Any body containing the substring error triggers RefreshToken, whose result becomes this
	/// method's result. Otherwise the result is success only when the returned uid equals id, which
	/// also caches the profile; a mismatch returns a default response.
	/// </summary>
	private void OnCheckTokenRequestFinished (HttpResponse httpResponse, string id, System.Action<BaseResponse> callback)
	{
		BaseResponse response = new BaseResponse ();
		switch (httpResponse.Type) {
		
		case HttpResponseType.Success:
			if (httpResponse.www.text.Contains ("error")) {
				RefreshToken (callback);
			} else {
				OKSocialProfle profile = new OKSocialProfle ();
				profile.ReadFromJson (new JSON (httpResponse.www.text));

				if (profile.uid == id) {
					response.Code = BaseResponse.CODE_SUCCESS;
					response.Text = httpResponse.www.text;
					_userProfile = (SocialProfile)profile;
				}
				callback (response);
			}
			// Both branches above have already replied or handed off, so the shared callback below
			// is skipped.
			return;

		case HttpResponseType.Error:
			response.Code = BaseResponse.CODE_HTTP_ERROR;
			response.Text = httpResponse.www.error;
			break;
		
		case HttpResponseType.Timeout:
			response.Code = BaseResponse.CODE_TIMEOUT;
			response.Text = "Timeout";
			break;
		
		}
		callback (response);
	}
	
	/// <summary>
	/// Posts a refresh_token grant with the app id and secret to the token endpoint. On success it
	/// saves the new access token with the existing refresh token and user id, then reloads the
	/// profile with the new token.
	/// </summary>
	private void RefreshToken (Action<BaseResponse> callback)
	{
		WWWForm form = new WWWForm ();
		form.AddField ("refresh_token", _refreshToken);
		form.AddField ("grant_type", "refresh_token");
		form.AddField ("client_id", _appId);
		form.AddField ("client_secret", _appKey);
		
		HttpRequest request = new HttpRequest ();
		request.Url = OK_TOKEN_URL;
		request.Form = form;
		
		StartWebRequest (request, delegate(HttpResponse httpResponse) {
			BaseResponse response = new BaseResponse ();
			
			switch (httpResponse.Type) {
				
			case HttpResponseType.Success:
				// The subclass lets Login tell a refreshed session from a plain check and read the
				// new token from it.
				response = new OKRefreshTokenResponse ();
				response.Code = BaseResponse.CODE_SUCCESS;
				response.Text = httpResponse.www.text;
			
				OKTokenResponce responce = new OKTokenResponce ();
				responce.ReadFromJson (new JSON (httpResponse.www.text));
			
				_accessToken = responce.access_token;
				OKLoginData loginData = new OKLoginData ();
				loginData.access_token = _accessToken;
				loginData.refresh_token = _refreshToken;
			
				loginData.user_id = _userID;
				SaveLoginData (loginData);

				(response as OKRefreshTokenResponse).AccessToken = responce.access_token;
				// The final code is success or the profile call's failure code; the new
				// AccessToken stays on the response either way.
				GetUserProfile (new GetProfileOptions (), delegate(ProfileResponse profileResponse) {
					if (profileResponse.Code == BaseResponse.CODE_SUCCESS) {
						callback (response);
					} else {
						response.Code = profileResponse.Code;
						callback (response);
					}
				});

				break;
			
			case HttpResponseType.Error:
				response.Code = BaseResponse.CODE_HTTP_ERROR;
				response.Text = httpResponse.www.error;
				callback (response);
				break;
			
			case HttpResponseType.Timeout:
				response.Code = BaseResponse.CODE_TIMEOUT;
				response.Text = "Timeout";
				callback (response);
				break;
			
			// Any other response type replies with a default BaseResponse.
			default:
				callback (response);
				break;
			} 
		});
	}

	/// <summary>
	/// A successful response is parsed as the user's profile, cached in _userProfile and returned;
	/// timeout and error map to their codes.
	/// </summary>
	private void OnGetUserProfileFinished (HttpResponse httpResponse, Action<ProfileResponse> callback)
	{
		ProfileResponse response = new ProfileResponse ();
		switch (httpResponse.Type) {
		
		case HttpResponseType.Success:
			response.Code = BaseResponse.CODE_SUCCESS;
			response.Text = httpResponse.www.text;
			OKSocialProfle profile = new OKSocialProfle ();
			profile.ReadFromJson (new JSON (httpResponse.www.text));
			response.Profile = (SocialProfile)profile;
			_userProfile = response.Profile;
			break;
		
		case HttpResponseType.Timeout:
			response.Code = BaseResponse.CODE_TIMEOUT;
			response.Text = "Timeout";
			break;
		
		case HttpResponseType.Error:
			response.Code = BaseResponse.CODE_HTTP_ERROR;
			response.Text = httpResponse.www.error;
			break;
		
		default:
			break;
		}
		callback (response);
	}

	/// <summary>
	/// Starts the authorization-code flow in a web view with the mobile layout; GetTokenCallback
	/// extracts the code from the URL the view returns.
	/// </summary>
	private void DefaultLogin (Action<LoginResponse> callback)
	{
		StringBuilder url = new StringBuilder (OK_LOGIN);
		url.AppendFormat ("?client_id={0}", _appId);
		// GetTokenCallback sends this same redirect URI again when it exchanges the code.
		url.AppendFormat ("&redirect_uri={0}", REDIRECT);
		url.AppendFormat ("&scope={0}", _scope);
		url.Append ("&response_type=code&layout=m");

		CreateWebView (url.ToString (), SocialNetworkType.OK, delegate(string webViewResult) {
			GetTokenCallback (webViewResult, callback);
		});
	}

	/// <summary>
	/// An empty result means the user cancelled and gives CODE_CANCEL. Otherwise the URL is split
	/// on #, &amp; and ?, then on =. For a URL ending in ?code=abc&amp;state=x, the piece code=abc
	/// yields code abc. Pieces that do not split into exactly two parts are ignored.
	/// </summary>
	private void GetTokenCallback (string webViewResult, Action<LoginResponse> callback)
	{
		string code = string.Empty;
		
		if (string.IsNullOrEmpty (webViewResult)) {
			LoginResponse response = new LoginResponse ();
			response.Code = LoginResponse.CODE_CANCEL;
			callback (response);
		} else {		
			char[] urlSeparators = { '#', '&', '?' };
			char[] keyValueSeparators = { '=' };
			string[] urlSplit = webViewResult.Split (urlSeparators);
			foreach (string v in urlSplit) {
				string[] keyVal = v.Split (keyValueSeparators);
				if (keyVal.Length == 2) {
					if (keyVal [0] == "code") {
						code = keyVal [1];
						break;
					}
				}
			}
	
			// No code parameter gives a response that has only an explanatory text set.
			if (string.IsNullOrEmpty (code)) {
				LoginResponse response = new LoginResponse ();
				response.Text = "Cannot find code";
				callback (response);
			} else {
				// Exchanges the code for tokens at the token endpoint; the redirect_uri must match
				// the one used by DefaultLogin.
				WWWForm form = new WWWForm ();
				form.AddField ("code", code);
				form.AddField ("redirect_uri", REDIRECT);
				form.AddField ("grant_type", "authorization_code");
				form.AddField ("client_id", _appId);
				form.AddField ("client_secret", _appKey);
	
				HttpRequest request = new HttpRequest ();
				request.Url = OK_TOKEN_URL;
				request.Form = form;
	
				StartWebRequest (request, delegate(HttpResponse httpResponse) {
					OnTokenRequestFinished (httpResponse, callback);
				});
			}
		}
	}


	/// <summary>
	/// On success both tokens are stored, then the profile is fetched to learn the uid; login
	/// finishes in OnGetTokenProfileFinished, so the return skips the callback here.
	/// </summary>
	private void OnTokenRequestFinished (HttpResponse httpResponse, Action<LoginResponse> callback)
	{
		LoginResponse response = new LoginResponse ();
		switch (httpResponse.Type) {
		
		case HttpResponseType.Success:
			OKTokenResponce tokenResponce = new OKTokenResponce ();
			tokenResponce.ReadFromJson (new JSON (httpResponse.www.text));
			_accessToken = tokenResponce.access_token;
			_refreshToken = tokenResponce.refresh_token;
			
			GetUserProfile (new GetProfileOptions (), delegate(ProfileResponse profileResponse) {
				OnGetTokenProfileFinished (profileResponse, callback);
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
		
		callback (response);
	}

	/// <summary>
	/// Copies the profile call's code and text. Only on success does it record the uid, save the
	/// tokens with the uid, and set IsLogined.
	/// </summary>
	private void OnGetTokenProfileFinished (ProfileResponse profileResponse, Action<LoginResponse> callback)
	{
		LoginResponse response = new LoginResponse ();
		response.Code = profileResponse.Code;
		response.Text = profileResponse.Text;
		if (profileResponse.Code == BaseResponse.CODE_SUCCESS) {
			OKLoginData data = new OKLoginData ();
			data.access_token = _accessToken;
			data.refresh_token = _refreshToken;
			data.user_id = profileResponse.Profile.Uid;

			_userID = profileResponse.Profile.Uid;
			response.UserId = _userID;
			response.Type = SocialNetworkType.OK;
			SaveLoginData (data);
			IsLogined = true;
		}
		
		callback (response);
	}
		
	/// <summary>
	/// The JSON is passed through Encrypt before storage, and LoadLoginData reverses it with
	/// Decrypt, so the two must stay symmetrical.
	/// </summary>
	private void SaveLoginData (OKLoginData data)
	{
		string json = data.ToJsonString ();
		PlayerPrefs.SetString (OK_KEY, Encrypt (json));
	}
	
	private OKLoginData LoadLoginData ()
	{
		if (PlayerPrefs.HasKey (OK_KEY)) {
			string json = Decrypt (PlayerPrefs.GetString (OK_KEY));
			if (!string.IsNullOrEmpty (json)) {
				OKLoginData data = new OKLoginData ();
				data.ReadFromJson (new JSON (json));
				return data;
			} else {
				return null;
			}
		}
		return null;
	}

	/// <summary>
	/// After this, the next Login finds no stored data and goes straight to the web view flow.
	/// </summary>
	public override void ClearLoginData ()
	{
		PlayerPrefs.DeleteKey (OK_KEY);
	}
	
	/// <summary>
	/// Builds a signed method URL. With args application_key=K and access_token=T for
	/// users.getCurrentUser, the signed string is application_key=Kmethod=users.getCurrentUser. The
	/// sig is MD5 of that string plus MD5 of T followed by the app key. args must contain
	/// access_token, or the lookup below throws.
	/// </summary>
	private string PrepareRequset (string methodName, Dictionary<string, string> args)
	{
		// The arguments are copied so the caller's dictionary is never changed when method is
		// added.
		Dictionary<string, string> mutableArgs = new Dictionary<string, string> (args.Count + 1);
		foreach (var pair in args) {
			mutableArgs.Add (pair.Key, pair.Value);
		}
		mutableArgs.Add ("method", methodName);

		Dictionary<string, string> md5Args = new Dictionary<string, string> (mutableArgs);
		// The token is left out of the sorted pairs because it enters the signature only through
		// the inner hash.
		md5Args.Remove ("access_token");
		string[] keyValues = new string[md5Args.Count];
		List<string> keys = new List<string> (md5Args.Keys);
		for (int i = 0; i < keyValues.Length; i++) {
			keyValues [i] = string.Format ("{0}={1}", keys [i], md5Args [keys [i]]);
		}
		// Sorting makes the signed string independent of the order in which arguments were added.
		Array.Sort (keyValues);
		StringBuilder sb = new StringBuilder ();
		foreach (string paramValue in keyValues) {
			sb.Append (paramValue);
		}

		StringBuilder builder = new StringBuilder ();
		builder.Append (OK_API);
		// Values are appended unescaped, in dictionary order; the URL's order does not affect the
		// signature.
		foreach (var pair in mutableArgs) {
			builder.AppendFormat ("{0}={1}&", pair.Key, pair.Value);
		}

		string sig = CalcMD5 (sb.ToString () + CalcMD5 (args ["access_token"] + _appKey));

		builder.AppendFormat ("sig={0}", sig);

		return builder.ToString ();
	}

	/// <summary>
	/// Hashes the UTF-8 bytes of the input and writes each of the 16 digest bytes as two lowercase
	/// hex digits, giving a 32-character string.
	/// </summary>
	private string CalcMD5 (string input)
	{
		MD5 md5 = MD5.Create ();
		byte[] data = md5.ComputeHash (Encoding.UTF8.GetBytes (input));
		StringBuilder result = new StringBuilder ();
		for (int i = 0; i < data.Length; i++) {
			result.Append (data [i].ToString ("x2"));
		}
		return result.ToString ();
	}

	/// <summary>
	/// Session record kept in PlayerPrefs; ReadFromJson and ToJsonString use the same key
	/// constants, so the stored form round-trips.
	/// </summary>
	private class OKLoginData
	{
		private const string ACCESS_TOKEN_KEY = "access_token";
		private const string REFRESH_TOKEN_KEY = "refresh_token";
		private const string USER_ID_KEY = "user_id";
		
		public string access_token;
		public string refresh_token;
		public string user_id;
		
		public void ReadFromJson (JSON jsonObject)
		{
			access_token = jsonObject.ToString (ACCESS_TOKEN_KEY);
			refresh_token = jsonObject.ToString (REFRESH_TOKEN_KEY);
			user_id = jsonObject.ToString (USER_ID_KEY);
		}
		
		public string ToJsonString ()
		{
			JSON jsonObject = new JSON ();
			jsonObject.fields.Add (ACCESS_TOKEN_KEY, access_token);
			jsonObject.fields.Add (REFRESH_TOKEN_KEY, refresh_token);
			jsonObject.fields.Add (USER_ID_KEY, user_id);
			return jsonObject.serialized;
		}
	}

	/// <summary>
	/// Reads the token endpoint's JSON reply for both the code exchange and the refresh.
	/// </summary>
	public class OKTokenResponce
	{

		private const string ACCESS_TOKEN_KEY = "access_token";
		private const string REFRESH_TOKEN_KEY = "refresh_token";
		private const string TOKEN_TYPE_KEY = "token_type";

		public string access_token;
		public string token_type;
		public string refresh_token;
	
		public void ReadFromJson (JSON jsonObject)
		{
			access_token = jsonObject.ToString (ACCESS_TOKEN_KEY);
			refresh_token = jsonObject.ToString (REFRESH_TOKEN_KEY);
			token_type = jsonObject.ToString (TOKEN_TYPE_KEY);
		}
	
		public string ToJsonString ()
		{
			JSON jsonObject = new JSON ();
			jsonObject.fields.Add (ACCESS_TOKEN_KEY, access_token);
			jsonObject.fields.Add (REFRESH_TOKEN_KEY, refresh_token);
			jsonObject.fields.Add (TOKEN_TYPE_KEY, token_type);
			return jsonObject.serialized;
		}
	}

	/// <summary>
	/// Holds the friend uids; the friends.get reply is wrapped to give it the uids field this
	/// reader expects.
	/// </summary>
	private class OKAppFriendsList
	{
		public const string UIDS_KEY = "uids";
		
		public string[] uids;		
		
		public void ReadFromJson (JSON jsonObject)
		{
			uids = jsonObject.ToArray<string> (UIDS_KEY);
		}
	}
	
	private class OKInviteResponce
	{
		public int count;
	}
	
	/// <summary>
	/// Parses the wrapped profiles array into one OKSocialProfle per element, in the same order and
	/// count.
	/// </summary>
	private class OKUserInfoRoot
	{
		public const string PROFILES_KEY = "profiles";
		
		public OKSocialProfle[] profiles;
		
		public void ReadFromJson (JSON jsonObject)
		{
			JSON[] allProfiles = jsonObject.ToArray<JSON> (PROFILES_KEY);
			profiles = new OKSocialProfle[allProfiles.Length];
			for (int i = 0; i < profiles.Length; i++) {
				profiles [i] = new OKSocialProfle ();
				profiles [i].ReadFromJson (allProfiles [i]);
			}
		}
	}	
	/// <summary>
	/// Returned by RefreshToken on success so that Login can detect a refreshed session and take
	/// AccessToken from it.
	/// </summary>
	private class OKRefreshTokenResponse : BaseResponse
	{
		public string AccessToken;
	}

	/// <summary>
	/// Serializes as an object with a media array holding the text block at index 0 and the app
	/// block at index 1.
	/// </summary>
	public class MediaPostAttachment
	{
		public MediapostAttachmentApp app;
		public MediapostAttachmentText text;
		
		public MediaPostAttachment ()
		{
			app = new OKMobileAdapter.MediapostAttachmentApp ();
			text = new OKMobileAdapter.MediapostAttachmentText ();
		}

		public string ToJsonString ()
		{
			JSON json = new JSON ();
			JSON[] jsons = new JSON[2];
			jsons [1] = app.ToJsonObject ();
			jsons [0] = text.ToJsonObject ();
			json.fields.Add ("media", jsons);
			return json.serialized;
		}
	}

	/// <summary>
	/// Defaults to type app with one image and one action; PostWall overwrites the text and the
	/// first image's fields. ToJsonObject writes the type, text and images.
	/// </summary>
	public class MediapostAttachmentApp
	{
		public string type;
		public string text;
		public MediapostAttachmentImage[] images;
		public MediapostAttachmentAction[] actions;
		
		public MediapostAttachmentApp ()
		{
			type = "app";
			text = "text";
			images = new MediapostAttachmentImage[1];
			images [0] = new MediapostAttachmentImage ();
			actions = new MediapostAttachmentAction[1];
			actions [0] = new MediapostAttachmentAction ();
		}
		
		public JSON ToJsonObject ()
		{
			var json = new JSON ();
			json.fields.Add ("type", type);
			json.fields.Add ("text", text);
			
			JSON[] imgJson = new JSON[images.Length];
			for (int i = 0; i < imgJson.Length; i++) {
				imgJson [i] = images [i].ToJsonObject ();
			}
			
			JSON[] actionJson = new JSON[actions.Length];
			for (int i = 0; i < actionJson.Length; i++) {
				actionJson [i] = actions [i].ToJsonObject ();
			}
			
			json.fields.Add ("images", imgJson);
			return json;
		}
	}

	/// <summary>
	/// A text and mark pair serialized as one JSON object.
	/// </summary>
	public class MediapostAttachmentAction
	{
		public string text;
		public string mark;
		
		public JSON ToJsonObject ()
		{
			var json = new JSON ();
			json.fields.Add ("text", text);
			json.fields.Add ("mark", mark);
			return json;
		}
	}

	/// <summary>
	/// One image entry in the app block; PostWall sets its url, title and mark.
	/// </summary>
	public class MediapostAttachmentImage
	{
		public string url;
		public string mark;
		public string title;
		
		public JSON ToJsonObject ()
		{
			var json = new JSON ();
			json.fields.Add ("url", url);
			json.fields.Add ("mark", mark);
			json.fields.Add ("title", title);
			return json;
		}
	}

	/// <summary>
	/// The type is fixed to text by the constructor; PostWall supplies the message.
	/// </summary>
	public class MediapostAttachmentText
	{
		public string type;
		public string text;

		public MediapostAttachmentText ()
		{
			type = "text";
		}

		public JSON ToJsonObject ()
		{
			JSON json = new JSON ();
			json.fields.Add ("type", type);
			json.fields.Add ("text", text);
			return json;
		}
	}

	/// <summary>
	/// Only the type field is read; OnPostWallWebViewFinished treats the value success as a
	/// completed post.
	/// </summary>
	public class MediapostWebViewResponse
	{
		public string type;

		public void ReadFromJsonString (string json)
		{
			JSON jsonObject = new JSON (json);
			type = jsonObject.ToString ("type");
		}
	}
}
