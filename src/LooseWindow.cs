/*
 * Loss screen: the back button returns to the menu scene, and the replay button restarts the game
 * if the player has lives left.
 */
using UnityEngine;

public class LooseWindow : BaseWindow {
    public tk2dUIItem BackButton;
    public tk2dUIItem ReplayButton;

	void OnEnable () {
        BackButton.OnClickUIItem += OnBackButtonClick;
        ReplayButton.OnClickUIItem += OnReplayButtonClick;
	}
	
	void OnDisable () {
        BackButton.OnClickUIItem -= OnBackButtonClick;
        ReplayButton.OnClickUIItem -= OnReplayButtonClick;
    }

    private void OnBackButtonClick(tk2dUIItem obj) {
        OnWindowClose();
        AppController.GetInstance().LoadSceneAsync(AppController.MENU_SCENE_NAME);

    }

    private void OnReplayButtonClick(tk2dUIItem obj) {
        // With lives left, the battle start and ad session are recorded before the game scene
        // loads and the window closes. With none, this window stays open and the buy-lives window
        // opens with the Retry reason.
        if (UserDataHolder.GetLives() > 0) {
            UserDataHolder.StartBattle();
            AdHelper.ReportSessionStarted();
            var control = AppController.GetInstance();
            control.LoadSceneAsync(AppController.GAME_SCENE_NAME);
            OnWindowClose();
        }
        else {
            BuyLivesWindow window = AppController.GetInstance().WindowsController.ShowWindow(WindowType.BuyLives) as BuyLivesWindow;
            window.Init(BuyLivesReason.Retry);
        }

    }
}
