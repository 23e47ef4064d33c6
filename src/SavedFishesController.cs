/*
 * Drives a paged achievements screen in which each page is one SavedFishesGroup. The left and
 * right buttons move _screenIndex, and every page change refreshes the group, toggles the edge
 * buttons and swaps the background sprite collection. Start also sets the window point and sends a
 * screen-view analytics event valued with the seafriend count.
 */
using UnityEngine;

public class SavedFishesController : MonoBehaviour
{
	public tk2dUIItem ExitButton;
	
	public tk2dUIItem RightButton;
	public tk2dUIItem LeftButton;
	
	[SerializeField]
	private tk2dSprite mainBackgroundSprite = null;
	
	[SerializeField]
	private SavedFishesGroup[] groups = null;

	public Transform WindowPoint;
	
	private Transform _transform;
	
	/// <summary>
	/// Index into groups, kept between 0 and groups.Length - 1 by the button handlers.
	/// </summary>
	private int _screenIndex = 0;
	
	private void Start() {

		AppController.GetInstance().WindowsController.SetWindowPoint(WindowPoint.position);

		_transform = transform;
		
		EnableIcons();
		
		SendViewData();
	}
	
	private void SendViewData() {
		
		AnalyticsSender sender = AppController.GetAnalyticsSender();
		
		AnalyticsEvent viewEvent = new AnalyticsEvent();
		viewEvent.event_id = "7.11";
		viewEvent.event_category = "screen view";
		viewEvent.event_name = "achievements";
		viewEvent.screen = "achievements list";
		viewEvent.event_value = UserDataHolder.GetSeafriendsCount();
		Debug.Log(viewEvent.ToJsonString());
		sender.SendEvent(viewEvent);
	}
	
	/// <summary>
	/// Shows the page at _screenIndex and hides any arrow that would leave the range. On the first
	/// page only the right arrow shows, and with a single group both are hidden.
	/// </summary>
	private void EnableIcons() {
		groups[_screenIndex].RefreshSeason(_screenIndex);
		
		if (_screenIndex == groups.Length - 1) {
			RightButton.gameObject.SetActive(false);
		} else {
			RightButton.gameObject.SetActive(true);
		}
		
		if (_screenIndex == 0) {
			LeftButton.gameObject.SetActive(false);
		} else {
			LeftButton.gameObject.SetActive(true);
		}
		// Background collections are named by a 1-based page number, so index 2 loads
		// SaveFishesBg3; unused assets are then unloaded.
		string name = "SaveFishesBg" + (_screenIndex + 1).ToString();
		var collection = tk2dSystem.LoadResourceByName<tk2dSpriteCollectionData>(name);
		mainBackgroundSprite.SetSprite(collection, 0);
		Resources.UnloadUnusedAssets();	
	}

	private void OnEnable() {
		ExitButton.OnClickUIItem += OnExitButtonPressed;
		LeftButton.OnClickUIItem += OnLeftButtonPressed;
		RightButton.OnClickUIItem += OnRightButtonPressed;
	}
	
	private void OnDisable() {
		ExitButton.OnClickUIItem -= OnExitButtonPressed;
		LeftButton.OnClickUIItem -= OnLeftButtonPressed;
		RightButton.OnClickUIItem -= OnRightButtonPressed;
	}
	
	private void OnExitButtonPressed(tk2dUIItem obj) {
		AppController.GetInstance().LoadSceneAsync(AppController.MAP_SCENE_NAME);
	}
	
	private void OnRightButtonPressed(tk2dUIItem obj) {
		if (_screenIndex < groups.Length - 1) {
			// The current group is hidden before moving, because RefreshSeason only activates the
			// new group.
			groups[_screenIndex].DisableGroup();
			_screenIndex++;
			EnableIcons();
		}
	}
	
	private void OnLeftButtonPressed(tk2dUIItem obj) {
		if (_screenIndex > 0) {
			groups[_screenIndex].DisableGroup();
			_screenIndex--;
			EnableIcons();
		}
	}	
}
