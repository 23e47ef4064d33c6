/*
 * Shows the viral quest checklist, ticking one mark per met condition, and sends one analytics
 * event with the completion count when the window starts.
 */
using UnityEngine;

public class QuestWindow : BaseInfoWindow {
    public GameObject[] Checked;
    public tk2dUIItem InviteButton;

    /// <summary>
    /// Start runs once per component, so the check and the event happen once even if the window is
    /// disabled and enabled again. Checked needs at least two entries.
    /// </summary>
    private void Start()
    {
        ViralDataModel.ViralQuestData data = ViralController.CheckViralQuest();
        Checked[0].SetActive(data.Levels);
        Checked[1].SetActive(data.Friends);
        SendShowViewData(data);
    }

    protected override void OnEnable()
    {
        base.OnEnable();
        InviteButton.OnClickUIItem += OnInviteButtonPressed;
    }

    protected override void OnDisable()
    {
        base.OnDisable();
        InviteButton.OnClickUIItem -= OnInviteButtonPressed;
    }

    private int GetCompletedTask(ViralDataModel.ViralQuestData data)
    {
        // Counting starts at 1, so the result ranges from 1 to 3. With Levels true and Friends
        // false it returns 2, which is reported against the total of 3 set in value5.
        int result = 1;
        if(data.Levels)
        {
            result++;
        }
        if(data.Friends)
        {
            result++;
        }
        return result;
    }

    private void SendShowViewData(ViralDataModel.ViralQuestData data)
    {
        AnalyticsSender sender = AppController.GetAnalyticsSender();
        AnalyticsEvent rate = new AnalyticsEvent();
        rate.event_id = "10.3";
        rate.event_name = "app task";
        rate.event_category = "get coins";
        rate.event_value = GetCompletedTask(data);
        rate.value5 = 3;
        rate.screen = "app task";
        sender.SendEvent(rate);
    }

    private void OnInviteButtonPressed(tk2dUIItem obj)
    {
        OnWindowClose();
    }
    
}
