/*
 * Promotes another app. The play button opens a store page chosen by platform and then closes the
 * window, while the close button only closes it. Both report to the optional callback, with true
 * for play and false for close.
 */
using UnityEngine;
using System;

public class CrossPromoWindow : BaseWindow
{
	public tk2dUIItem PlayButton;
	public tk2dUIItem CloseButton;

	public tk2dSprite PlayButtonGraphics;
	public tk2dSprite BackgroundGraphics;

	public string GooglePlayURL;
	public string AppStoreURL;

	private Action<bool> _callback;
	
	void Start()
	{
		Refresh ();
	}

	public void SetCallback(Action<bool> callback)
	{
		this._callback = callback;
	}

	#region Events
	protected void OnEnable()
	{
		this.CloseButton.OnClickUIItem += this.OnCloseButtonPressed;
		this.PlayButton.OnClickUIItem += this.OnPlayButtonPressed;
	}
	
	protected void OnDisable()
	{
		this.CloseButton.OnClickUIItem -= this.OnCloseButtonPressed;
		this.PlayButton.OnClickUIItem -= this.OnPlayButtonPressed;
	}

	private void OnCloseButtonPressed(tk2dUIItem obj)
	{
		this.OnWindowClose();

		if(this._callback != null)
		{
			this._callback(false);
		}
	}

	private void OnPlayButtonPressed(tk2dUIItem obj)
	{
		string url =  string.Empty;
		
		// Android and the editor use GooglePlayURL and iPhone uses AppStoreURL. On any other
		// platform url stays empty and nothing opens, but the window still closes and reports
		// true.
		if (Application.platform == RuntimePlatform.Android)
		{
		      url = this.GooglePlayURL;
		}
		else if (Application.platform == RuntimePlatform.IPhonePlayer)
		{
		      url = this.AppStoreURL;
		}
		else if (Application.isEditor)
		{
		      url = this.GooglePlayURL;
		}

		if (!string.IsNullOrEmpty (url))
		{
		      Application.OpenURL (url);
		}

		this.OnWindowClose();

		if(this._callback != null)
		{
			this._callback(true);
		}
	}
	#endregion

	public virtual void Refresh ()
	{
		// Only z changes, to 10; x and y keep their current values.
		this.transform.localPosition = new Vector3(transform.localPosition.x, transform.localPosition.y, 10f);

		if (this.PlayButtonGraphics != null)
		{
			this.PlayButtonGraphics.SetSprite("Play_button"); 
		}
	}

	public void SetPromoPicture(tk2dSpriteCollectionData collection)
	{
		BackgroundGraphics.SetSprite(collection, 0);
		// The renderer is switched off right after the sprite is set, so the background stays
		// invisible until something enables it again.
		BackgroundGraphics.GetComponent<MeshRenderer>().enabled = false;
	}
	
}
