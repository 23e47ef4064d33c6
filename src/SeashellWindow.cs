/*
 * An info window whose close button runs an optional callback first, then the base close handling.
 */
using UnityEngine;
using System;

public class SeashellWindow : BaseInfoWindow {

    private Action _callback;
    public void Init(Action callback)
    {
        _callback = callback;
    }

    protected override void OnButtonClosePressed(tk2dUIItem obj)
    {
		if(_callback != null)
        {
            _callback();
        }
        base.OnButtonClosePressed(obj);
    }
}
