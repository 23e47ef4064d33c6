/*
 * Login prompt with Facebook, OK, VK and close buttons. Init hides the reward group for users who
 * have logged in before; otherwise it shows the reward group for the current language. It also
 * stores a callback. Each button closes the window and then reports its SocialNetworkType to the
 * callback, with None for the close button.
 */
using System;
using UnityEngine;

public class AuthWindow : BaseWindow
{
	public tk2dUIItem CloseButton;
	public tk2dUIItem FacebookButton;
	public tk2dUIItem OKButton;
	public tk2dUIItem VKButton;
	private Action<SocialNetworkType> _callback;

	public GameObject RewardGroup;
	public GameObject RuGroup;
	public GameObject EnGroup;

    public GUILocalizedText[] TextRu;
    public GUILocalizedText[] TextEn;

    public AuthWindow()
	{
	}
	
	public void Init (Action<SocialNetworkType> callback)
	{
		SocialWorker sWorker = AppController.GetInstance ().SocialWorker;
		if (!sWorker.NeverLoginedBefore ()) {
			RewardGroup.SetActive (false);
		} else {
			RefreshRewardText ();
		}
		_callback = callback;
	}
	
	/// <summary>
	/// Only RU and EN are handled; for any other language both groups keep their current active
	/// state. Each language's texts are refreshed after its group is activated.
	/// </summary>
	private void RefreshRewardText ()
	{
		switch (LangManager.CurrentLanguage) {
		case LangType.RU:
			RuGroup.SetActive (true);
			EnGroup.SetActive (false);
            foreach (GUILocalizedText text in TextRu) {
                text.UpdateText (null);
            }
            break;
		case LangType.EN:
			EnGroup.SetActive (true);
			RuGroup.SetActive (false);
            foreach (GUILocalizedText text in TextEn)
            {
                text.UpdateText(null);
            }
			break;
		}
	}
	void OnEnable ()
	{
		CloseButton.OnClickUIItem += OnCloseButtonPressed;
		FacebookButton.OnClickUIItem += OnFacebookButtonPressed;
		OKButton.OnClickUIItem += OnOKButtonPressed;
		VKButton.OnClickUIItem += OnVKButtonPressed;
	}
	
	void OnDisable ()
	{
		CloseButton.OnClickUIItem -= OnCloseButtonPressed;
		FacebookButton.OnClickUIItem -= OnFacebookButtonPressed;
		OKButton.OnClickUIItem -= OnOKButtonPressed;
		VKButton.OnClickUIItem -= OnVKButtonPressed;
	}
	
	private void OnCloseButtonPressed (tk2dUIItem obj)
	{
		CloseWindow (SocialNetworkType.None);
	}
	private void OnFacebookButtonPressed (tk2dUIItem obj)
	{
		CloseWindow (SocialNetworkType.Facebook);
	}
	private void OnOKButtonPressed (tk2dUIItem obj)
	{
		CloseWindow (SocialNetworkType.OK);
	}
	private void OnVKButtonPressed (tk2dUIItem obj)
	{
		CloseWindow (SocialNetworkType.VK);
	}
	
	/// <summary>
	/// The window is closed first and the callback gets the network type afterwards. Destroy takes
	/// effect at the end of the frame, so the callback still runs.
	/// </summary>
	private void CloseWindow (SocialNetworkType type)
	{
		OnWindowClose ();
		if (_callback != null) {
			_callback (type);
		}
	}
}
