/*
 * Info window whose extra button requests an ad from AdHelper while enabled; the inherited close
 * button closes it.
 */
using UnityEngine;

public class AdWindowController : BaseInfoWindow
{
	public tk2dUIItem AdButton;

    public AdWindowController()
	{
	}
	protected override void OnEnable ()
	{
		base.OnEnable ();
		AdButton.OnClickUIItem += OnAdButtonPressed;
	}
	protected override void OnDisable ()
	{
		base.OnDisable ();
		AdButton.OnClickUIItem -= OnAdButtonPressed;
	}
	private void OnAdButtonPressed (tk2dUIItem obj)
	{
		AdHelper.ShowAd ();
	}
}
