/*
 * Offer button that shows only while UserDataHolder reports an offer, counts down the offer's
 * remaining hour, and raises OnButtonPressed when clicked. RefresButtonState sets the visibility,
 * the timer text and the language-specific sprite. While the button is enabled, timer changes from
 * UserDataHolder redraw only the text.
 */
using System;
using UnityEngine;

public class OfferButtonController : MonoBehaviour
{
    [SerializeField]
    private TextMesh TimerTextMesh;
    [SerializeField]
    private tk2dSprite background;
    [SerializeField]
    private tk2dUIItem button;

    public event Action OnButtonPressed;

    public void RefresButtonState()
    {
       
        CalculateState();
        RefreshTimer();
        LocalizeButton();
    }

    private void CalculateState()
    {
        // Deactivating the object also runs OnDisable, so it stops listening for timers and clicks
        // until something activates it and calls RefresButtonState again.
        if (!UserDataHolder.IsAnyOfferAvaliable())
        {
            if (gameObject.activeInHierarchy)
            {
                gameObject.SetActive(false);
            }
           
        }
        else
        {
            if (!gameObject.activeInHierarchy)
            {
                gameObject.SetActive(true);
            }
        }
    }

    private void OnEnable()
    {
        UserDataHolder.OnTimersChanged += UserDataHolder_OnTimersChanged;
        button.OnClickUIItem += Button_OnClickUIItem;
    }

    private void OnDisable()
    {
        UserDataHolder.OnTimersChanged -= UserDataHolder_OnTimersChanged;
        button.OnClickUIItem -= Button_OnClickUIItem;
    }

    private void UserDataHolder_OnTimersChanged()
    {
        RefreshTimer();
    }

    private void RefreshTimer()
    {
        // The offer lasts 3600 seconds. Example: an offer timer of 100.5 leaves 3499.5, shown as
        // 58:19.
        TimerTextMesh.text = FormatTimer(3600 - UserDataHolder.GetOfferTimer());
    }

    private string FormatTimer(float timerValue)
    {
        int min = (int)timerValue / 60;
        int sec = (int)timerValue % 60;
        return string.Format("{0}:{1}", min.ToString("D2"), sec.ToString("D2"));
    }

    private void LocalizeButton()
    {
        // Russian and Chinese get their own sprites; every other language uses the English one.
        switch (LangManager.CurrentLanguage)
        {
            case LangType.RU:
                background.SetSprite("offer_rus");
                break;
            case LangType.CN:
                background.SetSprite("offer_cn");
                break;
            default:
                background.SetSprite("offer_eng");
                break;
        }
    }

    private void FireOnButtonPressedEvent()
    {
        if (OnButtonPressed != null)
        {
            OnButtonPressed();
        }

       
    }

    private void Button_OnClickUIItem(tk2dUIItem obj)
    {
        FireOnButtonPressedEvent();
    }
}
