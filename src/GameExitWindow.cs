/*
 * Exit confirmation: the back button closes the window, while the exit button or the Escape key
 * quits the application. Escape is only checked while this component is enabled.
 */
using UnityEngine;

public class GameExitWindow : BaseWindow {
    public tk2dUIItem BackButton;
    public tk2dUIItem ExitButton;

    AnalyticsEvent _startEvent;

	void OnEnable () {
        BackButton.OnClickUIItem += OnBackButtonClick;
        ExitButton.OnClickUIItem += OnExitButtonClick;
	}
	
	void OnDisable () {
        BackButton.OnClickUIItem -= OnBackButtonClick;
        ExitButton.OnClickUIItem -= OnExitButtonClick;
    }

    private void OnBackButtonClick(tk2dUIItem obj) {
        OnWindowClose();
    }

    private void OnExitButtonClick(tk2dUIItem obj) {
        Application.Quit();
    }

    void Update() {
        if (Input.GetKeyDown(KeyCode.Escape)) {
            Application.Quit();
        }
    }
}
