/*
 * Runs the prize wheel popup. On enable it wires its buttons and shows either a paid or a free
 * spin label, depending on UserDataHolder.IsWheelToday. A coroutine then rotates the wheel graphic
 * over several frames, and the final angle is mapped to a WheelRewards value shown in a reward
 * window. The time field is the shared state: while it is above zero a spin is running, and every
 * button handler ignores presses.
 */
using UnityEngine;
using System.Collections;

public class WheelWindow : BaseWindow {
	public TextMeshController CandiesText;
	public tk2dUIItem CloseButton;
	public AnimationCurve Curve;
	public tk2dUIItem HelpButton;
	public TextMeshController LivesText;
	public tk2dUIItem SpinButton;
	public tk2dSprite WheelGraphics;

	private float maxTime;
	public TextMeshController SpinButtonText;
	private float time;
	public tk2dSprite CoinSprite;

	// Use this for initialization
	void Start () {
		RefreshButtons();
		RefreshAnchors();
	}

	void RefreshAnchors() {
		var anchors = gameObject.GetComponentsInChildren<tk2dCameraAnchor>();
		var cam = GameObject.FindGameObjectWithTag("MainCamera").GetComponent<Camera>();

		foreach (var anchor in anchors) {
			anchor.AnchorCamera = cam;
		}
	}
	
	/// <summary>
	/// Moves the window under the upper-center anchor when that object exists. Each handler added
	/// here is removed in OnDisable, so repeated enable and disable cycles do not subscribe twice.
	/// </summary>
	void OnEnable() {
		var panel =	GameObject.Find("Anchor (UpperCenter)");
		
		if (panel != null) {
			transform.parent = panel.transform;
		}

		CloseButton.OnClickUIItem += OnCloseButtonPressed;
		SpinButton.OnClickUIItem += OnSpinButtonPressed;
		HelpButton.OnClickUIItem += OnHelpButtonPressed;

		RefreshButtons();
	}

	void RefreshButtons() {
		if (UserDataHolder.IsWheelToday()) {
			SpinButtonText.Text = "SPIN for 100";
			SpinButtonText.Commit();
			CoinSprite.gameObject.SetActive(true);
			// The paid label moves 35 units left to make room for the coin sprite, and the free
			// branch centres it again at x 0.
			SpinButtonText.transform.localPosition = new Vector3(-35, 4, -1);
		}
		else  {
			SpinButtonText.Text = "SPIN";
			SpinButtonText.Commit();
			CoinSprite.gameObject.SetActive(false);
			SpinButtonText.transform.localPosition = new Vector3(0, 4, -1);
		}

		transform.localPosition = new Vector3(0, 0, -60f);

		LivesText.Text = UserDataHolder.GetLives().ToString();
		LivesText.Commit();
		CandiesText.Text = UserDataHolder.GetCoins().ToString();
		CandiesText.Commit();
	}

    void OnDisable() {
		CloseButton.OnClickUIItem -= OnCloseButtonPressed;
		SpinButton.OnClickUIItem -= OnSpinButtonPressed;
		HelpButton.OnClickUIItem -= OnHelpButtonPressed;
	}

	void OnHelpButtonPressed(tk2dUIItem obj) {
		if (time <= 0) {
			AppController.GetInstance().WindowsController.ShowWindow(WindowType.Help);
		}
	}

	void OnSpinButtonPressed(tk2dUIItem obj) {
		if (time <= 0) {
			if (UserDataHolder.IsWheelToday()) {
				if (UserDataHolder.CheckCoins(Constants.WHEEL_PRICE)) {
					UserDataHolder.BuyWheel();
					StartCoroutine(Spin());
				}
				else {
					ShopInfoWindow w = AppController.GetInstance().WindowsController.ShowWindow(WindowType.ShopInfo) as ShopInfoWindow;
					w.InitNoMoney();
				}
			}
			else {
				StartCoroutine(Spin());
			}
		}

		// Runs even when no spin started, so the coin and lives labels show the balance right
		// after BuyWheel.
		RefreshButtons();
	}

	IEnumerator Spin() {
		time = Random.Range(4f, 5f);
		maxTime = time;
		float speed = Random.Range(1.2f, 2f);
		while (time > 0) {
			time -= Time.deltaTime;

			// The turn per frame in degrees is Curve(time/maxTime) times speed times 400 times
			// deltaTime, so the curve is read from 1 down to 0. For example, with speed 1.5, a
			// curve value of 1 and 60 frames per second, the wheel turns 10 degrees in one frame.
			WheelGraphics.transform.Rotate(0, 0, -1 * Curve.Evaluate(time / maxTime) * speed * 400 * Time.deltaTime);

			yield return null;
		}

		Reward(WheelGraphics.transform.eulerAngles.z);
	}

	void Reward(float angle) {
		WheelRewards type = WheelRewards.Nothing;

		// The angle is split into 45-degree sectors, and the sector around 0 wraps across both
		// ends, so 0 to 20 and above 335 both give Heart1. An angle of 130 fails the 110 test and
		// gives Shovel1.
		if (angle <= 20) {
			type = WheelRewards.Heart1;
		}
		else if (angle <= 65) {
			type = WheelRewards.Bomb;
		}
		else if (angle <= 110) {
			type = WheelRewards.Nothing;
		}
		else if (angle <= 155) {
			type = WheelRewards.Shovel1;
		}
		else if (angle <= 200) {
			type = WheelRewards.Heart2;
		}
		else if (angle <= 245) {
			type = WheelRewards.Nothing;
		}
		else if (angle <= 290) {
			type = WheelRewards.Mixer;
		}
		else if (angle <= 335) {
			type = WheelRewards.Shovel2;
		}
		else {
			type = WheelRewards.Heart1;
		}

		RewardWindow w = AppController.GetInstance().WindowsController.ShowWindow(WindowType.Reward) as RewardWindow;
		w.Init(type, 0);
	}

	void OnCloseButtonPressed(tk2dUIItem obj) {
		if (time <= 0)
			OnWindowClose();
	}
}
