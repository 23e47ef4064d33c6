/*
 * Drives the main menu screen. On start it gets shared services from the AppController singleton,
 * migrates an older save file once, and sets up login and language state. It then fills the lives,
 * coins and player level displays. Button handlers are attached in OnEnable and removed in
 * OnDisable, and each one opens a window through the shared WindowsController, starts a battle,
 * changes language or begins a social login. Logins run asynchronously: the shadow and Indicator
 * are switched on before SocialWorker.Login and off again in its callback. Update opens the exit
 * window on Escape and refreshes the lives and coins labels roughly once a second.
 */
using UnityEngine;

public class MenuGUIController : PreloaderController {
    /// <summary>
    /// Animator bool parameter on LangAnimator that opens or closes the language list.
    /// </summary>
    private const string ACTIVE = "active";

    public Transform AuthButtonLabelTextTransform;
    public tk2dCamera Camera;
    public tk2dUIItem ExitButton;

    public tk2dUIItem FacebookButton;
    public GameObject FacebookIcon;

    public tk2dUIItem HelpButton;

    public GameObject Indicator;

    public Animator LangAnimator;
    public tk2dUIItem LanguageButton;

    public GUILocalizedText[] LocalizedTexts;

    public tk2dSprite LogoutIcon;
    public tk2dUIItem OkButton;

    public tk2dUIItem PlayButton;
    public tk2dClippedSprite PlayerBarProgress;
    public TextMeshController PlayerExpLabel;

    public TextMeshController PlayerLevelLabel;

    public GameObject RewardGroup;

    public Animator SettingsAnimator;

    public tk2dUIItem ShopButton;

    public tk2dUIItem InviteButton;
    public tk2dSprite SocialIcon;

    /// <summary>
    /// Buttons for the languages that are not current. Their count plus one sets the size of
    /// languageOrder, and RefreshLangIcons reassigns their Language values whenever the language
    /// changes.
    /// </summary>
    public tk2dUIItem[] UnactiveLanguageButtons;
    public tk2dUIItem VkButton;
    public tk2dUIItem WheelButton;
    public Transform WindowPoint;
    private SocialWorker _socialWorker;

    /// <summary>
    /// Seconds accumulated since the last label refresh in Update; it is reset to 0 once it passes
    /// 1.
    /// </summary>
    private float _timer;

    private WindowsController _windowsController;

    public TextMeshController candiesCount;

    public bool isShowSettings;

    /// <summary>
    /// Fixed order of all selectable languages, built in Start from the scene setup: the front
    /// button's language at index 0, followed by each inactive button's language.
    /// </summary>
    private LangType[] languageOrder;

    public tk2dUIItem leftBanner;

    public TextMeshController livesCount;

    public TextMeshController livesTimer;

    public tk2dUIItem rightBanner;

    public tk2dUIItem CandiesButton;

    public tk2dUIItem LivesButton;
    public CrossPromo crossPromo;

    /// <summary>
    /// Static, so it outlives a single menu instance. It is true only for the first Start in the
    /// process, which is when payments are initialised and a stored VK session is logged in again.
    /// </summary>
    private static bool firstLaunch = true;

    protected override void Start() {
        // Looked up by name on every Start; the later-launch branch only uses crossPromo when it
        // is not null.
        crossPromo = GameObject.Find("CrossPromoLoader").GetComponent<CrossPromo>();

        // Runs before anything below reads UserDataHolder, so a migrated save is already in place
        // when the labels are filled.
        TryTransferOldSave();

        AppController.GetInstance().WindowsController.SetWindowPoint(WindowPoint.position);

        RescaleBackground();

        _socialWorker = AppController.GetInstance().SocialWorker;
        _windowsController = AppController.GetInstance().WindowsController;

        // On the first launch, if a session exists, the login button is hidden. Only a VK session
        // is actively logged in again through RefreshLogin; sessions on other networks are left as
        // they are.
        if (firstLaunch) {
            AppController.GetInstance().PaymentController.Init();

            if (_socialWorker.WasLoginedBefore()) {
                FacebookButton.gameObject.SetActive(false);

                if (_socialWorker.GetCurrentType() == SocialNetworkType.VK) {
                    RefreshLogin();
                }
            }
        }
        else {
            // On later visits the button is hidden if Integration reports a login or a session was
            // stored, and the cached cross-promo banner is shown again.
            if(Integration.IsLogined() || _socialWorker.WasLoginedBefore())
                FacebookButton.gameObject.SetActive(false);

            if(crossPromo != null)
                crossPromo.ShowCachedBanner(null);
        }

        firstLaunch = false;

        // Order matters here. BuildLanguageOrder must capture the buttons' scene Language values
        // before RefreshLangIcons overwrites them, and RefreshLangIcons indexes languageOrder.
        BuildLanguageOrder();
        RefreshLangIcons();
        RefreshMenuWithLocalization();

        // RewardGroup is shown only while the user has never logged in.
        if (_socialWorker.NeverLoginedBefore()) {
            RewardGroup.SetActive(true);
        }
        else {
            RewardGroup.SetActive(false);
        }

        RefreshLabels();

        RefreshPlayerLabels();
    }

    /// <summary>
    /// One-time migration of a settings JSON from a fixed Android app-data path. It does nothing
    /// once UserDataHolder reports the transfer as done, or when the file is missing. The whole
    /// file is read into a string and handed to UserDataHolder.
    /// </summary>
    private void TryTransferOldSave() {
        if (!UserDataHolder.IsSaveTransfered()) { // если еще не перекидывали сейв
            var savePath = "/data/data/com.obviren.candyboom/app_data/gameSettings.json";
            if (System.IO.File.Exists(savePath)) {
                Debug.Log("Transfer saves on Android");

                var reader = new System.IO.StreamReader(savePath);
                var gameSettingsString = reader.ReadToEnd();
                reader.Close();

                UserDataHolder.TransferSaveFromOldCandyBoom(gameSettingsString);
            }
        }
    }
    /// <summary>
    /// Logs in again to the previously used network while the shadow and Indicator block the
    /// screen; OnLoginRefreshFinished clears both.
    /// </summary>
    private void RefreshLogin() {
        _windowsController.EnableShadow(true);
        Indicator.SetActive(true);

        Debug.Log("refresh login started");
        _socialWorker.Login(_socialWorker.GetPrevNetworkType(), OnLoginRefreshFinished);
    }

    private void OnLoginRefreshFinished(LoginResponse response) {
        // Response code 10 is the only success case. On any other code, a network that is still
        // set is logged out and the login button is re-evaluated.
        if (response.Code == 10) {
            Debug.Log("success refresh login");
        }
        else {
            Debug.Log("refresh failed");
            if (_socialWorker.GetCurrentType() != SocialNetworkType.None) {
                _socialWorker.Logout(OnLogoutFinished);
                RefreshFacebookButton();
            }
        }

        _windowsController.EnableShadow(false);
        Indicator.SetActive(false);
    }

    /// <summary>
    /// Every subscription here has a matching removal in OnDisable, so re-enabling the menu does
    /// not register any handler twice. On the first enable, RefreshLabels does nothing because
    /// Unity calls OnEnable before Start, which is where _windowsController is assigned.
    /// </summary>
    private void OnEnable() {
        PlayButton.OnClickUIItem += OnPlayButtonPressed;
        ExitButton.OnClickUIItem += OnExitButtonPressed;
        FacebookButton.OnClickUIItem += OnLoginButtonFacebook;
        HelpButton.OnClickUIItem += ShowHelpWindow;
        WheelButton.OnClickUIItem += OnWheelButtonPressed;
        leftBanner.OnClickUIItem += onLeftBannerClick;
        rightBanner.OnClickUIItem += onRightBannerClick;
        InviteButton.OnClickUIItem += OnInviteButtonClick;
        ShopButton.OnClickUIItem += onShopButtonClick;
        CandiesButton.OnClickUIItem += onCandiesButtonClick;
        LivesButton.OnClickUIItem += onLivesButtonClick;
        LanguageButton.OnClickUIItem += OnLanguageButtonPressed;
        foreach (var item in UnactiveLanguageButtons) {
            item.OnClickUIItem += OnAnoterButtonPressed;
        }

        RefreshLabels();
        RefreshPlayerLabels();
    }

    private void OnDisable() {
        PlayButton.OnClickUIItem -= OnPlayButtonPressed;
        ExitButton.OnClickUIItem -= OnExitButtonPressed;
        FacebookButton.OnClickUIItem -= OnLoginButtonFacebook;
        HelpButton.OnClickUIItem -= ShowHelpWindow;
        WheelButton.OnClickUIItem -= OnWheelButtonPressed;
        leftBanner.OnClickUIItem -= onLeftBannerClick;
        rightBanner.OnClickUIItem -= onRightBannerClick;
        InviteButton.OnClickUIItem -= OnInviteButtonClick;
        ShopButton.OnClickUIItem -= onShopButtonClick;
        CandiesButton.OnClickUIItem -= onCandiesButtonClick;
        LivesButton.OnClickUIItem -= onLivesButtonClick;
        LanguageButton.OnClickUIItem -= OnLanguageButtonPressed;
        foreach (var item in UnactiveLanguageButtons) {
            item.OnClickUIItem -= OnAnoterButtonPressed;
        }
    }

    /// <summary>
    /// Lives are recalculated before the check so the count is current. With no lives left, the
    /// no-lives window opens instead of a battle, and currentTry is reset only when a battle
    /// starts.
    /// </summary>
    private void OnPlayButtonPressed(tk2dUIItem obj) {
        UserDataHolder.CalcualteLives();

        if (UserDataHolder.GetLives() > 0) {
            AppController.GetInstance().currentTry = 0;
            AppController.GetInstance().StartBattle();
        }
        else {
            AppController.GetInstance().WindowsController.ShowWindow(WindowType.NoMoreLives);
        }
    }

    /// <summary>
    /// The candies and lives buttons open the same bank window, on pages 0 and 1; the shop button
    /// below opens it without choosing a page.
    /// </summary>
    private void onCandiesButtonClick(tk2dUIItem obj) {
        var window = AppController.GetInstance().WindowsController.ShowWindow(WindowType.Bank) as BankWindow;
        window.SetPage(0);
    }

    private void onLivesButtonClick(tk2dUIItem obj) {
        var window = AppController.GetInstance().WindowsController.ShowWindow(WindowType.Bank) as BankWindow;
        window.SetPage(1);
    }

    private void onShopButtonClick(tk2dUIItem obj) {
        AppController.GetInstance().WindowsController.ShowWindow(WindowType.Bank);
    }

    private void OnExitButtonPressed(tk2dUIItem obj) {
        var window = AppController.GetInstance().WindowsController.ShowWindow(WindowType.GameExit) as GameExitWindow;
        // A quit handler is attached to the exit window's button each time this button shows the
        // window.
        window.ExitButton.OnClickUIItem += (item) => {
            Application.Quit();
        };
    }

    private void OnWheelButtonPressed(tk2dUIItem obj) {
        AppController.GetInstance().WindowsController.ShowWindow(WindowType.WheelWindow);
    }

    public void ToogleSettingsPanel() {
        isShowSettings = !isShowSettings;
    }

    /// <summary>
    /// Opens the same external link on every platform; the default branch only adds a log line.
    /// </summary>
    private void onRightBannerClick(tk2dUIItem obj) {
        switch (Application.platform) {
            case RuntimePlatform.Android:
                Application.OpenURL(
                    "https://admin.appnext.com/ClickUrl.aspx?id=APPNEXT_CLICK_ID");
                break;
            case RuntimePlatform.IPhonePlayer:
                Application.OpenURL(
                    "https://admin.appnext.com/ClickUrl.aspx?id=APPNEXT_CLICK_ID");
                break;
            default:
                Debug.Log("Open no ios/android:");
                Application.OpenURL(
                    "https://admin.appnext.com/ClickUrl.aspx?id=APPNEXT_CLICK_ID");
                break;
        }
    }

    /// <summary>
    /// Android and any platform other than iPhone open the same store link; iPhone opens a
    /// different store page.
    /// </summary>
    private void onLeftBannerClick(tk2dUIItem obj) {
        switch (Application.platform) {
            case RuntimePlatform.Android:
                Application.OpenURL(
                    "https://play.google.com/store/apps/details?id=com.brileren.KKmobile&referrer=utm_source%3Dcandy-boom-app%26utm_medium%3Dcross-promo%26utm_content%3Dcustom-button");
                break;
            case RuntimePlatform.IPhonePlayer:
                Application.OpenURL("http://itunes.apple.com/us/app/sweet-kingdom/id777513774");
                break;
            default:
                Debug.Log("Open no ios/android:");
                Application.OpenURL(
                    "https://play.google.com/store/apps/details?id=com.brileren.KKmobile&referrer=utm_source%3Dcandy-boom-app%26utm_medium%3Dcross-promo%26utm_content%3Dcustom-button");
                break;
        }
    }

    private void OnLanguageButtonPressed(tk2dUIItem obj) {
        if (LangAnimator.GetBool(ACTIVE)) {
            LangAnimator.SetBool(ACTIVE, false);
        }
        else {
            LangAnimator.SetBool(ACTIVE, true);
        }
    }

    /// <summary>
    /// Shared handler for every inactive language button. The clicked button's own Language is
    /// applied, icons are reshuffled so the new language sits on the front button, and the list is
    /// closed. Then the texts are refreshed and the choice is saved to options.
    /// </summary>
    private void OnAnoterButtonPressed(tk2dUIItem obj) {
        var ruButton = obj.GetComponent<MenuGUILanguageButton>();
        LangManager.ChangeLanguage(ruButton.Language);

        RefreshLangIcons();

        LangAnimator.SetBool(ACTIVE, false);

        RefreshMenuWithLocalization();

        // Asks every registered localized text to update after the language change.
        for (var i = 0; i < LocalizedTexts.Length; i++) {
            LocalizedTexts[i].UpdateText(null);
        }

        UserDataHolder.Options.Language = LangManager.CurrentLanguage;
        UserDataHolder.SaveOptions();
    }

    /// <summary>
    /// Without network the invite is skipped with no message.
    /// </summary>
    private void OnInviteButtonClick(tk2dUIItem obj) {
        if (Application.internetReachability != NetworkReachability.NotReachable) {
            _socialWorker.Invite(new InviteData("empty", Constants.APP_LINK_FB));
        }
    }

    /// <summary>
    /// Without network, an info window reports the missing connection. In Russian, an auth window
    /// lets the user pick a network and passes it to OnLoginWindowClosed; in any other language
    /// Facebook is chosen directly.
    /// </summary>
    private void OnLoginButtonFacebook(tk2dUIItem obj) {
        if (Application.internetReachability != NetworkReachability.NotReachable) {
            if (LangManager.CurrentLanguage == LangType.RU) {
                var window = AppController.GetInstance().WindowsController.ShowWindow(WindowType.Auth) as AuthWindow;
                window.Init(OnLoginWindowClosed);
            }
            else {
                OnLoginWindowClosed(SocialNetworkType.Facebook);
            }
        }
        else {
            var infoWindow = AppController.GetInstance().WindowsController.ShowWindow(WindowType.Info) as InfoWindow;
            infoWindow.Init(LangElement.AuthNoConnectionHeader, LangElement.AuthNoConnectionMessage);
        }
    }

    private void OnLoginWindowClosed(SocialNetworkType type) {
        // None means the choice was cancelled, so nothing happens and the screen stays unblocked.
        if (type != SocialNetworkType.None) {
            var options = new LoginOptions();
            options.SocialNetwork = type;

            _windowsController.EnableShadow(true);
            Indicator.SetActive(true);

            AppController.GetInstance().SocialWorker.Login(type, OnLoginFinished);
        }
    }

    /// <summary>
    /// Runs for any response code, so the shadow and Indicator are cleared whether or not the login
    /// worked. The scene's friend panel is then refreshed.
    /// </summary>
    private void OnLoginFinished(LoginResponse response) {
        _windowsController.EnableShadow(false);
        Indicator.SetActive(false);
        RefreshFacebookButton();
        FindObjectOfType<FriendPanel>().RefreshPanel();
    }

    /// <summary>
    /// The login button is visible exactly when no social network is current.
    /// </summary>
    public void RefreshFacebookButton() {
        Debug.Log("Refresh");
        if (_socialWorker.GetCurrentType() == SocialNetworkType.None) {
            FacebookButton.gameObject.SetActive(true);
            return;
        }

        FacebookButton.gameObject.SetActive(false);
    }

    /// <summary>
    /// Example: a front button with language A and inactive buttons B and C give the order [A, B,
    /// C].
    /// </summary>
    private void BuildLanguageOrder() {
        languageOrder = new LangType[UnactiveLanguageButtons.Length + 1];
        languageOrder[0] = LanguageButton.GetComponent<MenuGUILanguageButton>().Language;
        for (var i = 0; i < UnactiveLanguageButtons.Length; i++) {
            languageOrder[i + 1] = UnactiveLanguageButtons[i].GetComponent<MenuGUILanguageButton>().Language;
        }
    }

    /// <summary>
    /// Puts the current language on the front button and fills the inactive buttons with the other
    /// languages in languageOrder, skipping the current one. Example with order [A, B, C] and
    /// current B: i=0 takes A (pos becomes 1), then i=1 finds B at pos 1, skips to 2 and takes C.
    /// This relies on the current language appearing exactly once in languageOrder.
    /// </summary>
    private void RefreshLangIcons() {
        var frontButton = LanguageButton.GetComponent<MenuGUILanguageButton>();
        frontButton.Language = LangManager.CurrentLanguage;
        var pos = 0;
        for (var i = 0; i < UnactiveLanguageButtons.Length; i++) {
            if (languageOrder[pos] == LangManager.CurrentLanguage) {
                pos++;
            }

            var b = UnactiveLanguageButtons[i].GetComponent<MenuGUILanguageButton>();
            b.Language = languageOrder[pos];
            pos++;
        }
    }

    /// <summary>
    /// After logout the screen is unblocked, the login button returns and the localized texts
    /// refresh. RewardGroup is hidden here, whereas Start shows it for users who never logged in.
    /// </summary>
    private void OnLogoutFinished() {
        _windowsController.EnableShadow(false);
        Indicator.SetActive(false);

        FacebookButton.gameObject.SetActive(true);
        RefreshMenuWithLocalization();

        for (var i = 0; i < LocalizedTexts.Length; i++) {
            LocalizedTexts[i].UpdateText(null);
        }

        RewardGroup.SetActive(false);
    }

    /// <summary>
    /// Chooses the logout icon sprite for the current network; for any other type the icon is left
    /// unchanged.
    /// </summary>
    private void OnSettingPanelClick(tk2dUIItem obj) {
        if (_socialWorker.WasLoginedBefore()) {
            switch (_socialWorker.GetCurrentType()) {
                case SocialNetworkType.Facebook:
                    LogoutIcon.SetSprite("iconLogoutFB");
                    break;
                case SocialNetworkType.OK:
                    LogoutIcon.SetSprite("iconLogoutOK");
                    break;
                case SocialNetworkType.VK:
                    LogoutIcon.SetSprite("iconLogoutVK");
                    break;
            }
        }
    }

    private void ShowHelpWindow(tk2dUIItem obj) {
        AppController.GetInstance().WindowsController.ShowWindow(WindowType.Help);
    }

    /// <summary>
    /// In Russian the network icon is hidden and the login label sits at x 0. Otherwise the icon is
    /// shown and the label is moved to x 40. The z value stays at -1.5 in both cases.
    /// </summary>
    private void RefreshMenuWithLocalization() {
        if (LangManager.CurrentLanguage == LangType.RU) {
            FacebookIcon.SetActive(false);
            AuthButtonLabelTextTransform.localPosition = new Vector3(0, 0, -1.5f);
        }
        else {
            FacebookIcon.SetActive(true);
            AuthButtonLabelTextTransform.localPosition = new Vector3(40, 0, -1.5f);
        }
    }

    /// <summary>
    /// Skipped until Start has set _windowsController, and while any window is open, so the labels
    /// only change on the bare menu.
    /// </summary>
    private void RefreshLabels() {
        if (_windowsController != null) {
            if (_windowsController.WindowsCount() == 0) {
                livesCount.Text = UserDataHolder.GetLives().ToString();
                livesCount.Commit();
                candiesCount.Text = UserDataHolder.GetCoins().ToString();
                candiesCount.Commit();

                // Splits the seconds until the next life into minutes and seconds. For example,
                // 125.7 gives 2 minutes and (int)(125.7 - 120) = 5 seconds, shown as 2:05.
                var liveMinutes = (int)(UserDataHolder.GetNextLiveTimeSpan() / 60f);
                var liveSeconds = (int)(UserDataHolder.GetNextLiveTimeSpan() - (liveMinutes * 60));

                // With three seconds or less left and fewer than 5 lives, the lives are
                // recalculated.
                if (liveSeconds <= 3 && liveMinutes <= 0 && UserDataHolder.GetLives() < 5) {
                    // может быть такой случай, что при изменении информации пользователя были сброшены жизни
                    Debug.Log("lives calc");
                    UserDataHolder.CalcualteLives();
                }

                var liveSecondsString = liveSeconds.ToString();

                // At 5 or more lives the timer shows --:--. Below that, the seconds are
                // zero-padded to two digits, so 7 becomes 07.
                if (UserDataHolder.GetLives() < 5) {
                    if (liveSecondsString.Length == 1) {
                        liveSecondsString = "0" + liveSecondsString;
                    }

                    livesTimer.Text = liveMinutes + ":" + liveSecondsString;
                }
                else {
                    livesTimer.Text = "--:--";
                }

                livesTimer.Commit();
            }
        }
    }

    private void Update() {
        // Escape opens the exit window only when no other window is open.
        if (Input.GetKeyDown(KeyCode.Escape)) {
            if (_windowsController.WindowsCount() == 0) {
                _windowsController.ShowWindow(WindowType.GameExit);
            }
        }

        _timer += Time.deltaTime;
        // The timer is reset to 0 instead of having 1 subtracted, so refreshes come slightly more
        // than a second apart.
        if (_timer > 1) {
            _timer = 0;
            RefreshLabels();
        }
    }

    /// <summary>
    /// The level is recalculated before it is read, so it matches the current experience. The
    /// percentage is used directly as the ClipRect width, so it is expected as a 0 to 1 fraction.
    /// </summary>
    private void RefreshPlayerLabels() {
        PlayerExpLabel.Text = UserDataHolder.GetPlayerExp().ToString();
        PlayerExpLabel.Commit();

        UserDataHolder.RecalcPlayerLevel();
        PlayerLevelLabel.Text = UserDataHolder.GetPlayerLevel().ToString();
        PlayerLevelLabel.Commit();

        var perToCurrentLevel = UserDataHolder.GetPercentageOfCurrentLevel();
        PlayerBarProgress.ClipRect = new Rect(0, 0, perToCurrentLevel, 1);
    }
}
