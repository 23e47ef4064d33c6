/*
 * Package button for the time-limited offer. It adds the remaining offer time and the coin amount
 * to the base purchase button. While enabled, the time is redrawn on every UserDataHolder timer
 * change.
 */
using UnityEngine;

public class SpecialOfferPackageButton : BasePackageButton
{
    [SerializeField]
    private TextMeshController timeLeft;
    [SerializeField]
    private TextMeshController coinsNumber;

    public override void Init()
    {
        base.Init();
        RefreshTimer();
        coinsNumber.Text = UserDataHolder.GetCoinsFromPurchaseType(Type).ToString();
        coinsNumber.Commit();
    }

    private void RefreshTimer()
    {
        // Counts down from 3600 seconds; the localized format receives minutes as {0} and seconds
        // as {1}.
        float rest = 3600 - UserDataHolder.GetOfferTimer();
        int min = (int)rest / 60;
        int sec = (int)rest % 60;
        string timerFormat = LangManager.GetText(LangElement.BankWindowOfferTimer);
        string timerValue = string.Format(timerFormat, min.ToString("D2"), sec.ToString("D2"));

        timeLeft.Text = timerValue;
        timeLeft.Commit();
    }

    protected override void OnEnable()
    {	
        // The base call keeps the purchase click wired.
        base.OnEnable();
        UserDataHolder.OnTimersChanged += UserDataHolder_OnTimersChanged;
    }

    protected override void OnDisable()
    {	
        base.OnDisable();
        UserDataHolder.OnTimersChanged -= UserDataHolder_OnTimersChanged;
    }

    private void UserDataHolder_OnTimersChanged()
    {
        RefreshTimer();
    }
}
