/*
 * Base for windows with a close button; the button is wired only while enabled and closes the
 * window by default.
 */
using UnityEngine;

public class BaseInfoWindow : BaseWindow
{
	public tk2dUIItem CloseButton;

    public BaseInfoWindow()
	{
	}
    protected virtual void OnEnable()
    {
        CloseButton.OnClickUIItem += OnButtonClosePressed;
    }
    protected virtual void OnDisable()
    {
        CloseButton.OnClickUIItem -= OnButtonClosePressed;
    }
    protected virtual void OnButtonClosePressed(tk2dUIItem obj)
    {
        OnWindowClose();
    }
}
