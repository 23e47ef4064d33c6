/*
 * Congratulates the player as level champion, shows a small leaderboard, and lets the player share
 * the result on a social wall. Init hands the player and other entries to TopController and stores
 * a callback that runs when the close button is pressed. Avatars that arrive later through the
 * shared AvatarLoader are forwarded to TopController. Sharing builds one PostWallData and posts it
 * without a direct callback. The outcome arrives through SocialWorker's OnPostFinished event, and
 * the window switches between progress, success and failure indicators accordingly.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ChampionWindow : BaseInfoWindow
{
	public tk2dUIItem ShareButton;
	
	private Action _callback;
	public TextMeshController Header;
	
	private AvatarLoader _avatarLoader;
	public MiniTopController TopController;

	public GameObject ShareProgressIndicator;
	private PostWallData _data;
	private SocialWorker _socialWorker;

	public GUILocalizedText ShareProgressText;
	public GameObject ShareSuccessIndicator;
	public GUILocalizedText ShareSuccessText;
	public GameObject ShareFailedIndicator;
	public GUILocalizedText ShareFailedText;
	
	//Methods
	public void Init(System.Action callback, MiniTopPersonData player, MiniTopPersonData[] others)
	{
	       _callback = callback;
	       // OnEnable may already have run before Init. FindAvatarLoader fetches the loader only
	       // while the field is null, so both calls end up with the same instance.
	       this.FindAvatarLoader();
	       TopController.Init(player, others);
	       SendViewData();
	}

	private void SendViewData()
	{
		AnalyticsSender analyticsSender = AppController.GetAnalyticsSender();
		AnalyticsEvent viewReviveData = new AnalyticsEvent();
		viewReviveData.event_id = "7.3";
		viewReviveData.event_name = "level champion";
		viewReviveData.event_category = "screen view";
		viewReviveData.screen = "level champion";
		analyticsSender.SendEvent(viewReviveData);
	}
	
	void FindSocialWorker()
	{
	       this._socialWorker = AppController.GetInstance().SocialWorker;
	}

	void Start()
	{
		string text = LangManager.GetText(LangElement.ChampionLevelWindow);
		// The level enumeration is shifted by one for display: an enumeration of 4 is shown as
		// level 5 in the header's format text.
		string result = string.Format(text, AppController.GetInstance().GetCurrentLevelEnumeration() + 1);
		Header.Text = result;
		Header.Commit();
	}

	#region Events
	protected override void OnEnable()
	{
		base.OnEnable();
		this.FindAvatarLoader();
		this.FindSocialWorker();
		
		this._avatarLoader.OnAvatarLoaded += this.OnAvatarLoaded;
		
		this.ShareButton.OnClickUIItem += this.OnShareButtonPressed;
	       this._socialWorker.OnPostFinished += this.OnPostWallFinished;
       
	}

	protected override void OnDisable()
	{
		base.OnDisable();
		
		this.ShareButton.OnClickUIItem -= this.OnShareButtonPressed;
		
		this._avatarLoader.OnAvatarLoaded -= this.OnAvatarLoaded;
	       this._socialWorker.OnPostFinished -= this.OnPostWallFinished;

	}

	protected override void OnButtonClosePressed(tk2dUIItem obj)
	{
		this.CloseWindow();
	}

	private void OnShareButtonPressed(tk2dUIItem obj)
	{
		SocialWorker socialWorker = AppController.GetInstance().SocialWorker;

		string message = LangManager.GetText(LangElement.ChampionPostMessage);
		string text = string.Format(message, AppController.GetInstance().GetCurrentReadableLevelNubmer());
		string picture = PostWallPictures.GetChampionPicture(socialWorker.GetCurrentType());
		
		// The constructor takes the message, a default link and the picture for the network
		// currently in use. The sets below add separate values for Facebook, OK and VK, and only
		// Facebook gets a caption.
		PostWallData data = new PostWallData(
			text,
			"http://apps.example/candy-game",
			picture
			);

		data.LinkSet.Add(SocialNetworkType.Facebook, "http://apps.example/candy-game");
		data.LinkSet.Add(SocialNetworkType.OK, "http://ok.example/game/candy-game");
		data.LinkSet.Add(SocialNetworkType.VK, "http://vk.example/app-candy-game");

		data.MessageSet.Add(SocialNetworkType.Facebook, text);
		data.MessageSet.Add(SocialNetworkType.OK, text);
		data.MessageSet.Add(SocialNetworkType.VK, text);
		
		data.PictureSet.Add(SocialNetworkType.Facebook, PostWallPictures.GetChampionPicture(SocialNetworkType.Facebook));
		data.PictureSet.Add(SocialNetworkType.OK, PostWallPictures.GetChampionPicture(SocialNetworkType.OK));
		data.PictureSet.Add(SocialNetworkType.VK, PostWallPictures.GetChampionPicture(SocialNetworkType.VK));
		
		data.CaptionSet.Add(SocialNetworkType.Facebook, LangManager.GetText(LangElement.FriendHelperDefaultName));
		
		data.AdditionalData.Add(AdditionalPostDataType.AppTitle, LangManager.GetText(LangElement.OkPostTitle));
		
		// The data object is kept so that OnPostWallFinished can tell this post's result apart
		// from other posts reported through the same event.
		_data = data;		
		
		socialWorker.PostWallNoCallback(data);
		
		// The share button stays hidden while the post is in progress, which blocks a second post
		// until a failure brings the button back.
		this.ShareButton.gameObject.SetActive(false);
		ShareProgressIndicator.SetActive(true);
		ShareProgressText.UpdateText(null);
		SendShareData();
	}

	private void SendShareData()
	{
		AppController appController = AppController.GetInstance();
		
		const string eventCategory = "wall post";
		const string eventName = "level champion";
		const string screen = "level champion";
		const string eventId = "7.4";
		
		
		AnalyticsEvent viralEvent = new AnalyticsEvent();
		viralEvent.event_name = eventName;
		viralEvent.event_category = eventCategory;
		viralEvent.screen = screen;
		viralEvent.event_id = eventId;
		// The viral id is read and then incremented, so each share event carries the next number
		// in its sequence.
		viralEvent.event_count = appController.AnalyticsSender.GetViralId();  
		appController.AnalyticsSender.IncreaseViralId();
		appController.AnalyticsSender.SendEvent(viralEvent);
	}

	public void OnPostWallFinished(bool result, PostWallData data)
	{
		// A result whose data differs from _data, or any result that arrives before a share was
		// started, changes nothing.
		if(this._data != null && data == this._data)
		{
			ShareProgressIndicator.SetActive(false);
			if (result)
			{
				// After a successful post the share button stays hidden, so the player can share
				// only once per window.
				ShareSuccessIndicator.SetActive(true);
				ShareSuccessText.UpdateText(null);
			}
			else
			{
				StartCoroutine(ShowShareFailedIndicator());
			}
		}
	}

	IEnumerator ShowShareFailedIndicator()
	{
		ShareFailedIndicator.SetActive(true);
		ShareFailedText.UpdateText(null);
		
		// After two seconds the failure message gives way to the share button again, so the player
		// can retry.
		yield return new WaitForSeconds(2f);
		
		ShareButton.gameObject.SetActive(true);
		ShareFailedIndicator.SetActive(false);
	}

	private void CloseWindow()
	{
		// The callback runs before OnWindowClose.
		if(_callback != null)
		{
		       _callback();
		}

		this.OnWindowClose();
	}
	#endregion
	
	void FindAvatarLoader()
	{
		if(this._avatarLoader == null)
		{
			this._avatarLoader = AppController.GetInstance().AvatarLoader;
		}
	}
	
	#region Event handlers
	void OnAvatarLoaded(LoadedAvatarData obj)
	{
		TopController.OnAvatarLoaded(obj);
	}
	#endregion

}
