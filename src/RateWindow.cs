/*
 * Asks the player to rate the app; liking opens the platform's store page when online. Every exit
 * path except the offline case closes the window and invokes the optional callback.
 */
using UnityEngine;
using System;

public class RateWindow : BaseInfoWindow {
    public tk2dUIItem LikeButton;
    public tk2dUIItem DislikeButton;

    private Action _callback;

    public void Init(Action callback)
    {
        _callback = callback;
    }

    public void Start()
    {
    }
	protected override void OnEnable () 
    {
        base.OnEnable();
        LikeButton.OnClickUIItem += OnLikeButtonClick;
        DislikeButton.OnClickUIItem += OnDislikeButtonPressed;
	}
	
	protected override void OnDisable () 
    {
        base.OnDisable();
        LikeButton.OnClickUIItem -= OnLikeButtonClick;
        DislikeButton.OnClickUIItem -= OnDislikeButtonPressed;
	}

    private void OnLikeButtonClick(tk2dUIItem obj)
    {
        // When offline, an info window is shown and the method returns early, leaving this window
        // open with nothing reported, so the player can try again.
        if(Application.internetReachability != NetworkReachability.NotReachable)
        {
            if(Application.platform == RuntimePlatform.IPhonePlayer)
            {
                Application.OpenURL("itms-apps://itunes.apple.com/app/id000000000");
            }
            else
            {
                Application.OpenURL("market://details?id=com.example.Mermaid");
            }
        } 
        else 
        {
			InfoWindow window = _windowsController.ShowWindow(WindowType.Info) as InfoWindow;
			window.Init(LangElement.NoInternetHeader, LangElement.NoInternetMessage);  
			return;
        }
        ViralController.ReportAppRatePressed();
        CloseWindow();
    }

    /// <summary>
    /// Dislike also counts as a rate press, but here the window closes before the report, the
    /// reverse of the like path.
    /// </summary>
    private void OnDislikeButtonPressed(tk2dUIItem obj)
    {
        CloseWindow();
        ViralController.ReportAppRatePressed();
    }

    /// <summary>
    /// Overridden so the close button also fires the callback; it does not report a rate press.
    /// </summary>
    protected override void OnButtonClosePressed(tk2dUIItem obj)
    {
        CloseWindow();
    }

    private void CloseWindow()
    {
        OnWindowClose();
        if(_callback != null)
        {
            _callback();
        }
    }
}
