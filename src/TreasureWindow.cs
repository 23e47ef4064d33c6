/*
 * Shows the bonus-level coin reward, reports an analytics event on opening, and on the main button
 * either posts to the wall of the logged-in network or just closes. Init must run first: it stores
 * the callback, hides and switches off the share checkbox when offline or not logged in, and
 * passes this window to ShareIndication as its IShareReciever. A share is posted without a direct
 * callback. The SocialWorker's OnPostFinished event is matched against the stored PostWallData and
 * forwarded to the indication. OnShareEnds closes the window and fires the callback.
 */
using System.Collections;
using UnityEngine;

public class TreasureWindow : BaseWindow, IShareReciever
{
    public tk2dUIItem CloseButton;

    public tk2dUIToggleButton ShareCheckbox;

    private System.Action _callback;

    public TextMeshController RewardText;

    public ShareIndication Indication;

    /// <summary>
    /// Fetched lazily by FindSocialWorker, so OnEnable can subscribe whether or not Init has run.
    /// </summary>
    private SocialWorker _socialWorker;

    /// <summary>
    /// The post sent by this window. It lets OnShareFinished tell its own result apart from other
    /// posts reported through the shared event.
    /// </summary>
    private PostWallData _postWallData;

    public tk2dUIItem CancelButton;

    public void Init(System.Action callback)
    {
        _callback = callback;
        RefreshText();
        // With the checkbox off, Share skips posting and only closes the window.
        if (Application.internetReachability == NetworkReachability.NotReachable || !Integration.IsLogined())
        {
            ShareCheckbox.gameObject.SetActive(false);
            ShareCheckbox.IsOn = false;
        }
        Indication.Init(this);
        SendStartData();
    }

    private void SendStartData()
    {
        AppController controller = AppController.GetInstance();
        AnalyticsEvent ev = new AnalyticsEvent();
        ev.event_name = "bag with coins";
        ev.event_category = "app gift";
        ev.event_label = "get coins";
        ev.screen = "bag with coins";
        ev.event_id = "7.5";
        // The reward for the current level, the same value that RefreshText displays.
        ev.coin_operations = UserDataHolder.GetBonusLevelRevard(controller.currentLevel);
        ev.value5 = 120;
        controller.AnalyticsSender.SendEvent(ev);
    }

    private void FindSocialWorker()
    {
        if (_socialWorker == null)
        {
            _socialWorker = AppController.GetInstance().SocialWorker;
        }
    }

    private void OnEnable()
    {
        FindSocialWorker();
        // Subscribed before any post is sent; OnDisable removes the same three handlers.
        _socialWorker.OnPostFinished += OnShareFinished;
        CloseButton.OnClickUIItem += OnCloseButtonPressed;
        CancelButton.OnClickUIItem += CancelButton_OnClickUIItem;
    }

    private void OnDisable()
    {
        CloseButton.OnClickUIItem -= OnCloseButtonPressed;
        _socialWorker.OnPostFinished -= OnShareFinished;
        CancelButton.OnClickUIItem -= CancelButton_OnClickUIItem;
    }

    private void CancelButton_OnClickUIItem(tk2dUIItem obj)
    {
        CloseWindow();
    }

    private void CloseWindow()
    {
        // The callback runs before OnWindowClose.
        if (_callback != null)
        {
            _callback();
        }
        OnWindowClose();
    }

    private void OnCloseButtonPressed(tk2dUIItem obj)
    {
        // The main button shares when the checkbox is on and only closes otherwise.
        Share();
    }

    private void Share()
    {
        if (ShareCheckbox.IsOn)
        {
            // Each network gets its own link, message and picture, while the top-level picture
            // follows the current network. Only Facebook gets a caption, and the app title goes in
            // as additional data.
            var socialWorker = AppController.GetInstance().SocialWorker;
            var message = LangManager.GetText(LangElement.ChestOpenPostMessage);
            var picture = PostWallPictures.GetChestPicture(socialWorker.GetCurrentType());
            var data = new PostWallData(message, "http://apps.facebook.com/YOUR_FACEBOOK_APP", picture);
            data.LinkSet.Add(SocialNetworkType.Facebook, "http://apps.facebook.com/YOUR_FACEBOOK_APP");
            data.LinkSet.Add(SocialNetworkType.OK, "http://ok.ru/game/YOUR_OK_APP");
            data.LinkSet.Add(SocialNetworkType.VK, "http://vk.com/appYOUR_VK_APP_ID");
            data.MessageSet.Add(SocialNetworkType.Facebook, message);
            data.MessageSet.Add(SocialNetworkType.OK, message);
            data.MessageSet.Add(SocialNetworkType.VK, message);
            data.PictureSet.Add(SocialNetworkType.Facebook, PostWallPictures.GetChestPicture(SocialNetworkType.Facebook));
            data.PictureSet.Add(SocialNetworkType.OK, PostWallPictures.GetChestPicture(SocialNetworkType.OK));
            data.PictureSet.Add(SocialNetworkType.VK, PostWallPictures.GetChestPicture(SocialNetworkType.VK));
            data.CaptionSet.Add(SocialNetworkType.Facebook, LangManager.GetText(LangElement.FriendHelperDefaultName));
			data.AdditionalData.Add(AdditionalPostDataType.AppTitle, LangManager.GetText(LangElement.OkPostTitle));
            // No callback is given, so the result can only come back through OnPostFinished,
            // handled in OnShareFinished. The window stays open while the indication shows
            // progress.
            socialWorker.PostWallNoCallback(data);
        Indication.StartShare();
            // Kept so OnShareFinished can match the event's data against this exact object.
            _postWallData = data;
            SendShareData();
        }
        else
        {
            CloseWindow();
        }
    }

    private void SendShareData()
    {
        AppController controller = AppController.GetInstance();
        AnalyticsEvent ev = new AnalyticsEvent();
        ev.event_name = "bag with coins";
        ev.event_category = "wall post";
        ev.screen = "bag with coins";
        ev.event_id = "7.6";
        ev.value5 = 120;
        ev.value2 = UserDataHolder.GetBonusLevelRevard(AppController.GetInstance().currentLevel);
        // The viral id is read before it is increased, so this event carries the value from before
        // the increment.
        ev.event_count = controller.AnalyticsSender.GetViralId();
        controller.AnalyticsSender.IncreaseViralId();
        controller.AnalyticsSender.SendEvent(ev);
    }

    private IEnumerator Test()
    {
        yield return new WaitForSeconds(3f);
        Indication.OnShareFinished(true);
    }

    private void OnShareFinished(bool result, PostWallData data)
    {
        // Reference comparison: results for other posts, or any result while no share was started,
        // are ignored.
        if (_postWallData != null && data == _postWallData)
        {
            Indication.OnShareFinished(result);
        }
    }

    private void RefreshText()
    {
        RewardText.Text = UserDataHolder.GetBonusLevelRevard(AppController.GetInstance().currentLevel).ToString();
        RewardText.Commit();
    }

    #region IShareReciever implementation

    /// <summary>
    /// The IShareReciever hook given to Indication in Init; closing here also fires the stored
    /// callback.
    /// </summary>
    public void OnShareEnds()
    {
        CloseWindow();
    }

    #endregion
}
