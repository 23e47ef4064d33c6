/*
 * Shows a helper friend for the given season. Both the play and close buttons run the stored
 * callback, if one is set, and then close the window.
 */
using UnityEngine;
using System;
public class FriendTiredWindow : BaseFriendHelpWindow {

    private Action _callback;

    public void Init(int season, Action callback) {
        GetHelperFriend(season);
        _callback = callback;
    }

	private void CloseWindow(){
        if (_callback!=null) _callback();
        OnWindowClose();
    }

    protected override void OnButtonClosePressed(tk2dUIItem obj) {
		CloseWindow();
    }

	protected override void OnPlayButtonPressed (tk2dUIItem obj){
       CloseWindow();
    }

}
