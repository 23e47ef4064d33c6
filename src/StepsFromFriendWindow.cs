using System;
using UnityEngine;

public class StepsFromFriendWindow : BaseFriendHelpWindow
{
    private Action<bool> _callback;

    /// <summary>
    /// If no helper friend is found for the season, the window closes at once and tells the caller
    /// false.
    /// </summary>
    public void Init(Action<bool> callback, int season)
    {
        if (GetHelperFriend(season))
        {
            _callback = callback;
        }
        else
        {
            _callback = callback;
            CloseWindow(false);
        }
    }

    protected override void OnButtonClosePressed(tk2dUIItem obj)
    {
        CloseWindow(false);
    }

    protected override void OnPlayButtonPressed(tk2dUIItem obj)
    {
        CloseWindow(true);
    }

    /// <summary>
    /// Unlike the other windows, the result callback runs before the window closes.
    /// </summary>
    private void CloseWindow(bool result)
    {
        if (_callback != null)
        {
            _callback(result);
        }
        OnWindowClose();
    }
}
