/*
 * Shows the daily gift calendar with the current day highlighted. On close it grants that day's
 * gift through UserDataHolder.ConsumeEveryDayGift and sends a take-gift event. Init takes a
 * zero-based day, and a day outside the Backgrounds range closes the window at once without
 * sending anything.
 */
using System;
using UnityEngine;

public class EverydayGiftWindow : BaseWindow
{
	public tk2dUIItem CloseButton;
	public tk2dSprite[] Backgrounds;
	public TextMeshController[] DayText;

	private int _giftDay;

	//Methods
	public void Init(int day)
	{
		if(day >= 0 && day < this.Backgrounds.Length)
		{
		       this._giftDay = day;
		       // Day 6, the seventh, uses the last-day background; every other valid day uses the
		       // regular one.
		       if(day != 6)
		       {
			       this.Backgrounds[day].SetSprite ("bgDailyViolet");
		       }
		       else
		       {
			       this.Backgrounds[day].SetSprite ("bgDailyLastViolet");
		       }
		       
		       string text = LangManager.GetText(LangElement.UnlimDays);
		       // Only the first '|'-separated part of the localized text is used, as a suffix
		       // after each day's 1-based number.
		       string[] words = text.Split('|');
		       
		       
		       string poster_text = words[0];
		       
		       for(int i = 0; i < DayText.Length ; i++)
		       {
			       // With day 2, labels 0 and 1 read "1" and "2" plus the suffix, in white with a
			       // dark blue effect. Label 2 shows the Today text in purple with a white effect,
			       // and labels from 3 on show numbers again.
			       if(i != day)
			       {
				      DayText[i].Text = (i + 1).ToString() + " " + poster_text;  
				       DayText[i].TextMesh.color = Color.white;
				       DayText[i].EffectColor = new Color32(3, 67, 139, 255);
				       DayText[i].RefreshEffect();
			       }
			       else
			       {
				       DayText[i].Text = LangManager.GetText(LangElement.Today);
				       DayText[i].TextMesh.color = new Color32(122, 0, 128, 255);
				       DayText[i].EffectColor = Color.white;
				       DayText[i].RefreshEffect();
			       }
			       DayText[i].Commit();
		       }
		       SendShowViewData(_giftDay);
		}
		else
		{
		       this.OnWindowClose();
		}
	}

	private void SendShowViewData(int giftDay)
	{
		AnalyticsSender analyticsSender = AppController.GetAnalyticsSender();
		AnalyticsEvent tempEvent = new AnalyticsEvent();
		tempEvent.event_id = "10.10";
		tempEvent.event_name = "app daily bonus";
		tempEvent.event_category = "screen view";
		tempEvent.screen = "daily bonus";
		
		
		// Amounts by day: 10, 30 and 80 coins on days 0 to 2 in value3, 5 moves on day 3 in
		// event_value, one "get net" item on day 4 in value5, 150 coins on day 5 and one "get
		// dolphin" item on day 6.
		switch(giftDay)
		{
		case 0: tempEvent.value3 = 10;
			tempEvent.event_label = "get coins";
			break;
		case 1: tempEvent.value3 = 30;
			tempEvent.event_label = "get coins";		       
			break;
		case 2: tempEvent.value3 = 80;
			tempEvent.event_label = "get coins";
			break;
		case 3: tempEvent.event_value = 5;
			tempEvent.event_label = "get moves";		       
			break;
		case 4: tempEvent.value5 = 1;
			tempEvent.event_label = "get net";
			break;
		case 5: tempEvent.value3 = 150;
			tempEvent.event_label = "get coins";
			break;
		case 6: tempEvent.value5 = 1;
			tempEvent.event_label = "get dolphin";
			break;
		}
		
		// value4 is the 1-based day, for example 3 for giftDay 2.
		tempEvent.value4 = giftDay + 1;
		analyticsSender.SendEvent(tempEvent);		
	}

	#region Events
	void OnEnable()
	{
		this.CloseButton.OnClickUIItem += this.OnCloseButtonPressed;
	}
	
	void OnDisable()
	{
		this.CloseButton.OnClickUIItem -= this.OnCloseButtonPressed;
	}

	private void OnCloseButtonPressed(tk2dUIItem obj)
	{
		UserDataHolder.ConsumeEveryDayGift(this._giftDay);
		SendTakeGiftData(_giftDay);
		this.OnWindowClose();
	}
	#endregion

	private void SendTakeGiftData(int giftDay)
	{
		AppController appController = AppController.GetInstance();
		AnalyticsEvent tempEvent = new AnalyticsEvent();
		tempEvent.event_name = "app daily bonus";
		tempEvent.event_category = "app gift";
		// Every case overwrites this label, so it stays only for a day outside 0 to 6.
		tempEvent.event_label = "get coins";
		tempEvent.screen = "daily bonus";
		tempEvent.event_id = "7.5";
		
		
		// Same amounts as the view event, reported here in coin_operations and item_operations.
		switch(giftDay)
		{
		case 0: 
			tempEvent.coin_operations = 10;
			tempEvent.event_label = "get coins";
			break;
		case 1: tempEvent.coin_operations = 30;
			tempEvent.event_label = "get coins";
			break;
		case 2: tempEvent.coin_operations = 80;
			tempEvent.event_label = "get coins";
			break;
		case 3: tempEvent.event_value = 5;
			tempEvent.event_label = "get moves";
			break;
		case 4: tempEvent.item_operations = 1;
			tempEvent.event_label = "get net";
			break;
		case 5: tempEvent.coin_operations = 150;
			tempEvent.event_label = "get coins";
			break;
		case 6: tempEvent.item_operations = 1;
			tempEvent.event_label = "get dolphin";
			break;
		}
		tempEvent.value4 = _giftDay + 1;
		appController.AnalyticsSender.SendEvent(tempEvent);
	}
}
