/*
 * Root of all windows. SetController must run before OnWindowClose, which notifies the controller
 * and destroys the GameObject.
 */
using UnityEngine;

public class BaseWindow : MonoBehaviour
{
	
	protected WindowsController _windowsController;
	protected bool _isActive;
	public WindowType Type;
	
	public BaseWindow ()
	{
	}
	
	public void SetController (WindowsController wc)
	{
		_windowsController = wc;
		_isActive = true;
	}
	
	protected void OnWindowClose ()
	{
		_isActive = false;
		_windowsController.OnWindowClose (this);
		Destroy (gameObject);
	}
}
