/*
 * Lists invitable friends eight to a page and sends an invite when a node's button is pressed.
 * OnEnable finds the social worker before Start fetches the friend list, reorders it and builds
 * the first page. The arrow buttons change the page and rebuild its nodes. Invited ids go into a
 * static list shared by every instance, so on later openings those friends move to the end of the
 * list and their nodes are hidden. Each screen view and each invite is reported to analytics.
 */
using UnityEngine;
using System.Collections.Generic;

public class FriendsInviteWindow : BaseWindow {
    public tk2dUIItem CloseButton;
    public tk2dUIItem LeftButton;
    public tk2dUIItem RightButton;
    private SocialWorker _sWorker;
	public Transform parent;
    private List<SocialProfile> _invitableFriends;
    public GameObject InviteNodePrefab;
    private int _page;
    private int _perPage = 8;
	private bool _isFromViralQuest;
	private int _completedTasks;
    private List<FriendInviteNode> _nodes;

    /// <summary>
    /// Only the close button calls CloseWindow here, and it passes false.
    /// </summary>
    private System.Action<bool> _callback;
	/// <summary>
	/// Static, so ids invited earlier survive closing and reopening this window.
	/// </summary>
	private static List<string> invitedIds = new List<string>();
	
    public void Init(System.Action<bool> callback) {
        _callback = callback;
    }
	/// <summary>
	/// When set to true, each invite also sends the 10.5 event, which carries the completed task
	/// count.
	/// </summary>
	public void SetIsFromViralQuest(bool value, int completedTasks){
		_isFromViralQuest = value;
		_completedTasks = completedTasks;
	}

    void SendShowData() {
        AnalyticsSender analytics = AppController.GetAnalyticsSender();
        AnalyticsEvent showEvent = new AnalyticsEvent();
        showEvent.event_id = "8.1";
        showEvent.event_name = "invite";
        showEvent.event_category = "screen view";
        showEvent.event_label = "add friend click";
        showEvent.screen = "invite friends";
        analytics.SendEvent(showEvent);
    }

    void FindSocialWorker() {
        if (_sWorker == null) {
            _sWorker = AppController.GetInstance().SocialWorker;
        }
    }

    void Start() {
        _nodes = new List<FriendInviteNode>();
        
        // _sWorker is already set here because Unity runs OnEnable before Start.
        _invitableFriends = _sWorker.GetInvitableFriends();
		// Friends not yet invited go in at random positions. Random.Range with int bounds excludes
		// the maximum, so a new entry is never placed after the current last one.
		List<SocialProfile> newList = new List<SocialProfile>();
		foreach(SocialProfile profile in _invitableFriends){
			if (!invitedIds.Contains(profile.Uid)){
				newList.Insert(Random.Range(0,newList.Count), profile);
			}
		}
		// Friends invited earlier are appended after the shuffled ones and keep their original
		// relative order.
		foreach(SocialProfile profile in _invitableFriends){
			if (invitedIds.Contains(profile.Uid)){
				newList.Add(profile);
			}
		}
		_invitableFriends = newList;
        RefreshPage();
        SendShowData();
    }

    private void OnEnable() {
        CloseButton.OnClickUIItem += OnCloseButtonPressed;
        RightButton.OnClickUIItem += OnRightButtonPressed;
        LeftButton.OnClickUIItem += OnLeftButtonPressed;
        FindSocialWorker();
    }

    void OnDisable() {
        FindSocialWorker();
        CloseButton.OnClickUIItem -= OnCloseButtonPressed;
        RightButton.OnClickUIItem -= OnRightButtonPressed;
        LeftButton.OnClickUIItem -= OnLeftButtonPressed;
        foreach (FriendInviteNode node in _nodes) {
            node.ActionButton.OnClickUIItem -= ActionButton_OnClickUIItem;
        }
    }

    private void OnCloseButtonPressed(tk2dUIItem obj) {
        CloseWindow(false);
    }

    private void OnRightButtonPressed(tk2dUIItem obj) {
        _page++;
        // Highest page index: with 20 friends, 19 / 8 = 2, so pages run from 0 to 2. With no
        // friends, -1 / 8 truncates to 0. Going past the last page pulls the index back without
        // rebuilding the page.
        int maxPage = (_invitableFriends.Count - 1) / _perPage;
        if (_page > maxPage) {
            _page = maxPage;
        }
        else {
            RefreshPage();
        }
    }

    private void OnLeftButtonPressed(tk2dUIItem obj) {
        // Pressing left on page 0 leaves the index at 0 and does not rebuild.
        _page--;
        if (_page < 0) {
            _page = 0;
        }
        else {
            RefreshPage();
        }
    }

    private void RefreshPage() {
        // Each handler is detached before its node is destroyed, so an old node can't call back
        // into this window.
        foreach (FriendInviteNode node in _nodes) {
            node.ActionButton.OnClickUIItem -= ActionButton_OnClickUIItem;
            Destroy(node.gameObject);
        }
        _nodes.Clear();
        // Example: page 2 with 20 friends gives indices 16 up to 20 (clamped from 24), which makes
        // four nodes.
        int startIndex = _page *_perPage;
        int endIndex = startIndex + _perPage;
        if (endIndex > _invitableFriends.Count) {
            endIndex = _invitableFriends.Count;
        }
        for (int i = startIndex; i < endIndex; i++) {
            // The second argument is startIndex - i, so it runs 0, -1, -2 ... -7 down the page,
            // and GenerateNode turns these into grid slots.
            FriendInviteNode node = GenerateNode(_invitableFriends[i], startIndex-i);
            _nodes.Add(node);
            node.ActionButton.OnClickUIItem += ActionButton_OnClickUIItem;
        }
        // Nodes for friends who were already invited are hidden, which leaves their slots empty.
        RefreshButtons();
    }

    private void RefreshButtons() {
        foreach (FriendInviteNode n in _nodes) {
			if (invitedIds.Contains(n.GetId())){
				n.SetActive(false);
			}
        }
    }

    /// <summary>
    /// Even values give x = -120 and odd values give x = 120; C# keeps the sign, so -1 % 2 is -1.
    /// Rows use truncating division: 0 and -1 sit at y = 210, -2 and -3 at 55, and -6 and -7 at
    /// -255.
    /// </summary>
    FriendInviteNode GenerateNode(SocialProfile profile, int countOnPage) {
        GameObject obj = Object.Instantiate(InviteNodePrefab) as GameObject;
        var node = obj.GetComponent<FriendInviteNode>();
        node.Load(profile);
        int x = 120;
        if (countOnPage%2 == 0) {
            x = -120;
        }
        int y = 210 + 155*(countOnPage/2);
        // The node is parented first, so the local position is taken inside the container.
        node.transform.parent = parent;
        node.transform.localPosition = new Vector3(x, y);
        return node;
    }

    void ActionButton_OnClickUIItem(tk2dUIItem obj) {
		// The id is read from the button's direct parent, so the button must sit directly under
		// the FriendInviteNode object.
		obj.GetComponentInParent<FriendInviteNode>().SetActive(false);
        var data = new InviteData(LangManager.GetText(LangElement.FriendInviteNotification), "http://vk.com/appYOUR_VK_APP_ID");
	 	string id = obj.transform.parent.GetComponent<FriendInviteNode>().GetId();
        data.UserIds = new string[] { id };
	 	// Recording the id keeps this friend hidden on later page changes and moves them to the
	 	// end of the list the next time the window starts.
	 	invitedIds.Add(id);
        AppController.GetInstance().SocialWorker.Invite(data);
        SendInviteData();
		if (_isFromViralQuest){
			SendInviteDataFromViralQuests();
		}
    }

    void SendInviteData() {
        AppController controller = AppController.GetInstance();
        AnalyticsEvent inviteEvent = new AnalyticsEvent();
        inviteEvent.event_name = "invite";
        inviteEvent.event_category = "invitation";
        inviteEvent.screen = "friend list";
        inviteEvent.event_label = "voluntary invite from add friend click";
        inviteEvent.event_id = "8.3";
        // The current viral id is sent as the count and then incremented, so successive invite
        // events carry successive ids.
        inviteEvent.event_count = controller.AnalyticsSender.GetViralId();
        inviteEvent.value3 = 1;
        controller.AnalyticsSender.IncreaseViralId();
        controller.AnalyticsSender.SendEvent(inviteEvent);
    }
	void SendInviteDataFromViralQuests() {
		AppController controller = AppController.GetInstance();
		AnalyticsEvent inviteEvent = new AnalyticsEvent();
		inviteEvent.event_name = "app task";
		inviteEvent.event_category = "invitation";
		inviteEvent.screen = "app task";
		inviteEvent.event_id = "10.5";
		inviteEvent.event_count = controller.AnalyticsSender.GetViralId();
		inviteEvent.value3 = 1;
		// In the viral-quest case this runs right after SendInviteData, so it gets the next viral
		// id.
		inviteEvent.event_value = _completedTasks;
		inviteEvent.value5 = 3;
		controller.AnalyticsSender.IncreaseViralId();
		controller.AnalyticsSender.SendEvent(inviteEvent);
	}

    private void CloseWindow(bool result) {
        // The callback runs before OnWindowClose.
        if (_callback != null) _callback(result);
        OnWindowClose();
    }
	
}
