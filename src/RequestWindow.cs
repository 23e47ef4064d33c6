/*
 * Lets the player pick app friends and send them a request for lives, moves or time through the
 * social worker. Init builds one node per friend in a grid and sets the header from the reason.
 * The main button sends the selected ids, or closes with false when none are picked. The social
 * worker's finish event is matched to this window's own invite, then drives the share indication,
 * viral reporting, a life restore in the lives case, and an analytics event. The callback gets
 * true only from OnShareEnds.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public interface IShareReciever
{
    void OnShareEnds();
}
public class RequestWindow : BaseWindow, IShareReciever {

    [SerializeField]
    private GameObject nodePrefab;
    [SerializeField]
    private Transform contentParent;
    [SerializeField]
    private tk2dUIScrollableArea scrollableArea;
    /// <summary>
    /// Filled by Init. The checkbox and main button iterate it, so Init must run before either is
    /// used.
    /// </summary>
    private FriendRequestNode[] _nodes;

    [SerializeField]
    private tk2dUIItem mainButton;
    [SerializeField]
    private tk2dUIToggleButton mainCheckbox;

    [SerializeField]
    private tk2dUIItem closeButton;
    private Action<bool> _callback;

    private SocialWorker _socialWorker;

    [SerializeField]
    private ShareIndication shareIndication;

    /// <summary>
    /// Inspector values override these defaults; together they place nodes three to a column, with
    /// columns spaced along x.
    /// </summary>
    [SerializeField]    
    private Vector3 offest = new Vector3(-200, 60, 0);
    [SerializeField]    
    private Vector3 verticalDelta = new Vector3(0, -42, 0);
    [SerializeField]    
    private Vector3 horizontalDelta = new Vector3(200, 0, 0);
	
    /// <summary>
    /// Holds the invite last sent, so the finish event can be matched to this window's request
    /// rather than to one started elsewhere.
    /// </summary>
    private InviteData _inviteData;


    private RequestWindowReason _reason;

    [SerializeField]
    private GUILocalizedText headerText;
    
    public void Init(List<SocialProfile> appFriends, Action<bool> callback, RequestWindowReason reason)
    {
        _nodes = new FriendRequestNode[appFriends.Count];
        for(int i = 0; i < _nodes.Length; i++)
        {
            _nodes[i] = GenerateNode(i, appFriends[i]);
        }
        _callback = callback;
        shareIndication.Init(this);
        _reason = reason;
        // A reason outside these three cases leaves the header element as it was set before.
        switch (reason)
        {
            case RequestWindowReason.Lives:
                headerText.Element = LangElement.RequestWindowHeader;
                break;
            case RequestWindowReason.Moves:
                headerText.Element = LangElement.RequestWindowHeaderMoves;
                break;
            case RequestWindowReason.Time:
                headerText.Element = LangElement.RequestWindowHeaderTime;
                break;
        }
        headerText.UpdateText(null);
    }

    private void FindSocialWorker()
    {
        if (_socialWorker == null)
        {
            _socialWorker = AppController.GetInstance().SocialWorker;
        }
    }

    private FriendRequestNode GenerateNode(int index, SocialProfile profile)
    {
        GameObject prefNode = Instantiate(nodePrefab) as GameObject;
        Transform node = prefNode.GetComponent < Transform>();

        node.parent = contentParent;
        node.localPosition = offest;

        // With the default vectors, index 4 gives row 1 and column 1, so the node sits at
        // (-200,60,0) + (0,-42,0) + (200,0,0) = (0,18,0).
        int verticalIndex = index % 3;
        int horizontalIndex = index / 3;

        node.localPosition += verticalDelta * verticalIndex + horizontalDelta * horizontalIndex;

        // Each call overwrites the length, so the last node's column decides it: five friends end
        // at column 1 and a length of 200.
        scrollableArea.ContentLength = horizontalDelta.x * horizontalIndex;

        FriendRequestNode requestNode = prefNode.GetComponent<FriendRequestNode>();
        requestNode.Init(profile);
        return requestNode;
    }

    private void OnEnable()
    {
        // The social worker is looked up before subscribing because the event handler below is
        // registered on it. It is cached, so later enables reuse it.
        FindSocialWorker();
        mainCheckbox.OnToggle += mainCheckbox_OnToggle;
        mainButton.OnClickUIItem += mainButton_OnClickUIItem;
        closeButton.OnClickUIItem += closeButton_OnClickUIItem;
        _socialWorker.OnFriendsRequestFinished += _socialWorker_OnFriendsRequestFinished;
    }

    private void OnDisable()
    {
        mainCheckbox.OnToggle -= mainCheckbox_OnToggle;
        mainButton.OnClickUIItem -= mainButton_OnClickUIItem;
        _socialWorker.OnFriendsRequestFinished -= _socialWorker_OnFriendsRequestFinished;
        closeButton.OnClickUIItem -= closeButton_OnClickUIItem;
    }
    

    private void _socialWorker_OnFriendsRequestFinished(bool requestSuccess, InviteData data)
    {
        // Finish events for other invites fail this check and are ignored.
        if(_inviteData == data)
        {
            shareIndication.OnShareFinished(requestSuccess);
            if(requestSuccess)
            {
                if(_reason == RequestWindowReason.Lives)
                {
                    ViralController.ReportLiveRequestSended();
                    UserDataHolder.RestoreLive();
                }
                else
                {
                    ViralController.ReportStepsRequestSended();
                }
            }
            // Analytics are sent on failure as well, with the number of friends the request went
            // to.
            SendAnalytics(_inviteData.UserIds.Length);
        }
    }

    private void mainCheckbox_OnToggle(tk2dUIToggleButton obj)
    {
        foreach (FriendRequestNode node in _nodes)
        {
            node.Selected = obj.IsOn;
        }
    }

    private void mainButton_OnClickUIItem(tk2dUIItem obj)
    {
        List<string> ids = new List<string>();
        foreach (FriendRequestNode node in _nodes)
        {
            if (node.Selected)
            {
                ids.Add(node.CurrentProfile.Uid);
            }
        }
        if (ids.Count>0)
        {
            Debug.Log("request, friends count: " + ids.Count);
            string message = LangManager.GetText(LangElement.AppRequestText1);
            _inviteData = new InviteData(message, Constants.APP_LINK_FB);
            _inviteData.UserIds = ids.ToArray();
            _socialWorker.Request(_inviteData);
            shareIndication.StartShare();
        }
        else
        {
            // With nothing selected, the button acts as a cancel.
            CloseWindow(false);
        }
    }


    private System.Collections.IEnumerator EmulateRequest(InviteData data, bool result)
    {
        yield return new WaitForSeconds(3f);
        _socialWorker_OnFriendsRequestFinished(result, data);
    }

    private void closeButton_OnClickUIItem(tk2dUIItem obj)
    {
        CloseWindow(false);
    }

    private void CloseWindow(bool result)
    {
        OnWindowClose();
        if(_callback != null)
        {
            _callback(result);
        }
    }

    #region IShareReciever implementation
    public void OnShareEnds()
    {
        CloseWindow(true);
    }
    #endregion

    public void SendAnalytics(int count)
    {
       AnalyticsSender sender = AppController.GetInstance().AnalyticsSender;       
        AnalyticsEvent rate = new AnalyticsEvent();
        rate.event_name = "friend gift";
        rate.event_id = "9.14";
        rate.event_category = "notification";
        switch(_reason)
        {
            case RequestWindowReason.Moves:		
                rate.event_label = "moves";
                break;
            case RequestWindowReason.Lives:		
                rate.event_label = "lives";
                break;
            case RequestWindowReason.Time:		
                rate.event_label = "time";
                break;
        }
        // The viral id is read before it is incremented, so the event carries the current value.
        rate.event_count = sender.GetViralId();
        sender.IncreaseViralId();        
        rate.value3 = count;
        rate.screen = "friend list";
        sender.SendEvent(rate);   
    }
}
