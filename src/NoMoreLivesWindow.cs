/*
 * Out-of-lives screen showing a countdown to the next life, refreshed about once a second, with a
 * back button and a buy button that opens the bank.
 */
using UnityEngine;

public class NoMoreLivesWindow : BaseWindow {
    public tk2dUIItem BackButton;
    public tk2dUIItem BuyButton;
    public TextMeshController ButtonLabel;
    public GameObject TimerGroup;
	public TextMeshController TimerText;
    private float _counter;
    private bool _isTimerStop;
    private float _timer;
    public TextMeshController header;
    public TextMeshController message;

    public void Init() {
        
    }

    void Start() {
        RefreshTimer();
    }

    void RefreshTimer() {
        // The span is split as seconds: 125 gives min 2 and sec 5, which is shown as "2:05".
        int min = (int)(UserDataHolder.GetNextLiveTimeSpan() / 60);
        int sec = (int)(UserDataHolder.GetNextLiveTimeSpan() - min * 60);


        // In the last three seconds before the next life, and only below five lives,
        // UserDataHolder recalculates lives.
        if (sec<=3 && min<=0 &&  UserDataHolder.GetLives() < 5){
            UserDataHolder.CalcualteLives();
        }

        string strSec = sec.ToString();

        if (UserDataHolder.GetLives() < 5) {
            if (strSec.Length == 1) {
                strSec = "0" + strSec;
            }
            TimerText.Text = string.Format("{0}:{1}", min, strSec);
        }
        else {
            // At five lives or more, no countdown is shown.
            TimerText.Text = "--:--";
        }
        TimerText.Commit();
    }

    private void OnEnable() {
        BackButton.OnClickUIItem += OnBackButtonPressed;
        BuyButton.OnClickUIItem += OnBuyButtonPressed;
    }

    private void OnDisable() {
        BackButton.OnClickUIItem -= OnBackButtonPressed;
        BuyButton.OnClickUIItem -= OnBuyButtonPressed;
    }

    private void OnBackButtonPressed(tk2dUIItem obj) {
        OnWindowClose();
    }

    private void OnBuyButtonPressed(tk2dUIItem obj) {
        OnWindowClose();
        // This window closes first, and then the bank opens on page 1.
        BankWindow window = AppController.GetInstance().WindowsController.ShowWindow(WindowType.Bank) as BankWindow;
        window.SetPage(1);
    }

    // Update is called once per frame
    void Update() {
        if (!_isTimerStop) {
            // Time accumulates until it reaches one second. The refresh then resets it to 0,
            // dropping any excess.
            if (_timer < 1) {
                _timer += Time.deltaTime;
            }
            else {
                _timer = 0;
                RefreshTimer();
            }

        }
    }

    private void StopAndHideTimer() {
        _isTimerStop = true;
        TimerGroup.SetActive(false);
    }
}
