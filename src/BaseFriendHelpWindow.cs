/*
 * Info window that shows which friend helps in a season and starts a battle on play.
 * GetHelperFriend reads the helper id stored for the season. The mermaid id shows a fixed sprite
 * and a localized name. Any other id is looked up among friends' progress, and that friend's
 * avatar is requested from the shared AvatarLoader. The loaded texture arrives later through
 * OnAvatarLoaded.
 */
using UnityEngine;
using System.Collections.Generic;

public class BaseFriendHelpWindow : BaseInfoWindow
{
	public TextMeshController FriendName;
	public tk2dSprite DefaultAvatar;
	public GameObject PersonAvatar;
	public tk2dUIItem ButtonPlay;
	protected AvatarLoader _loader;
	protected string _friendId;

    public BaseFriendHelpWindow()
	{
	}

	protected bool GetHelperFriend(int season)
	{
		string helper = ViralController.GetFirendHelper (season);
		Debug.Log (helper);
		if (!string.IsNullOrEmpty (helper)) {
			if (helper == ViralController.MERMAID_HELPER) {
				LoadMermaidAvatar ();
			} else {
				SocialWorker sWorker = AppController.GetInstance ().SocialWorker;
				List<FriendProgress> friendsProgress = sWorker.GetFriendsProgress ();
				foreach (FriendProgress progress in friendsProgress) {
					if (progress.profile.Uid == helper) {
						LoadPersonAvatar (progress.profile);
						break;
					}
				}
			}
			// Returns true whenever an id is stored, even if no friend with that uid was found and
			// nothing was loaded.
			return true;
		}
		return false;
	}
	
	protected void LoadMermaidAvatar ()
	{
		DefaultAvatar.SetSprite ("avatarMermaid1");
		PersonAvatar.SetActive (false);
		FriendName.Text = LangManager.GetText (LangElement.FriendHelperDefaultName);
		FriendName.Commit ();
	}
	
	protected void LoadPersonAvatar (SocialProfile profile)
	{
		FindAvatarLoader ();
		_friendId = profile.Uid;
		_loader.LoadAvatar (profile.PictureUrl, _friendId, true);
		FriendName.Text = profile.FirstName;
		FriendName.Commit ();
	}
	
	/// <summary>
	/// Caches the loader on first use, so OnEnable and OnDisable subscribe and unsubscribe on the
	/// same instance.
	/// </summary>
	protected void FindAvatarLoader ()
	{
		if (_loader == null) {
			_loader = AppController.GetInstance ().AvatarLoader;
		}
	}
	
	protected override void OnEnable ()
	{
		base.OnEnable ();
		FindAvatarLoader ();
		_loader.OnAvatarLoaded += OnAvatarLoaded;
		ButtonPlay.OnClickUIItem += OnPlayButtonPressed;
	}
	
	protected override void OnDisable ()
	{
		base.OnDisable ();
		FindAvatarLoader ();
		_loader.OnAvatarLoaded -= OnAvatarLoaded;
		ButtonPlay.OnClickUIItem -= OnPlayButtonPressed;
	}
	
	private void OnAvatarLoaded (LoadedAvatarData data)
	{
		// The loader is shared, so results for other ids, or with no texture, are ignored.
		if (data.Texture != null && data.Id == _friendId) {
			DefaultAvatar.gameObject.SetActive (false);
			PersonAvatar.SetActive (true);
			PersonAvatar.renderer.material.mainTexture = data.Texture;
		}
	}
	
	protected virtual void OnPlayButtonPressed (tk2dUIItem obj)
	{
		AppController.GetInstance ().StartBattle ();
		OnWindowClose ();
	}
}
