/*
 * Bridges to an Android web view through an AndroidJavaObject, which is not created in the Windows
 * editor, so there every native call is skipped by its null check. Init(callback) stores the
 * result callback, sizes the exit button and loads its texture. Each result method passes a string
 * or null to that callback and destroys the GameObject. OnGUI draws the exit bar while visible
 * and, in the editor, a text box for entering a token by hand.
 */
using UnityEngine;
using System;

/// <summary>
/// Web window object.
/// </summary>
public class WebViewObject : MonoBehaviour
{
	
	private const string BUTTON_IMAGE_PATH = "Integration/EXIT_web";

	/// <summary>
	/// 4% of screen height, truncated, e.g. 43 on a 1080-pixel-high screen.
	/// </summary>
	private int _fontSize = (int) (Screen.height * 0.04f);
	private int _buttonSize = 0;
	private string _tokenString = "Enter Token";
	
	public static string ExitButtonLabel = "Close";
	
	private Action<string> _callback;

	public Texture2D ButtonExit;
	
	private bool visibility;
	private Action _resetCookiesCallback;

	private AndroidJavaObject webView;

	public void Init ()
	{
		if (Application.platform == RuntimePlatform.WindowsEditor) 
		{
			return;
		}

		webView = new AndroidJavaObject("com.brileren.customwebview.WebViewLauncher");
	}

	public void Init(Action<string> callback)
	{
		// One ninth of screen width, e.g. 120 on a 1080-wide screen; also used as the margin in
		// the editor layout.
		_buttonSize = Screen.width / 9;
		_callback = callback;

		Init ();
		
		ButtonExit = (Texture2D) Resources.Load(BUTTON_IMAGE_PATH);
	}

	public void CloseWebView ()
	{
		Destroy(gameObject);
	}

	/// <summary>
	/// Needs _callback set by Init(callback); the delegate runs before the object is destroyed.
	/// </summary>
	public void GetTokenCallback (string acessTokenString)
	{
		_callback (acessTokenString);
		CloseWebView ();
	}
	
	public void RedirectCallback (string result)
	{
		_callback (result);
		CloseWebView ();
	}
	
	public void CancelCallback ()
	{
		_callback (null);
		CloseWebView ();
	}
	
	/// <summary>
	/// Errors, like cancellation, reach the callback as null.
	/// </summary>
	public void ErrorCallback (string errorText)
	{
		Debug.LogError ("Error from webView: " + errorText);
		_callback (null);
		CloseWebView ();
	}
	
	void OnDestroy ()
	{
        if (webView == null) return;
	}

	public void SetMargins(int left, int top, int right, int bottom)
	{
        if (webView == null) return;
		webView.Call("SetMargins", left, top, right, bottom);
	}

	public void ResetCookies(Action callback)
	{
		_resetCookiesCallback = callback;
		if (webView == null) return;
		webView.Call("ClearCookies");
	}
	
	/// <summary>
	/// Destroy is deferred to the end of the frame, so the stored callback still runs.
	/// </summary>
	public void ResetCookiesCallback(string message)
	{
		Destroy (gameObject);
		if (_resetCookiesCallback != null) _resetCookiesCallback();
	}

    public void SetRequestType(SocialNetworkType type,SocialNetworkRequset req)
    {

    }
	
	public void SetVisibility(bool visible)
	{
		// The flag also decides whether OnGUI draws the exit button.
		visibility = visible;
        if (webView == null) return;
		webView.Call("SetVisibility", visible);
	}
	
	public void LoadURL(string url)
	{
        if (webView == null) return;
		webView.Call("StartWebView", url);
	}

	public void LoadURLRedirect(string redirectUrl, string url)
	{
		if (webView == null) return;
		webView.Call("StartWebViewhRedirectUrl", url, redirectUrl);
	}
	
	public void EvaluateJS(string js)
	{
        if (webView == null) return;
		// Runs script by loading a "javascript:" URL in the Java view.
		webView.Call("LoadURL", "javascript:" + js);
	}

	
	public void CallFromJS(string message)
	{
	}

	void Update()
	{
	}

	void OnGUI()
	{
		// Every state uses the same background and white text, so the exit button looks the same
		// whether pressed or not.
		GUIStyle style = new GUIStyle();
		GUIStyleState styleState = new GUIStyleState();
		styleState.background = ButtonExit;
		styleState.textColor = Color.white;
		style.alignment = TextAnchor.MiddleCenter;
		style.fontSize = _fontSize;
		style.onNormal = styleState;
		style.onFocused = styleState;
		style.onHover = styleState;
		style.onActive = styleState;
		style.normal = styleState;

		if (visibility && GUI.Button (new Rect (0, Screen.height - _buttonSize, Screen.width, _buttonSize), ExitButtonLabel, style))
		{
            CancelCallback();
		}

		if (Application.isEditor)
		{
			GUI.Label (new Rect ( _buttonSize, Screen.height/2 - _buttonSize, Screen.width - _buttonSize * 2, _buttonSize), "WebView Object Editor Emulation: Copy String from you browser and pastle here");
			_tokenString = GUI.TextArea(new Rect ( _buttonSize, Screen.height/2, Screen.width - _buttonSize * 2, _buttonSize), _tokenString);
			// Enter sends the typed text as the token result; Enter and Cancel each take half the
			// width between the margins.
			if (GUI.Button(new Rect ( _buttonSize, Screen.height/2 + _buttonSize, (Screen.width - _buttonSize * 2)/2, _buttonSize), "Enter")) {
				GetTokenCallback (_tokenString);
				_tokenString = string.Empty;
			}
			if (GUI.Button(new Rect ( (Screen.width - _buttonSize * 2)/2 + _buttonSize, Screen.height/2 + _buttonSize, (Screen.width - _buttonSize * 2)/2, _buttonSize), "Cancel")) {
				CancelCallback();
			}
		}
	}
}
