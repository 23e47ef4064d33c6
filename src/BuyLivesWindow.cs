/*
 * Offers a restore button that closes this window and opens the end-moves window in its no-timer
 * moves mode, passing on the callback that SetCallback stored.
 */
using System;
using UnityEngine;

public class BuyLivesWindow : BaseWindow
{
	public tk2dUIItem CloseButton;
	public tk2dUIItem RestoreButton;
	
	private bool _isLivesUnavaliable = false;
	private SocialWorker _sw;
	private System.Action<EndMovesWindowResut> _callback;
	//Methods
	public void Init(BuyLivesReason reason)
	{
		// When the life count is above zero the flag is set and the restore button is removed, so
		// only a player with zero lives sees it.
		_isLivesUnavaliable = UserDataHolder.GetLives() > 0;
		_sw = AppController.GetInstance().SocialWorker;
		if(_isLivesUnavaliable)
		{
		       // The button's whole object goes, not only its tk2dUIItem component.
		       Destroy(RestoreButton.gameObject);
		}
	}

	public void SetCallback(Action<EndMovesWindowResut> callback)
	{
		_callback = callback;
	}

	#region Events
	void OnEnable()
	{
		this.CloseButton.OnClickUIItem += this.OnCloseButtonClick;
		RestoreButton.OnClickUIItem += this.OnRestoreButtonPressed;
	}
	
	void OnDisable()
	{
		this.CloseButton.OnClickUIItem -= this.OnCloseButtonClick;
		RestoreButton.OnClickUIItem -= this.OnRestoreButtonPressed;
	}
	
	private void OnCloseButtonClick(tk2dUIItem obj)
	{
		this.OnWindowClose();
	}
	
	private void OnUnlimitedButtonPressed(tk2dUIItem obj)
	{
		this.OnWindowClose();
	}

	private void OnRestoreButtonPressed(tk2dUIItem obj)
	{
		OnWindowClose();
		// SetNoTimerMode runs before Init, and the reason is always Steps, so the next window
		// shows moves texts and sends move-store analytics.
		EndMovesWindow wnd = AppController.GetInstance().WindowsController.ShowWindow(WindowType.EndMoves) as EndMovesWindow;
		wnd.SetNoTimerMode();
		wnd.Init(LooseReason.Steps, _callback);
	}

	private void OnRequestWindowClosed(bool result)
	{
		if(result)
		{		
			this.OnWindowClose();
		}
	}
	#endregion
}
