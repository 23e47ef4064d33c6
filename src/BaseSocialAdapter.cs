/*
 * Base Unity component for social network adapters. Init stores the app credentials and the
 * request timeout. The virtual network operations do nothing here and are overridden per network,
 * and GetAuthData reports the stored token and user id. StartWebRequest runs a coroutine that
 * sends a WWW request, polls it until it is done or times out, and passes an HttpResponse to the
 * callback; GetBaseResponeFromHttp can turn that into a BaseResponse. The web view helpers share
 * one WebViewObject held in _webviewobject.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class BaseSocialAdapter: MonoBehaviour {

    /// <summary>
    /// Stays 0 until Init runs; with 0 the polling loop never waits, so any request not already
    /// done is reported as a timeout.
    /// </summary>
    private float _timeout = 0;
    protected string _accessToken;
    protected string _userID;
    protected string _scope;
    protected string _appId;
    protected string _appKey;
    protected WebViewObject _webviewobject;
    protected SocialProfile _userProfile;


    public bool IsLogined{ get; protected set;}
	
    public virtual void Init(SocialNetworkAppData data, float timeout) {
        _appId = data.AppId;
        _appKey = data.AppKey;
        _scope = data.LoginPermissions;
        _timeout = timeout;
    }

    public virtual void Login(Action<LoginResponse> callback) {
        
    }

    public virtual void Logout(Action<BaseResponse> callback) {
        
    }

    public virtual void CheckToken(string accessToken, string userId, Action<BaseResponse> callback) {
        
    }

    public virtual void PostWall(PostWallData post, Action<BaseResponse> callback) {
        
    }

    public virtual void Invite(InviteData invite, Action<BaseResponse> callback) {
        
    }
    
    public virtual void GetFriends(GetFriendsOptions options, Action<FriendsListResponse> callback) {
        
    }
    
    public virtual void GetUserProfile(GetProfileOptions options, Action<ProfileResponse> callback) {
        
    }

    /// <summary>
    /// Builds a fresh LoginResponse from the stored token and user id only; Code and Type keep
    /// their defaults, so subclasses such as the Facebook adapter fill in Type.
    /// </summary>
    public virtual LoginResponse GetAuthData() {
        LoginResponse result = new LoginResponse();
        result.AccessToken = _accessToken;
        result.UserId = _userID;
        return result;
    }
	
	public void StartWebRequest(IntegrationData.HttpUtils.HttpRequest data , Action<IntegrationData.HttpUtils.HttpResponse> callback)
	{
		StartCoroutine(HttpRequest(data, callback));
	}
    

    /// <summary>
    /// Picks the WWW constructor by what the request carries: a form takes precedence over raw
    /// PostData, and with neither a plain GET is sent.
    /// </summary>
    private IEnumerator HttpRequest(IntegrationData.HttpUtils.HttpRequest data, Action<IntegrationData.HttpUtils.HttpResponse> callback) {
        float timer = 0;

        WWW www = null;
        if(data.Form != null)
        {
            www = new WWW(data.Url, data.Form);
        }
        else if(data.PostData != null) {
            www = new WWW(data.Url, data.PostData);
        }
        else
        {
            www = new WWW(data.Url);
        }
        // timer counts 0.3-second waits rather than measuring real time; with _timeout 1 it waits
        // at 0, 0.3, 0.6 and 0.9, so about 1.2 s pass before giving up.
        while(timer < _timeout && !www.isDone) {
            timer += 0.3f;
            yield return new WaitForSeconds(0.3f);
        }
        
        IntegrationData.HttpUtils.HttpResponse response = new IntegrationData.HttpUtils.HttpResponse();
        if(www.isDone) {
            response.www = www;
            
            if(string.IsNullOrEmpty(www.error)) {
                response.Type = IntegrationData.HttpUtils.HttpResponseType.Success;
            } else {
                response.Type = IntegrationData.HttpUtils.HttpResponseType.Error;
            }
        } else {
            response.Type = IntegrationData.HttpUtils.HttpResponseType.Timeout;
        }
        callback(response);
    }

    protected string Encrypt(string input) {
        return input;
    }

    protected string Decrypt(string input) {
        return input;
    }

    protected void CreateWebView(string loadUrl, SocialNetworkType type, Action<string> callback) 
    {
        // Only one web view is made: while _webviewobject is set, further calls do nothing and the
        // callback given here is not registered.
        if(_webviewobject == null) 
        {
            Debug.Log(loadUrl);
            GameObject webobj = new GameObject("WebView"); 
            _webviewobject = webobj.AddComponent<WebViewObject>();
            _webviewobject.Init(callback);
            _webviewobject.SetRequestType(type, SocialNetworkRequset.Login);
            _webviewobject.LoadURL(loadUrl);
        }
    }

    protected void CreateWebView(string loadUrl, string redirectUrl, SocialNetworkType type, Action<string> callback) 
    {
        if(_webviewobject == null) 
        {
            GameObject webobj = new GameObject("WebView"); 
            _webviewobject = webobj.AddComponent<WebViewObject>();
            _webviewobject.Init(callback);
            _webviewobject.SetRequestType(type, SocialNetworkRequset.Login);
            _webviewobject.LoadURLRedirect(redirectUrl, loadUrl);
            Debug.Log(loadUrl);
        }
    }

    /// <summary>
    /// Like CreateWebView, does nothing when a web view already exists, so callback is then not
    /// passed on.
    /// </summary>
    protected void ResetCookes(Action callback) {
        if(_webviewobject == null) {
            GameObject webobj = new GameObject("WebView");
            _webviewobject = webobj.AddComponent<WebViewObject>();
            _webviewobject.Init();
            _webviewobject.ResetCookies(callback);
        }
    }

    /// <summary>
    /// Body text on success, the WWW error text on error, a fixed "Timeout" otherwise; a type
    /// outside the three cases leaves Code at 0, UNKNOWN_ERROR.
    /// </summary>
    protected BaseResponse GetBaseResponeFromHttp(IntegrationData.HttpUtils.HttpResponse httpResponse) {
        BaseResponse result = new BaseResponse();
        switch(httpResponse.Type) {
            case (IntegrationData.HttpUtils.HttpResponseType.Success):
                result.Code = BaseResponse.CODE_SUCCESS;
                result.Text = httpResponse.www.text;
                break;
            case (IntegrationData.HttpUtils.HttpResponseType.Timeout):
                result.Code = BaseResponse.CODE_TIMEOUT;
                result.Text = "Timeout";
                break;
            case (IntegrationData.HttpUtils.HttpResponseType.Error):
                result.Code = BaseResponse.CODE_HTTP_ERROR;
                result.Text = httpResponse.www.error;
                break;       
        }
        return result;
    }

    public SocialProfile GetUserProfile() {
        return _userProfile;
    }

    public virtual void ClearLoginData() { }
}
