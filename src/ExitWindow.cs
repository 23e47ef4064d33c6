/*
 * Closes itself on either button. The back button also counts an offer session and opens the
 * win-level window with the current task score.
 */
using UnityEngine;

public class ExitWindow : BaseWindow {

	public tk2dUIItem BackButton;
	public tk2dUIItem PlayButton;

	private AnalyticsEvent _startEvent;

	#region Events
	void OnEnable() 
	{
		this.BackButton.OnClickUIItem += this.OnBackButtonClick;
		this.PlayButton.OnClickUIItem += this.OnPlayButtonClick;
	}
	
	void OnDisable()
	{
		this.BackButton.OnClickUIItem -= this.OnBackButtonClick;
		this.PlayButton.OnClickUIItem -= this.OnPlayButtonClick;
	}

	private void OnBackButtonClick(tk2dUIItem obj)
	{
		this.OnWindowClose();

		UserDataHolder.IncreaseOfferSessionCounter();

		// The score comes from whichever TaskController is in the scene at the moment of the
		// click.
		TaskController task = FindObjectOfType(typeof(TaskController)) as TaskController;

		WinLevelWindow window = AppController.GetInstance().WindowsController.ShowWindow(WindowType.WinLevel) as WinLevelWindow;
		window.Init(task.GetCurrentScore());
	}
	
	private void OnPlayButtonClick(tk2dUIItem obj)
	{
		this.OnWindowClose();
	}
	#endregion
}
