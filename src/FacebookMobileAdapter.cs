/*
 * Implements the social adapter for Facebook on mobile, using the Facebook Unity SDK (FB) for
 * login, logout, feed posts and app requests, and direct Graph API calls through StartWebRequest
 * for token checks, profile and friends. Login first tries to restore the token and user id saved
 * in PlayerPrefs under FB_KEY, verifying them by fetching /me and comparing ids, and otherwise
 * falls back to the SDK login dialog. A fresh login sets _accessToken, fetches the profile to
 * learn the user id, then saves both. Each path ends by invoking the caller's callback with a
 * response Code for success, timeout, HTTP error or cancel.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using UnityEngine;
using JsonObject;
using IntegrationData.HttpUtils;

public class FacebookMobileAdapter: BaseSocialAdapter {

    private const string FBAPI = "https://graph.facebook.com/v2.2";
    /// <summary>
    /// Graph fields requested for /me and for friend lists; the picture modifiers ask for a 100x100
    /// picture, which FacebookSocialProfile parses.
    /// </summary>
    private const string PROFILE_FORMAT = "name,picture.width(100).height(100),first_name,last_name,gender";
    private const string INVITABLE_FRIENDS = "me/invitable_friends?fields=name,picture.width(100).height(100),first_name,last_name";
    /// <summary>
    /// PlayerPrefs key holding the saved BaseAuthData JSON.
    /// </summary>
    public const string FB_KEY = "FB";
    

    #region adapter methods
    public override LoginResponse GetAuthData() {
        LoginResponse result = base.GetAuthData();
        result.Type = SocialNetworkType.Facebook;
        return result;
    }

    /// <summary>
    /// The SDK is initialised before the saved session is examined, because the branches that
    /// follow read FB.IsLoggedIn or call FB.Login.
    /// </summary>
    public override void Login(Action<LoginResponse> callback) {
        FB.Init(() => {
                    LoginOrCheckTonken(callback);
                }, null, null);
    }

    private void LoginOrCheckTonken(Action<LoginResponse> callback) {
        BaseAuthData data = LoadLoginData();
        // With no saved session and FB already logged in, the SDK's token is checked as after a
        // fresh login.
        if (data == null) {
            if(!FB.IsLoggedIn) {
                FacebookLogin(callback);
            } else {
                GetTokenCallback(FB.AccessToken, callback);
            }
        } else {
            //check token 
            CheckToken(data.access_token, data.user_id, delegate(BaseResponse result) {
                LoginResponse response = new LoginResponse();
                response.IsTryRefreshSession = true;
                switch(result.Code) {
                    case (BaseResponse.CODE_SUCCESS):
                        response.Code = BaseResponse.CODE_SUCCESS;
                        _accessToken = data.access_token;
                        _userID = data.user_id;
                        IsLogined = true;
                        response.AccessToken = data.access_token;
                        response.UserId = data.user_id;
                        response.Type = SocialNetworkType.Facebook;
                        response.Text = "Restore session";
                        break;

                    case (BaseResponse.CODE_TIMEOUT):
                        response.Code = BaseResponse.CODE_TIMEOUT;
                        response.Text = "Timeout";
                        break;

                    case (BaseResponse.CODE_HTTP_ERROR):
                        FacebookLogin(callback);
                        // return skips the callback below, since FacebookLogin invokes it itself
                        // when the dialog finishes.
                        return;
                }
                // A code not matched above, such as the UNKNOWN_ERROR that CheckToken gives when
                // the returned id differs from the saved one, arrives here with Code 0 and no
                // login attempt.
                callback(response);
            });
        }
    }

    /// <summary>
    /// Memory state and the saved PlayerPrefs session are cleared before the SDK is called, so a
    /// later Login finds no saved session.
    /// </summary>
    public override void Logout(Action<BaseResponse> callback) {
        Debug.Log("Facebook mobile adapter: logout called");
        _accessToken = string.Empty;
        _userID = string.Empty;
        IsLogined = false;
        ClearLoginData();
        // When the SDK is not yet initialised, Init runs first and Logout follows in its callback;
        // either way the result comes from WaitAfterLogout.
        if (FB.IsInitialized) {
            FB.Logout();
            StartCoroutine(WaitAfterLogout(callback));
        } else {
            FB.Init(() => {
                        FB.Logout();
                        StartCoroutine(WaitAfterLogout(callback));
                    }, null, null);
        }
    }

    /// <summary>
    /// Validates a token by requesting /me with it in the query string; OnCheckTokenFinished then
    /// compares the returned id with userId.
    /// </summary>
    public override void CheckToken(string accessToken, string userId, Action<BaseResponse> callback) {
        Dictionary<string, string> arguments = new Dictionary<string, string>(2);
        arguments.Add("fields", PROFILE_FORMAT);
        arguments.Add("access_token", accessToken);
        string query = PrepareRequset("/me", arguments);
        HttpRequest request = new HttpRequest();
        request.Url = query;

        StartWebRequest(request,
            delegate(IntegrationData.HttpUtils.HttpResponse response) {
                OnCheckTokenFinished(response, userId, callback);
            });
    }

    /// <summary>
    /// Resolves the Facebook-specific message, link and picture, plus a caption from CaptionSet if
    /// one is present, then opens the SDK feed dialog with caption in two argument positions.
    /// </summary>
    public override void PostWall(PostWallData post, Action<BaseResponse> postwallCallback) {
        string message = string.Empty;
        string picture = string.Empty;
        string link = string.Empty; 
        post.GetData(SocialNetworkType.Facebook, out message, out link, out picture);
        string caption = string.Empty;
        if(post.CaptionSet.ContainsKey(SocialNetworkType.Facebook)) {
            caption = post.CaptionSet[SocialNetworkType.Facebook];
        }

        string postword = link;
        FB.Feed(string.Empty, postword, caption, caption, message, picture, string.Empty, string.Empty, string.Empty, string.Empty, null, delegate(FBResult fbResult) {
            // Success means no SDK error and no "error" in the reply text; anything else is
            // reported as CODE_HTTP_ERROR with CheckFbResult's message.
            string checkError = CheckFbResult(fbResult);
            BaseResponse response = new BaseResponse();
            if(string.IsNullOrEmpty(checkError)) {
                    response.Code = BaseResponse.CODE_SUCCESS;
                    response.Text = fbResult.Text;
            } else {
                    response.Code = BaseResponse.CODE_HTTP_ERROR;
                    response.Text = checkError;
            }
            postwallCallback(response);
        }   
        );
    }

    private void PostWallProxy(PostWallData post, Action<BaseResponse> callback) {
        string message = string.Empty;
        string picture = string.Empty;
        string link = string.Empty; 
        post.GetData(SocialNetworkType.Facebook, out message, out link, out picture);
        
        WWWForm form = new WWWForm();
        Dictionary<string, string> arguments = new Dictionary<string, string>();
        arguments.Add("access_token", _accessToken);
        form.AddField("message", message);
        if(!string.IsNullOrEmpty(picture)) {
            form.AddField("picture", picture);
        }

        if(!string.IsNullOrEmpty(link)) {
            form.AddField("link", link);
        }
        HttpRequest request = new HttpRequest();
        request.Form = form; 
        request.Url = PrepareRequset("/me/feed", arguments);

        StartWebRequest(request,
            delegate(IntegrationData.HttpUtils.HttpResponse response) {
                OnWallPostFinished(response, callback);
            });

    }

    public override void GetFriends(GetFriendsOptions options, Action<FriendsListResponse> callback) {

        Dictionary<string, string> arguments = new Dictionary<string, string>(2);
        arguments.Add("access_token", _accessToken);
        arguments.Add("fields", PROFILE_FORMAT);
        string query = string.Empty;
        // InApp false queries /me/invitable_friends and true queries /me/friends; both use the
        // same profile fields and token.
        if(!options.InApp) {
            query = PrepareRequset("/me/invitable_friends", arguments);
        } else {
            query = PrepareRequset("/me/friends", arguments);
        }
        PreformGetFriends(query, callback, options.InApp);
    }

    /// <summary>
    /// Builds the request from the stored _accessToken, so it needs a login or GetTokenCallback to
    /// have set the token; the parsed profile is also cached in _userProfile.
    /// </summary>
    public override void GetUserProfile(GetProfileOptions options, Action<ProfileResponse> callback) {
        Dictionary<string, string> arguments = new Dictionary<string, string>(2);
        arguments.Add("fields", PROFILE_FORMAT);
        arguments.Add("access_token", _accessToken);
        string query = PrepareRequset("/me", arguments);
        HttpRequest request = new HttpRequest();
        request.Url = query;
        StartWebRequest(request, 
            delegate(HttpResponse httpResponse) {
                OnGetProfileFinished(httpResponse, callback);
            });
    }

    #endregion

    #region invite and invite callback

    private void OnAppRequestFinished(FBResult fbResult, Action<BaseResponse> callback) {
        string checkError = CheckFbResult(fbResult);
        BaseResponse response = new BaseResponse();
        // Starts as UNKNOWN_ERROR: with no error, success still needs a non-empty "request" id in
        // the reply JSON, otherwise the raw reply text is returned with Code 0.
        response.Code = BaseResponse.UNKNOWN_ERROR;
        if(!string.IsNullOrEmpty(checkError)) {
            response.Code = BaseResponse.CODE_HTTP_ERROR;
            response.Text = checkError;
        } else {
            FacebookRequestResponse facebookResponse = new FacebookRequestResponse();
            facebookResponse.ReadFromJson(fbResult.Text);
            if(!string.IsNullOrEmpty(facebookResponse.request)) {
                response.Code = BaseResponse.CODE_SUCCESS;
            }

            response.Text = fbResult.Text;
        }

        callback(response);
    }

    #endregion

    #region login and login callback

    private void FacebookLogin(Action<LoginResponse> callback) {
        // _scope is the LoginPermissions value copied by Init.
        FB.Login(_scope, delegate(FBResult fbResult) {
            OnFacebookLoginFinished(fbResult, callback);
        });
    }

    private void OnFacebookLoginFinished(FBResult fbResult, Action<LoginResponse> callback) {
        LoginResponse response = new LoginResponse();
        string checkError = CheckFbResult(fbResult);
        if(!string.IsNullOrEmpty(checkError)) {
            response.Code = BaseResponse.CODE_HTTP_ERROR;
            response.Text = checkError;
            callback(response);
        } else {
            // A result without an error but with the SDK still logged out is reported as the user
            // cancelling.
            if(FB.IsLoggedIn) {
                GetTokenCallback(FB.AccessToken, callback);
            } else {
                response.Code = LoginResponse.CODE_CANCEL;
                response.Text = "Cancel";
                callback(response);
            }
        }
    }

    /// <summary>
    /// _accessToken is set before GetUserProfile because that method builds its request from the
    /// stored token; the profile's Uid then supplies the user id.
    /// </summary>
    private void GetTokenCallback(string accessToken, Action<LoginResponse> callback) {
        _accessToken = accessToken;
        GetUserProfile(new GetProfileOptions(), delegate(ProfileResponse socialProfile) {
            OnTokenGetProfileFinished(socialProfile, callback);
        });
    }    
    
    /// <summary>
    /// Only a successful profile fetch marks the adapter logged in and saves the token and id to
    /// PlayerPrefs; on failure just the Code is copied, so Text stays null.
    /// </summary>
    private void OnTokenGetProfileFinished(ProfileResponse profileResponse, Action<LoginResponse> callback) {
        LoginResponse response = new LoginResponse();
        if(profileResponse.Code == BaseResponse.CODE_SUCCESS) {
            IsLogined = true;
            BaseAuthData data = new BaseAuthData();
            data.access_token = _accessToken;
            data.user_id = profileResponse.Profile.Uid;
            _userID = profileResponse.Profile.Uid;
            SaveLoginData(data);
            response.Code = BaseResponse.CODE_SUCCESS;
            response.AccessToken = _accessToken;
            response.UserId = _userID;
            response.Type = SocialNetworkType.Facebook;
            response.Text = profileResponse.Text;
        } else {
            response.Code = profileResponse.Code;
        }
        callback(response);
    }
    
    /// <summary>
    /// Reports success after a fixed one-second wait, whatever FB.Logout did.
    /// </summary>
    private IEnumerator WaitAfterLogout(Action<BaseResponse> callback) {
        yield return new WaitForSeconds(1f);
        BaseResponse result = new BaseResponse();
        result.Code = BaseResponse.CODE_SUCCESS;
        callback(result);
    }

    #endregion

    #region checkToken and check toten callback

    /// <summary>
    /// On HTTP success the token counts as valid only if the /me id equals the expected id; a
    /// mismatch leaves Code at 0 (UNKNOWN_ERROR) and Text null, and _userProfile is updated only on
    /// a match.
    /// </summary>
    private void OnCheckTokenFinished(IntegrationData.HttpUtils.HttpResponse response, string id, Action<BaseResponse> callback) {
        BaseResponse result = new BaseResponse();
        switch(response.Type) { 
            case (HttpResponseType.Success):
                FacebookSocialProfile profile = new FacebookSocialProfile();
                JSON json = new JSON(response.www.text);
                profile.ReadFromJson(json);
                if(profile.id == id) {
                    result.Code = BaseResponse.CODE_SUCCESS;
                    _userProfile = (SocialProfile)profile;
                }
                break;

            case (HttpResponseType.Timeout):
                result.Text = "Timeout";
                result.Code = BaseResponse.CODE_TIMEOUT;
                break;

            case (HttpResponseType.Error):
                result.Text = response.www.error;
                result.Code = BaseResponse.CODE_HTTP_ERROR;
                break;

        }

        callback(result);
    }

    #endregion

    #region posting to wall callback and inner functions

    private void OnWallPostFinished(HttpResponse response, Action<BaseResponse> callback) {
        if(response.www != null) {
            Debug.Log(response.www.text);
        }
        BaseResponse result = new BaseResponse();
        result.Code = BaseResponse.UNKNOWN_ERROR;
        switch(response.Type) {
            case (HttpResponseType.Success):
                if(response.www.text.Contains("id")) {
                    result.Code = BaseResponse.CODE_SUCCESS;
                }
                break;

            case (HttpResponseType.Error):
                result.Code = BaseResponse.CODE_HTTP_ERROR;
                break;

            case (HttpResponseType.Timeout):
                result.Text = "Timeout";
                result.Code = BaseResponse.CODE_TIMEOUT;
                break;
        }
        callback(result);
    }

    #endregion

    #region get friends and his callback

    private void PreformGetFriends(string requsetString, Action<FriendsListResponse> callback, bool reqInstalled) {
        HttpRequest data = new HttpRequest();
        data.Url = requsetString;
        StartWebRequest(data,
            delegate(HttpResponse response) {
                OnGetFriendsFinished(response, callback, reqInstalled);
            });
    }

    /// <summary>
    /// Each entry in this reply's data array becomes one SocialProfile; FriendsList stays null on
    /// timeout or error.
    /// </summary>
    private void OnGetFriendsFinished(HttpResponse response, Action<FriendsListResponse> callback, bool reqInstalled) {
        FriendsListResponse result = new FriendsListResponse();
        switch(response.Type) {
            case (HttpResponseType.Success):
                result.Code = BaseResponse.CODE_SUCCESS;
                result.Text = response.www.text;
                FacebookProfileList profilesList = new FacebookProfileList();
                JSON json = new JSON(response.www.text);
                profilesList.ReadFromJson(json);
                List<SocialProfile> friendsList = new List<SocialProfile>();
                foreach(FacebookSocialProfile profile in profilesList.data) {
                    friendsList.Add((SocialProfile)profile);
                }
                result.FriendsList = friendsList;
                break;

            case (HttpResponseType.Timeout):
                result.Code = BaseResponse.CODE_TIMEOUT;
                result.Text = "Timeout";
                break;

            case (HttpResponseType.Error):
                result.Code = BaseResponse.CODE_HTTP_ERROR;
                result.Text = response.www.error;
                break;
        }
    
        callback(result);
    }

    #endregion

    #region get profile and his callback

    /// <summary>
    /// On success both the response and _userProfile hold the parsed profile, and Text carries the
    /// raw JSON, which OnTokenGetProfileFinished passes on as the login response text.
    /// </summary>
    private void OnGetProfileFinished(IntegrationData.HttpUtils.HttpResponse httpResponse, Action<ProfileResponse> callback) {
        ProfileResponse result = new ProfileResponse();
        switch(httpResponse.Type) {
            case (HttpResponseType.Success):
                FacebookSocialProfile profile = new FacebookSocialProfile();
                JSON json = new JSON(httpResponse.www.text);
                profile.ReadFromJson(json);
                result.Text = httpResponse.www.text;
                result.Code = BaseResponse.CODE_SUCCESS;
                result.Profile = (SocialProfile)profile;
                _userProfile = result.Profile;
                break;

            case (HttpResponseType.Timeout):
                result.Code = BaseResponse.CODE_TIMEOUT;
                result.Text = "Timeout"; 
                break;

            case (HttpResponseType.Error):
                result.Code = BaseResponse.CODE_HTTP_ERROR;
                result.Text = httpResponse.www.error;
                break;
        }
        
        callback(result);
    }

    #endregion

    /// <summary>
    /// Resolves the Facebook message from InviteData and sends an SDK app request to
    /// invite.UserIds; the OnAppRequestFinished callback decides the result code.
    /// </summary>
    public override void Invite(InviteData invite, Action<BaseResponse> callback) {
    
        string message = string.Empty;
        string link = string.Empty;
        invite.GetData(SocialNetworkType.Facebook, out message, out link);
        FacebookDelegate fbDelegate = delegate(FBResult fbResult) {
            OnAppRequestFinished(fbResult, callback);
        };
        FB.AppRequest(message, invite.UserIds, null, null, null, string.Empty, string.Empty, fbDelegate);
    }

    /// <summary>
    /// Appends the query, a '?' and key=value pairs each followed by '&amp;', then trims the final
    /// '&amp;'; e.g. "/me" with fields=F and access_token=T gives FBAPI +
    /// "/me?fields=F&amp;access_token=T". With no args the URL ends in '?'.
    /// </summary>
    private string PrepareRequset(string query, Dictionary<string, string> args = null) {
        StringBuilder result = new StringBuilder();
        result.Append(FBAPI);
        result.AppendFormat("{0}?", query);
        if(args != null) {
            foreach(KeyValuePair<string, string> pair in args) { 
                result.AppendFormat("{0}={1}&", pair.Key, pair.Value);
            }
        }

        return result.ToString().Trim(new char[] {'&'}); 
    }

    /// <summary>
    /// Returns null when the result looks successful, otherwise a message whose prefix tells
    /// whether the SDK reported an error or the reply text merely contains "error".
    /// </summary>
    private string CheckFbResult(FBResult fbresult) {

        if(!string.IsNullOrEmpty(fbresult.Error)) {
            return "Error from www:\n" + fbresult.Error;
        }
        if(fbresult.Text.Contains("error")) {
            return "Error from responce:\n" + fbresult.Text;
        }
        return null;
    }

    private void SaveLoginData(BaseAuthData data) {
        string encryptedData = Encrypt(data.GetJson().serialized);
        PlayerPrefs.SetString(FB_KEY, encryptedData);
    }

    /// <summary>
    /// Returns null both when no key is stored and when the stored string is empty, so in either
    /// case LoginOrCheckTonken skips the token check.
    /// </summary>
    private BaseAuthData LoadLoginData() {
        if(PlayerPrefs.HasKey(FB_KEY)) {
            string encryptedData = Decrypt(PlayerPrefs.GetString(FB_KEY));
            if(!string.IsNullOrEmpty(encryptedData)) {
                JSON data = new JSON(encryptedData);
                BaseAuthData result = new BaseAuthData();
                result.ReadFromJson(data);
                return result;
            } else {
                return null;
            }
            
        } else {
            return null;
        }
    }

    /// <summary>
    /// Deleting the key makes LoadLoginData return null, so the next Login skips the saved-session
    /// check.
    /// </summary>
    public override void ClearLoginData() {
        PlayerPrefs.DeleteKey(FB_KEY);
    }

}

/// <summary>
/// Parses an SDK app-request reply: the request id, whose presence OnAppRequestFinished treats as
/// success, and the recipient ids.
/// </summary>
public class FacebookRequestResponse {
    public string request;
    public string[] to;

    public void ReadFromJson(string json) {
        JSON j = new JSON(json);
        request = j.ToString("request");
        to = j.ToArray<string>("to");
    }
    
}
