/*
 * Shows the unlock prompt for a season and reports the outcome through a bool callback. Init picks
 * the free or paid layout from the season number and, for paid seasons, logs a screen-view event.
 * The action button then opens the season directly, opens it after a coin check, or sends the
 * player to the bank window. Both close paths run OnWindowClose first and then the callback, with
 * true on unlock or false on dismissal.
 */
using UnityEngine;
using System;

public class OpenSeasonWindow : BaseWindow {

	public tk2dUIItem CloseButton;
	public tk2dUIItem ActionButton;
	public TextMeshController ActionText;
	public TextMeshController MessageText;
	public GameObject CostGroup;


	/// <summary>
	/// Season 1 is the free one. Until Init runs this stays 0, which takes the paid path in the
	/// action handler.
	/// </summary>
	private int _season;
    private Action<bool> _callback;
    	
    public void Init(int seasonToOpen, Action<bool> callback)
    {
        _callback = callback;
        _season = seasonToOpen;        
        // Only season 1 gets the free layout with the cost group hidden. Every other number shows
        // the buy label and the price group, and sends a screen-view event.
        if (_season == 1)
        {
            ActionText.Text = LangManager.GetText(LangElement.ButtonLabelGet);
            ActionText.Commit();
			MessageText.Text = LangManager.GetText(LangElement.OpenSeasonWindowMessage2);
			MessageText.Commit();
            CostGroup.SetActive(false);
        }
        else
        {
            ActionText.Text = LangManager.GetText(LangElement.ButtonLabelBuy);
            ActionText.Commit();
            MessageText.Text = LangManager.GetText(LangElement.OpenSeasonWindowMessage3);
            MessageText.Commit();
            CostGroup.SetActive(true);
            SendStartData(_season);
        }        
       
    }

    private void SendStartData(int season)
    {
        AppController appController = AppController.GetInstance();
        AnalyticsEvent rate = new AnalyticsEvent();
        rate.event_name = "open episode";
        rate.event_category = "screen view";
        rate.screen = "season unlock";
        rate.event_id = "7.7";
        rate.value4 = season;
        rate.value2 = Constants.SEASON_PRICE;
        appController.AnalyticsSender.IncreaseViralId();
        appController.AnalyticsSender.SendEvent(rate);
    }
	
	/// <summary>
	/// Handlers are added here and removed in OnDisable, so re-enabling the window never stacks a
	/// second subscription that would fire a handler twice.
	/// </summary>
	private void OnEnable() {
		CloseButton.OnClickUIItem += OnCloseButtonPressed;
        ActionButton.OnClickUIItem += OnActionButtonPressed;
	}
	
	private void OnDisable() {
		CloseButton.OnClickUIItem -= OnCloseButtonPressed;
        ActionButton.OnClickUIItem -= OnActionButtonPressed;
	}

    private void OnCloseButtonPressed(tk2dUIItem obj)
    {
        CloseWindow(false);
    }

    private void OnActionButtonPressed(tk2dUIItem obj)
    {
        if (_season == 1)
        {
            UserDataHolder.OpenSeason(_season);
            CloseWindow(true);
        }
        else
        {
            if (UserDataHolder.CheckCoins(Constants.SEASON_PRICE))
            {
                UserDataHolder.OpenSeason(_season);
                SendPurchaseData(_season);
                CloseWindow(true);
            }
            else
            {
                // When the coin check fails, the bank window is shown over this one and the
                // callback is not called. The caller only hears back once the player presses an
                // action or close button on this window again.
                AnalyticsSender.Reason = TransactionReason.Season;
                BankWindow window = _windowsController.ShowWindow(WindowType.Bank) as BankWindow;
                window.SetReason(BankWindowReason.Season);
            }
        }
    }

    private void SendPurchaseData(int season)
    {
        AppController appController = AppController.GetInstance();
        AnalyticsEvent rate = new AnalyticsEvent();
        rate.event_name = "open episode";
        rate.event_category = "purchase";
        rate.screen = "season unlock";
        rate.event_id = "7.9";
        // The transaction id is read before it is incremented, so this event carries the
        // pre-increment value and the next purchase gets the following one.
        rate.event_count = appController.AnalyticsSender.GetInnerTransactionId();
        appController.AnalyticsSender.IncreaseInnerTransactionId();
        rate.value4 = season;
        rate.value2 = Constants.SEASON_PRICE;
        rate.coin_operations = Constants.SEASON_PRICE;
        appController.AnalyticsSender.IncreaseViralId();
        appController.AnalyticsSender.SendEvent(rate);
    }

    private void CloseWindow(bool result)
    {
        // The window is closed before the callback runs, so anything the callback does happens
        // after OnWindowClose.
        OnWindowClose();
        if (_callback != null)
        {
            _callback(result);
        }
    }
}
