/*
 * Shows a scrolling list of the friends returned by Get50InvitableFriends and sends an invite to
 * the one whose button is pressed. Start builds every node once, stacking them downward from y =
 * -45, and sets the scroll length from where the stack ends. The text field only mirrors typed
 * text into a label. Pressing a node closes the window with true and then sends the invite and its
 * analytics event.
 */
using UnityEngine;
using System.Collections.Generic;

public class InviteWindow : BaseWindow {
    public tk2dUITextInput TextInput;
    public TextMeshController ResultTextMesh;
    public tk2dUIItem CloseButton;
    private SocialWorker _sWorker;
    private List<SocialProfile> _invitableFriends;
    public GameObject InviteNodePrefab;
    public Transform ContentParent;
    private Vector3 _pos;
    public tk2dUIScrollableArea ScrollArea;
    private List<FriendInviteNode> _nodes;

    private System.Action<bool> _callback;
	
    public void Init(System.Action<bool> callback) {
        _callback = callback;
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
	
	void Start () {
        _nodes = new List<FriendInviteNode>();
        _pos = new Vector3(0, -45, 0);
        // Relies on OnEnable having already set _sWorker, which Unity runs before Start.
        _invitableFriends = _sWorker.Get50InvitableFriends();
        foreach (SocialProfile profile in _invitableFriends) {
            FriendInviteNode node = GenerateNode(profile);
            _nodes.Add(node);
            node.ActionButton.OnClickUIItem += ActionButton_OnClickUIItem;
        }
        // Example: three friends sit at -45, -135 and -225, leaving _pos.y at -315, so the content
        // length is 315. With no friends it is 45.
        ScrollArea.ContentLength = -_pos.y;
        SendShowData();
	}

    private void OnEnable() {
        TextInput.OnTextChange += OnTextChanged;
        CloseButton.OnClickUIItem += OnCloseButtonPressed;
        FindSocialWorker();
        // Nodes made by Start get their click handlers back when the window is shown again.
        if (_nodes != null) {
            foreach (FriendInviteNode node in _nodes) {
                node.ActionButton.OnClickUIItem += ActionButton_OnClickUIItem;
            }
        }
    }

    void OnDisable() {
        TextInput.OnTextChange -= OnTextChanged;
        CloseButton.OnClickUIItem -= OnCloseButtonPressed;
        FindSocialWorker();
        // Detaching here pairs with the re-attach in OnEnable, so handlers are never added twice.
        foreach (FriendInviteNode node in _nodes) {
            node.ActionButton.OnClickUIItem -= ActionButton_OnClickUIItem;
        }
    }

    private void OnTextChanged(tk2dUITextInput obj) {
        ResultTextMesh.Text = obj.Text;
        ResultTextMesh.Commit();
    }

    private void OnCloseButtonPressed(tk2dUIItem obj) {
        CloseWindow(false);
    }

    FriendInviteNode GenerateNode(SocialProfile profile) {
        GameObject obj = Object.Instantiate(InviteNodePrefab) as GameObject;
        var node = obj.GetComponent<FriendInviteNode>();
        node.Load(profile);
        node.transform.parent = ContentParent;
        node.transform.localPosition = _pos;
        // Each node takes the current slot, and the next slot moves 90 units down.
        _pos -= new Vector3(0, 90, 0);
        return node;
    }

    void ActionButton_OnClickUIItem(tk2dUIItem obj) {
        // The callback receives true before the invite is sent. The id comes from the button's
        // direct parent node.
        CloseWindow(true);
        var data = new InviteData(LangManager.GetText(LangElement.FriendInviteNotification), Constants.APP_LINK_FB);
        string id = obj.transform.parent.GetComponent<FriendInviteNode>().GetId();
        data.UserIds = new string[] { id };
        AppController.GetInstance().SocialWorker.Invite(data);
        SendInviteData();
    }

    void SendInviteData() {
        AppController controller = AppController.GetInstance();
        AnalyticsEvent inviteEvent = new AnalyticsEvent();
        inviteEvent.event_name = "invite";
        inviteEvent.event_category = "invitation";
        inviteEvent.screen = "friend list";
        inviteEvent.event_label = "voluntary invite from add friend click";
        inviteEvent.event_id = "8.3";
        // The current viral id is sent as the count and then incremented for the next invite
        // event.
        inviteEvent.event_count = controller.AnalyticsSender.GetViralId();
        inviteEvent.value3 = 1;
        controller.AnalyticsSender.IncreaseViralId();
        controller.AnalyticsSender.SendEvent(inviteEvent);
    }
	
    private void CloseWindow(bool result) {
        if (_callback != null) _callback(result);
        OnWindowClose();
    }
}
