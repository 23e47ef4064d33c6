/*
 * Offers more moves, or more time, when a level runs out of them, with a countdown that cancels
 * the offer when it expires. Init records the loss reason and the callback, and it must run before
 * Start, which reads the reason to send the matching move-store or time-store view event. The
 * callback receives Purchase after a paid buy, Canceled from the back button or the countdown, and
 * Friends when the friend request window reports success. SetNoTimerMode turns the window into a
 * plain move shop with no countdown.
 */
using System;
using UnityEngine;

public class EndMovesWindow : BaseWindow
{
	/// <summary>
	/// Starting value for the countdown in seconds; Start adds two more.
	/// </summary>
	private const int SECONDS = 10;

	public tk2dUIItem BackButton;
	public tk2dUIItem BuyButton;
	public TextMeshController TimerText;
	
	private bool _isTimerStop;
	private System.Action<EndMovesWindowResut> _callback;
	/// <summary>
	/// Seconds built up since the last countdown step; Update resets it to zero at each step.
	/// </summary>
	private float _timer = 0;

	private float _counter;
	private LooseReason _reason;

	public TextMeshController ButtonLabel;
	
	public GameObject TimerGroup;


	public TextMeshController header;
	public TextMeshController message;
	//Methods
	public void Init(LooseReason reason, System.Action<EndMovesWindowResut> callback)
	{
		_callback = callback;
		
		_reason = reason;

		AppController appController = AppController.GetInstance();
		// The replay reason is stored on the shared AnalyticsSender. A reason other than Time or
		// Steps leaves it unchanged.
		if(_reason == LooseReason.Time)
		appController.AnalyticsSender.FReplayReason = FieldReplayReason.TimeEnd;

		if(_reason == LooseReason.Steps)
		appController.AnalyticsSender.FReplayReason = FieldReplayReason.MovesEnd;
	}

	void Start()
	{
		// With SECONDS at 10 the countdown starts at 12 and shows "0:12".
		_counter = SECONDS + 2;
		RefreshTimer();
		//If we have places for sending and receiving requests
		bool canSend = AppController.GetInstance().SocialWorker.IsCanSendRequest();

		if(_reason == LooseReason.Steps)
		{
			SendViewMoveStoreData();
		}
		else if(_reason == LooseReason.Time)
		{
			SendViewTimeStoreData();
		}
	}

	public void SetNoTimerMode()
	{
		// With the timer stopped, Update never counts down or closes the window in this mode,
		// whatever value Start later writes to the counter.
		StopAndHideTimer();
		header.Text = "BUY MOVES";
		header.Commit();
		message.Text = "BUY MORE MOVES";
		message.Commit();

		// The message moves up by 50 units on each call, so calling this twice moves it twice.
		message.transform.localPosition += new Vector3(0, 50,0);
	}

	#region Private
	private void RefreshTimer()
	{
		// The text is always "0:" plus two digits, so 7 shows as "0:07"; it suits only counts
		// below 60.
		TimerText.Text = "0:"+_counter.ToString("00");
		TimerText.Commit();
	}
	#endregion;
	
	#region Events
	void OnEnable()
	{
		this.BackButton.OnClickUIItem += this.OnBackButtonPressed;
		this.BuyButton.OnClickUIItem += this.OnBuyButtonPressed;
	}
	
	void OnDisable()
	{
		this.BackButton.OnClickUIItem -= this.OnBackButtonPressed;
		this.BuyButton.OnClickUIItem -= this.OnBuyButtonPressed;
	}
	
	private void OnBackButtonPressed(tk2dUIItem obj)
	{
		this.CloseWindow(EndMovesWindowResut.Canceled);
	 }
	
	private void OnBuyButtonPressed(tk2dUIItem obj)
	{
	       // MOVES_PRICE is checked for both reasons. Afterwards the loss reason decides whether
	       // the time or the move purchase event is sent.
	       if(UserDataHolder.CheckCoins(Constants.MOVES_PRICE))
	       {
		       UserDataHolder.BuyMoves();
		       if (_reason == LooseReason.Time) SendTimePurchaseData();
		       else SendMovePurchaseData();
		       // Closing runs the callback with Purchase first. The timer is stopped afterwards so
		       // that Update cannot also close with Canceled.
		       this.CloseWindow(EndMovesWindowResut.Purchase);
		       this.StopAndHideTimer();
	       }
	       else
	       {
		       // Without enough coins only the static transaction reason is set and the Bank
		       // window opens in moves mode. This window stays open and no result is reported.
		       AnalyticsSender.Reason = TransactionReason.Moves;		       
		       BankWindow wnd = _windowsController.ShowWindow(WindowType.Bank) as BankWindow;
		       wnd.SetReason(BankWindowReason.Moves);
	       }
	 }

	private void CloseWindow(EndMovesWindowResut result)
	{
		if(_callback != null)
		{
			_callback(result);
		}
		this.OnWindowClose();
	}
	#endregion

	#region Private
	void Update () 
	{
		if(!_isTimerStop)
		{
			// Each frame adds deltaTime until a full second has built up. The next frame resets
			// the value to zero and drops any fraction, so each step takes a little over a second.
			if(_timer < 1)
			{
				_timer += Time.deltaTime;
			}
			else
			{
				_timer = 0;
				
				// From 12 the counter steps down to 0 in twelve steps and then shows "0:00". One
				// more step stops the timer and closes with Canceled, so the offer lasts about
				// thirteen seconds.
				if(_counter > 0)
				{
					_counter -=1;
					RefreshTimer();
				}
				else
				{
					// The flag is set before closing so that later frames cannot run the callback
					// again.
					this._isTimerStop = true;
					this.CloseWindow(EndMovesWindowResut.Canceled);
				}
			}
		}
	}
	
	private void StopAndHideTimer()
	{
		this._isTimerStop = true;
		this.TimerGroup.SetActive(false);
	}

	#endregion

	private void SendViewMoveStoreData()
	{
		AnalyticsEvent viewLifesData = new AnalyticsEvent();
		viewLifesData.event_name = "view move store";
		viewLifesData.event_category = "screen view";
		viewLifesData.event_label = "moves end";
		viewLifesData.screen = "move store";  
		viewLifesData.event_id = "3.1";

		// Move and time events are sent only when a TaskController exists in the scene. value2
		// holds the amount used and value4 the task's limit.
		TaskController taskController = FindObjectOfType(typeof( TaskController)) as TaskController;
		if(taskController != null)
		{
		       viewLifesData.value2 = taskController.UsedSteps;
		       viewLifesData.value4 = taskController.GetCurrentTask().Terms.Moves;
       
		       AppController.GetAnalyticsSender().SendEvent(viewLifesData);
		}
	}

	private void SendMovePurchaseData()
	{
		AnalyticsSender analyticsSender = AppController.GetAnalyticsSender();
		AnalyticsEvent viewReviveData = new AnalyticsEvent();
		viewReviveData.event_name = "get extra moves";
		viewReviveData.event_category = "purchase";
		viewReviveData.event_label = "moves end";
		viewReviveData.screen = "move store";  
		viewReviveData.event_value = Constants.MOVES_RESTORED;
		viewReviveData.event_id = "3.3";
		// The inner transaction id is read and then incremented, the same sequence that other
		// purchase events use.
		viewReviveData.event_count = analyticsSender.GetInnerTransactionId();  
		analyticsSender.IncreaseInnerTransactionId();
		viewReviveData.coin_operations = Constants.MOVES_PRICE; 

		TaskController taskController = FindObjectOfType(typeof( TaskController)) as TaskController;
		if(taskController != null)
		{
		       viewReviveData.value2 = taskController.UsedSteps;
		       viewReviveData.value4 = taskController.GetCurrentTask().Terms.Moves;
		
		
		       analyticsSender.SendEvent(viewReviveData);
		}

	}

	private void SendViewTimeStoreData()
	{
		AnalyticsSender analyticsSender = AppController.GetAnalyticsSender();
		AnalyticsEvent viewLimitedData = new AnalyticsEvent();

		viewLimitedData.event_name = "view time store";
		viewLimitedData.event_category = "screen view";
		viewLimitedData.event_label = "timeout";
		viewLimitedData.event_id = "3.4"; 
		viewLimitedData.screen = "move store";
		// The time-store view event is counted with GetGamesCount rather than with a transaction
		// id.
		viewLimitedData.event_count = analyticsSender.GetGamesCount();

		TaskController taskController = FindObjectOfType(typeof( TaskController)) as TaskController;
		if(taskController != null)
		{
		       viewLimitedData.value2 = taskController.UsedTime;
		       viewLimitedData.value4 = taskController.GetCurrentTask().Terms.Time;
		
		       analyticsSender.SendEvent(viewLimitedData);
		}
	}

	private void SendTimePurchaseData()
	{
		
		AnalyticsSender analyticsSender = AppController.GetInstance().AnalyticsSender;
		AnalyticsEvent viewLimitedData = new AnalyticsEvent();
		viewLimitedData.event_name = "get extra time";
		viewLimitedData.event_category = "purchase";
		viewLimitedData.screen = "move store";
		viewLimitedData.event_id = "3.5";
		viewLimitedData.event_value = Constants.TIME_RESTORED;
		viewLimitedData.event_count = analyticsSender.GetInnerTransactionId();
		analyticsSender.IncreaseInnerTransactionId();
		// coin_operations reports MOVES_PRICE, the same price the buy button checked for a time
		// purchase.
		viewLimitedData.coin_operations = Constants.MOVES_PRICE;
	
		TaskController taskController = FindObjectOfType(typeof( TaskController)) as TaskController;
		
		
		if(taskController != null)
		{
			viewLimitedData.value2 = taskController.UsedTime;
			viewLimitedData.value4 = taskController.GetCurrentTask().Terms.Time;
			analyticsSender.SendEvent(viewLimitedData);
		}
	}

	private void SendButtonFreeMovesPressed()
	{
		AnalyticsSender viewReviveSender = AppController.GetAnalyticsSender();
		AnalyticsEvent viewReviveData = new AnalyticsEvent();
		viewReviveData.event_name = "get extra moves";
		viewReviveData.event_category = "friend gift";
		viewReviveData.screen = "move store";
		viewReviveData.event_value = Constants.MOVES_REQUEST;
		viewReviveData.event_id = "3.6"; 

		TaskController taskController = FindObjectOfType(typeof( TaskController)) as TaskController;
		if(taskController != null)
		{
		       viewReviveData.value2 = taskController.UsedSteps;
		       viewReviveData.value4 = taskController.GetCurrentTask().Terms.Moves;
		
		       viewReviveSender.SendEvent(viewReviveData);
		}

	}

	private void SendButtonFreeTimePressed()
	{

		AnalyticsSender analyticsSender = AppController.GetInstance().AnalyticsSender;
		AnalyticsEvent viewButtonData = new AnalyticsEvent();
		viewButtonData.event_name = "get extra time";
		viewButtonData.event_category = "friend gift";
		viewButtonData.screen = "move store";
		viewButtonData.event_id = "3.7";
		viewButtonData.event_value = Constants.TIME_REQUEST;		
		TaskController taskController = FindObjectOfType(typeof( TaskController)) as TaskController;
		
		
		if(taskController != null)
		{
		       viewButtonData.value2 = taskController.UsedTime;
		       viewButtonData.value4 = taskController.GetCurrentTask().Terms.Time;
		       analyticsSender.SendEvent(viewButtonData);
		}
	}

	private void ShowRequestWindow()
	{
		RequestWindow window = _windowsController.ShowWindow(WindowType.Request) as RequestWindow;
		
		// The Request window opens before the friend list is checked. With no friends in the list
		// it stays open without being initialised.
		var socialLogo = AppController.GetInstance().SocialWorker.Get50AppFriends();
		if(socialLogo.Count > 0)
		{
		       // Steps asks friends for moves; any other reason asks for time.
		       if(_reason == LooseReason.Steps)
		       {
			       window.Init(socialLogo, this.OnRequestWindowClosed, RequestWindowReason.Moves);
		       }
		       else
		       {
			       window.Init(socialLogo, this.OnRequestWindowClosed, RequestWindowReason.Time);
		       }
		}
	}
	
	private void OnRequestWindowClosed(bool result)
	{
		// A false result leaves this window open.
		if(result)
		{		
			this.CloseWindow(EndMovesWindowResut.Friends);
		}
	}
	
	private void OnAskButtonPressed(tk2dUIItem obj)
	{
		this.ShowRequestWindow();
		
		if(_reason == LooseReason.Steps)
		{
			this.SendButtonFreeMovesPressed();
		}
		else if(_reason == LooseReason.Time)
		{
			this.SendButtonFreeTimePressed();
		}
	}
}

/// <summary>
/// The value passed to the callback. Canceled is 0, so it is also the enum's default.
/// </summary>
public enum EndMovesWindowResut
{
	Canceled = 0,
	Friends,
	Purchase
}
