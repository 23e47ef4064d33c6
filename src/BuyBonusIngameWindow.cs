/*
 * Shows an in-game offer for one bonus type and sells a single unit of it for coins. Init must run
 * first, because it stores the type that OnBuyButtonPressed later buys and it fills in the picture
 * and texts. Callback runs only after a successful purchase, never from the close button.
 */
using System;
using UnityEngine;

public class BuyBonusIngameWindow : BaseWindow
{
	public tk2dUIItem CloseButton;
	public tk2dUIItem BuyButton;
	public tk2dSprite Image;
	public TextMeshController Title;
	public TextMeshController Message;

	public System.Action Callback;

	private BonusTypes _type;
	
	//Methods
	public void Init(BonusTypes type)
	{
		_type = type;

		// Title gets a suffix through += rather than a new text, so calling Init twice on one
		// window repeats the suffix. A type not listed here keeps the prefab's picture and texts,
		// but it is still stored for the purchase.
		switch(type)
		{
		case BonusTypes.Hoop:

		       Image.SetSprite("bomb");
		       Title.Text += " BOMB!";
		       Title.Commit();
		       Message.Text = "Blows up 27 random candies.";
		       Message.Commit();
		       break;

		case BonusTypes.Dolphin:
		       Image.SetSprite("shovel");
		       Title.Text += " SHOVEL!";
		       Title.Commit();
		       Message.Text = "Clears the bottom row of candies.";
		       Message.Commit();
		       break;

		case BonusTypes.Tornado:
		       Image.SetSprite("mixer");
		       Title.Text += " MIXER!";
		       Title.Commit();
		       Message.Text = "Mixes all the candies on the field.";
		       Message.Commit();
		       break;
		}
	}	

	//Events
	void OnEnable()
	{
		this.CloseButton.OnClickUIItem += this.OnButtonClosePressed;
		this.BuyButton.OnClickUIItem += this.OnBuyButtonPressed;
	}

	void OnDisable()
	{
		this.CloseButton.OnClickUIItem -= this.OnButtonClosePressed;
		this.BuyButton.OnClickUIItem -= this.OnBuyButtonPressed;
	}

	private void OnBuyButtonPressed(tk2dUIItem obj)
	{
		// Without enough coins this window stays open, the shop info window opens over it in its
		// no-money mode, and Callback is not run.
		if(UserDataHolder.CheckCoins(Constants.BONUS_PRICE))
		{
		       UserDataHolder.BuyBonus(this._type, 1);

		       if(this.Callback != null)
		       {
			       this.Callback();
		       }

		       this.OnWindowClose();
		}
		else
		{
		       ShopInfoWindow infoWindow = AppController.GetInstance().WindowsController.ShowWindow(WindowType.ShopInfo) as ShopInfoWindow;
		       infoWindow.InitNoMoney();
		}
	}

	protected virtual void OnButtonClosePressed(tk2dUIItem obj)
	{
		this.CloseWindow();
	}

	#region Private
	private void CloseWindow()
	{
		this.OnWindowClose();
	}
	#endregion
}
