/*
 * Sells three fixed bonus packages for coins. Start sends a store-view event, which happens once
 * per object as Unity runs Start only once, and writes one localized "buy for" text onto every
 * label in BuyForTexts. All three package buttons follow one pattern. If CheckCoins passes for
 * that package's constant, the package is bought, a purchase event is sent and the window closes.
 * Otherwise the static AnalyticsSender.Reason and Item fields are set and the Bank window opens on
 * top, leaving this window open.
 */
using UnityEngine;

public class BuyBonusWindow : BaseWindow
{
	public tk2dUIItem CloseButton;
	public tk2dUIItem Package1Button;
	public tk2dUIItem Package2Button;
	public tk2dUIItem Package3Button;
	public TextMeshController[] BuyForTexts; 

	//Methods
	void Start()
	{
		this.LocalizeButtonsText();
		this.SendViewStoreData();
	}

	#region Events
	void OnEnable()
	{
		this.CloseButton.OnClickUIItem += this.OnCloseButtonPressed;
		this.Package1Button.OnClickUIItem += this.OnPackage1ButtonPressed;
		this.Package2Button.OnClickUIItem += this.OnPackage2ButtonPressed;
		this.Package3Button.OnClickUIItem += this.OnPackage3ButtonPressed;
	}

	void OnDisable()
	{
		this.CloseButton.OnClickUIItem -= this.OnCloseButtonPressed;
		this.Package1Button.OnClickUIItem -= this.OnPackage1ButtonPressed;
		this.Package2Button.OnClickUIItem -= this.OnPackage2ButtonPressed;
		this.Package3Button.OnClickUIItem -= this.OnPackage3ButtonPressed;
	}

	private void OnCloseButtonPressed(tk2dUIItem obj)
	{
		this.OnWindowClose();
	}

	/// <summary>
	/// The handlers for Package2 and Package3 repeat this one and change only the price constant,
	/// the BonusPackageType and the TransactionItem.
	/// </summary>
	private void OnPackage1ButtonPressed(tk2dUIItem obj)
	{
		if(UserDataHolder.CheckCoins(Constants.PACKAGE_1))
		{

			UserDataHolder.BuyBonusPackage(BonusPackageType.Package1);
			SendBonusPackageAnalytics(BonusPackageType.Package1);
			this.OnWindowClose();    
		}
		else
		{
		       // Reason and Item are set on the AnalyticsSender type itself, not on an instance,
		       // before the Bank window is shown.
		       AnalyticsSender.Reason = TransactionReason.Item;
		       AnalyticsSender.Item = TransactionItem.Package1;
		       BankWindow window = AppController.GetInstance().WindowsController.ShowWindow(WindowType.Bank) as BankWindow;
		       window.SetReason(BankWindowReason.Items);
		}
	}

	private void OnPackage2ButtonPressed(tk2dUIItem obj)
	{
		if(UserDataHolder.CheckCoins(Constants.PACKAGE_2))
		{
			UserDataHolder.BuyBonusPackage(BonusPackageType.Package2);
			SendBonusPackageAnalytics(BonusPackageType.Package2);
			this.OnWindowClose();    
		}
		else
		{
		       AnalyticsSender.Reason = TransactionReason.Item;
		       AnalyticsSender.Item = TransactionItem.Package2;
		       BankWindow window = AppController.GetInstance().WindowsController.ShowWindow(WindowType.Bank) as BankWindow;
		       window.SetReason(BankWindowReason.Items);
		}
	}

	private void OnPackage3ButtonPressed(tk2dUIItem obj)
	{
		if(UserDataHolder.CheckCoins(Constants.PACKAGE_3))
		{
			UserDataHolder.BuyBonusPackage(BonusPackageType.Package3);
			SendBonusPackageAnalytics(BonusPackageType.Package3);
			this.OnWindowClose();    
		}
		else
		{
		       AnalyticsSender.Reason = TransactionReason.Item;
		       AnalyticsSender.Item = TransactionItem.Package3;
		       BankWindow window = AppController.GetInstance().WindowsController.ShowWindow(WindowType.Bank) as BankWindow;
		       window.SetReason(BankWindowReason.Items);
		}
	}
	#endregion

	private void LocalizeButtonsText()
	{
		string buyForText = LangManager.GetText(LangElement.BuyFor);
		// Formatting with string.Empty fills the placeholder with nothing, so each label shows
		// only the surrounding words. For a text such as "Buy for {0}" the result is "Buy for ".
		string result = string.Format(buyForText, string.Empty);
		
		foreach(var item in BuyForTexts)
		{
			item.Text = result;
			item.Commit();
		}
	}

	private void SendBonusPackageAnalytics(BonusPackageType type)
	{
		AppController appController = AppController.GetInstance();

		// A purchase made while the current level is a bonus level sends no event. The purchase
		// itself has already happened in the caller.
		if(appController.currentLevelVersion == LevelType.Bonus)
		{
		       return;
		}
		
		const string eventCategory = "purchase";
		const string eventName = "get item";
		const string screen = "item store";
		string eventId = "4.5";


		int price = UserDataHolder.GetBonusPackagePrice(type);
		AnalyticsEvent analyticsEvent = new AnalyticsEvent();
		analyticsEvent.event_name = eventName;
		analyticsEvent.event_category = eventCategory;
		analyticsEvent.screen = screen;
		analyticsEvent.event_id = eventId; 
		// Label and item_operations are fixed per package: 12 items for Package1, 10 for Package2
		// and 14 for Package3. Any other type leaves both unset.
		switch(type)
		{
		case BonusPackageType.Package1:
		       analyticsEvent.event_label = "dolphin_net_x6";
		       analyticsEvent.item_operations = 12;
		       break;
		       
		case BonusPackageType.Package2:
		       analyticsEvent.event_label = "net_tornado_x5";
		       analyticsEvent.item_operations = 10;
		       break;
		       
		case BonusPackageType.Package3:
		       analyticsEvent.event_label = "dolphin_tornado_x7";
		       analyticsEvent.item_operations = 14;
		       break;                     
		}
		// The inner transaction id is read before it is incremented, so this event carries the
		// current number and the next purchase event gets the following one.
		analyticsEvent.event_count = appController.AnalyticsSender.GetInnerTransactionId();
		appController.AnalyticsSender.IncreaseInnerTransactionId();
		analyticsEvent.coin_operations = price;
		
		appController.AnalyticsSender.SendEvent(analyticsEvent);
		
	}

	private void SendViewStoreData()
	{
		AnalyticsSender analyticsSender = AppController.GetAnalyticsSender();
		AnalyticsEvent viewReviveData = new AnalyticsEvent();
		viewReviveData.event_name = "view item store";
		viewReviveData.event_id = "4.4";
		viewReviveData.event_category = "screen view";
		viewReviveData.event_label = "open store";
		viewReviveData.screen = "item store";  
		  
		// The consume id is only read here and not incremented, so repeated store views report the
		// same count until something else advances it.
		viewReviveData.event_count = analyticsSender.GetConsumeId();
		analyticsSender.SendEvent(viewReviveData);
	}
}
