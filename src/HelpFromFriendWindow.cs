/*
 * Closes the window at once when GetHelperFriend reports false for the season.
 */
using UnityEngine;

public class HelpFromFriendWindow : BaseFriendHelpWindow {

    public void Init(int season) {
        if (!GetHelperFriend(season)) {
            OnWindowClose();
        }
    }
}
