/*
 * Shows a single purchase offer. Init fills the price and coin labels for a PurchaseType and
 * stores it along with an optional callback. Pressing purchase either starts the purchase through
 * the PaymentController or, when offline, opens an info window, and then closes. The close button
 * takes the same close path, so the callback runs on either exit.
 */
using UnityEngine;
using System;

public class ActionWindow : BaseInfoWindow
{
	public tk2dUIItem PurchaseButton;
    public TextMeshController Price;
    public TextMeshController Coins;
	
	private PurchaseType _type;
	private Action _callback = null;

    public ActionWindow()
	{
	}
	
	public void Init (PurchaseType type, Action callback = null)
	{
		PaymentController pController = AppController.GetInstance ().PaymentController;
		string priceString = pController.GetPriceForPackage (type);
		string coinsCount = UserDataHolder.GetCoinsFromPurchaseType (type).ToString ();
		
		Price.Text = priceString;
		Price.Commit ();
		Coins.Text = coinsCount;
		Coins.Commit ();
		_type = type;
		_callback = callback;
	}
	
	protected override void OnEnable ()
	{
		base.OnEnable ();
		PurchaseButton.OnClickUIItem += OnPurchaseButtonPressed;
	}
	
	protected override void OnDisable ()
	{
		base.OnDisable ();
		PurchaseButton.OnClickUIItem -= OnPurchaseButtonPressed;
	}
	
	private void OnPurchaseButtonPressed (tk2dUIItem obj)
	{
		// NotReachable is the only reachability state treated as offline.
		if (IsInternet ()) {
			PaymentController pController = AppController.GetInstance ().PaymentController;
			pController.PurchaseItem (_type);
		} else {
			ShowNoInternetMessage ();
		}
		CloseWindow ();
	}

	private bool IsInternet ()
	{
		return Application.internetReachability != NetworkReachability.NotReachable;
	}
	
		
	/// <summary>
	/// The caller's callback runs before the window is unregistered and destroyed.
	/// </summary>
	private void CloseWindow ()
	{
		if (_callback != null) {
			_callback ();	
		}
		OnWindowClose ();
	}
	
	protected override void OnButtonClosePressed (tk2dUIItem obj)
	{
		CloseWindow ();
	}
	
	private void ShowNoInternetMessage ()
	{
		InfoWindow infoWindow = AppController.GetInstance ().WindowsController.ShowWindow (WindowType.Info) as InfoWindow;
		infoWindow.Init ("Connection failed", "Check your internet connection and try again!");
	}
}
