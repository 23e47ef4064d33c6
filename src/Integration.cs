/*
 * Keeps one social network adapter component at a time on a single scene object and routes static
 * calls to it. Awake stores the instance, and Init must run before any call that can fall back to
 * the shared not-logged-in response. Login picks or swaps the adapter by network type from the
 * configured Apps list. The other calls forward to whichever adapter exists, or answer through the
 * callback with an error when there is none. Logout destroys the adapter once the network has
 * reported back.
 */
using UnityEngine;

public class Integration : MonoBehaviour {

	/// <summary>
	/// Set by Awake, and every static method reads it, so the component must be awake in the scene
	/// before any of them is called.
	/// </summary>
	private static Integration _instance;
	private BaseSocialAdapter adapter;
	/// <summary>
	/// Built by Init and shared by every fallback below, so Init has to run before those paths are
	/// reached.
	/// </summary>
	private static BaseResponse defaultNoLoginedResponse;

	public SocialNetworkAppData[] Apps;

	void Awake() {
		_instance = this;
	}

	public static void Init() {
		defaultNoLoginedResponse = new BaseResponse ();
		defaultNoLoginedResponse.Code = BaseResponse.UNKNOWN_ERROR;
		defaultNoLoginedResponse.Text = "cannot do this because user are not logged in";
	}
		
	/// <summary>
	/// Uses the first Apps entry whose Type matches. An adapter of the same kind is kept and only
	/// re-initialised, while a different kind is destroyed and replaced. With no matching entry
	/// nothing changes.
	/// </summary>
	private static void AddAdapter (SocialNetworkType type) {
		foreach (SocialNetworkAppData appData in _instance.Apps) {
			if (type == appData.Type) {
				switch (type) {
				case SocialNetworkType.Facebook:
					if (_instance.adapter == null || !(_instance.adapter is FacebookMobileAdapter)) {
						if (_instance.adapter != null) {
							Destroy (_instance.adapter);
						}
						_instance.adapter = _instance.gameObject.AddComponent<FacebookMobileAdapter> ();
					}
					break;
				case SocialNetworkType.VK:
					if (_instance.adapter == null || !(_instance.adapter is VKMobileAdapter)) {
						if (_instance.adapter != null) {
							Destroy (_instance.adapter);
						}
						_instance.adapter = _instance.gameObject.AddComponent<VKMobileAdapter> ();
					}
					break;
				case SocialNetworkType.OK:
					if (_instance.adapter == null || !(_instance.adapter is OKMobileAdapter)) {
						if (_instance.adapter != null) {
							Destroy (_instance.adapter);
						}
						_instance.adapter = _instance.gameObject.AddComponent<OKMobileAdapter> ();
					}
					break;
				}
				_instance.adapter.Init (appData, 15);
				break;
			}
		}
	}

	public static void Login(LoginOptions options, System.Action<LoginResponse> callback) {
		// A type absent from Apps is reported as unknown, even while another network's adapter
		// is kept.
		AddAdapter (options.SocialNetwork);
		if (!CheckAdapter () || !System.Array.Exists (_instance.Apps, app => app.Type == options.SocialNetwork)) {
			LoginResponse res = new LoginResponse ();
			res.Code = BaseResponse.UNKNOWN_ERROR;
			res.Text = "Unknown Social Network";
			callback (res);
			return;
		}
		_instance.adapter.Login (callback);
	}

	public static void Logout (System.Action<BaseResponse> callback, SocialNetworkType type)
	{
		if (!CheckAdapter ()) {
			AddAdapter (type);
		}

		// When no adapter can be made, the callback gets the not-logged-in response.
		if (CheckAdapter ()) {
			// The adapter is destroyed only after it reports the logout result, so the caller gets
			// the network's own response. After that, CheckAdapter treats it as missing until
			// Login or Logout adds one again.
			_instance.adapter.Logout ((BaseResponse result) => {
				Destroy (_instance.adapter);
				callback (result);
			});
		} else {
			callback (defaultNoLoginedResponse);
		}
	}

	public static bool IsLogined() {
		if (!CheckAdapter ()) {
			return false;
		}
		return _instance.adapter.IsLogined;
	}

	public static void WallPost (PostWallData post, System.Action<BaseResponse> callback) {
		if (!CheckAdapter ()) {
			callback (defaultNoLoginedResponse);
			return;
		}
		_instance.adapter.PostWall (post, callback);
	}

	public static void InviteFriends (InviteData invite, System.Action<BaseResponse> callback) {
		if (!CheckAdapter ()) {
			callback (defaultNoLoginedResponse);
			return;
		}
		_instance.adapter.Invite (invite, callback);
	}

	/// <summary>
	/// Forwards to the same adapter Invite call as InviteFriends.
	/// </summary>
	public static void AppRequest (InviteData invite, System.Action<BaseResponse> callback) {
		if (!CheckAdapter ()) {
			callback (defaultNoLoginedResponse);
			return;
		}
		_instance.adapter.Invite (invite, callback);
	}

	public static void GetUserProfile (GetProfileOptions options, System.Action<ProfileResponse> callback) {
		if (!CheckAdapter ()) {
			// Copies code and text into a new ProfileResponse because the callback takes that type
			// rather than the shared BaseResponse.
			ProfileResponse res = new ProfileResponse ();
			res.Code = defaultNoLoginedResponse.Code;
			res.Text = defaultNoLoginedResponse.Text;
			callback (res);
			return;
		}
		_instance.adapter.GetUserProfile (options, callback);
	}

	public static void GetFriends (GetFriendsOptions options, System.Action<FriendsListResponse> callback) {
		if (!CheckAdapter ()) {
			FriendsListResponse res = new FriendsListResponse ();
			res.Code = defaultNoLoginedResponse.Code;
			res.Text = defaultNoLoginedResponse.Text;
			callback (res);
			return;
		}
		_instance.adapter.GetFriends (options, callback);
	}

	public static void CheckToken (string accessToken, string userId, System.Action<BaseResponse> callback) {
		if (!CheckAdapter ()) {
			callback (defaultNoLoginedResponse);
			return;
		}
		_instance.adapter.CheckToken (accessToken, userId, callback);
	}

	public static LoginResponse GetAuthData () {
		if (!CheckAdapter ()) {
			// Without an adapter the caller gets a fresh, unfilled LoginResponse rather than null.
			return new LoginResponse ();
		}
		return _instance.adapter.GetAuthData ();
	}

	/// <summary>
	/// Uses Unity's overloaded null comparison, so an adapter destroyed by Logout also counts as
	/// absent.
	/// </summary>
	static bool CheckAdapter () {
		if (_instance.adapter == null) {
			return false;
		}
		return true;
	}

	/// <summary>
	/// Synchronous overload that returns null when no adapter exists, otherwise whatever the
	/// adapter returns.
	/// </summary>
	public static SocialProfile GetUserProfile () {
		if (!CheckAdapter ()) {
			return null;
		}
		return _instance.adapter.GetUserProfile ();
	}

	public static void ClearLoginData () {
		if (_instance.adapter != null)
		{
			_instance.adapter.ClearLoginData();
		}
	}

	/// <summary>
	/// Returns the adapter only when it is the VK one, and null otherwise.
	/// </summary>
	public static VKMobileAdapter GetVkModileAdapter () {
		if (!CheckAdapter ()) {
			return null;
		}
		if (_instance.adapter is VKMobileAdapter) {
			return _instance.adapter as VKMobileAdapter;
		}
		return null;
	}
}
