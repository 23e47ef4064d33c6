/*
 * Offers to invite a friend for help. It shows a mermaid avatar when offline, or a random friend's
 * avatar when online. The play button reports true and the close button false to the callback
 * before the window closes.
 */
using UnityEngine;

public class InviteFriendHelperWindow : BaseFriendHelpWindow {
    private System.Action<bool> _callback;

    public void Init(int season, bool offline, System.Action<bool> callback) {
        _callback = callback;
        if (offline) {
            LoadMermaidAvatar();
        }
        else {
            SocialProfile friend = AppController.GetInstance().SocialWorker.GetRandomizedFriend();
            // If no friend is returned, no avatar is loaded.
            if (friend != null) {
                LoadPersonAvatar(friend);
            }
        }
    }

    protected override void OnPlayButtonPressed(tk2dUIItem obj) {
        CloseWindow(true);
    }

    protected override void OnButtonClosePressed(tk2dUIItem obj) {
        CloseWindow(false);
    }

    public void CloseWindow(bool result) {
        
        if (_callback != null) _callback(result);
        OnWindowClose();
    }
}
