/*
 * Runs the settings panel. It toggles the music and sound options, which are saved through
 * UserDataHolder, and shows the current social login state: profile name, avatar, network icon and
 * the exit button. It also lets the player log in to a network and then open the game's page
 * there. OnEnable must run before any handler, because it caches the menu controller and the
 * SocialWorker, wires the click handlers and the avatar event, and then calls RefreshGraphics.
 * RefreshGraphics picks the button layout for the current language, and RefreshIsAuthed redraws
 * everything that depends on login. Logins go through AuthBy, which locks the buttons and shows
 * the menu indicator until the SocialWorker answers; OnLoginFinished and OnLogoutFinished undo
 * that and redraw.
 */
using System.Collections;
using UnityEngine;

using IntegrationData;

public class SettingsWindow : BaseWindow
{
    public tk2dUIItem CloseButton;

    public TextMeshController EnterCommunityMesh;
    public tk2dUIItem ExitButton;

    public TextMeshController ExitSocialMesh;

    public tk2dUIItem FBBigButton;

    public tk2dUIItem FBButton;

    public tk2dUIItem MusicButton;

    public GameObject MusicLine;

    public tk2dUIItem OKButton;

    public GameObject SocialAvatar;

    public tk2dUIItem SocialIcon;

    public tk2dUIItem SocialProfile;

    public TextMeshController SocialProfileMesh;

    public tk2dUIItem SoundButton;

    public GameObject SoundLine;

    public tk2dUIItem VKButton;

    private const int EnterCommuntyYAuthed = 40;

    private const int EnterCommuntyYNoAuthed = 88;

    private const string OK_GAME_LINK = "http://ok.ru/YOUR_OK_GROUP";

    private const string FB_GAME_LINK = "https://www.facebook.com/YOUR_FACEBOOK_PAGE";

    /// <summary>
    /// Set in OnEnable by a scene search. It provides the shared busy Indicator and the Facebook
    /// button that is refreshed after every login or logout handled here.
    /// </summary>
    private MenuGUIController _menuGuiController;

    /// <summary>
    /// Taken from AppController in OnEnable. Every login, logout, network-type and profile query in
    /// this window goes through it.
    /// </summary>
    private SocialWorker _socialWorker;

    public void Init()
    {
        RefreshButton();
    }

    private void RefreshButton()
    {
    }

    private void OnEnable()
    {
        // Both fields are set before RefreshGraphics at the end of this method, which dereferences
        // _socialWorker.
        _menuGuiController = FindObjectOfType<MenuGUIController>();
        _socialWorker = AppController.GetInstance().SocialWorker;
        CloseButton.OnClickUIItem += OnCloseButtonClick;
        MusicButton.OnClickUIItem += OnMusicButtonPressed;
        SoundButton.OnClickUIItem += OnSoundButtonPressed;
        ExitButton.OnClickUIItem += OnExitButtonPressed;
        FBButton.OnClickUIItem += OnFacebookButtonPressed;
        FBBigButton.OnClickUIItem += OnFacebookButtonPressed;
        OKButton.OnClickUIItem += OnOKButtonPressed;
        VKButton.OnClickUIItem += OnVKButtonPressed;
        // The avatar requested in RefreshIsAuthed arrives later through this event and is shown by
        // OnUserAvatarLoaded.
        AppController.GetInstance().AvatarLoader.OnAvatarLoaded += OnUserAvatarLoaded;
        // Runs on every enable, so the panel matches the saved options and the current login each
        // time it opens.
        RefreshGraphics();
    }

    private void OnDisable()
    {
        // Mirrors OnEnable handler for handler. Without these removals, the next enable would add
        // a second subscription and a single click would run its handler twice.
        CloseButton.OnClickUIItem -= OnCloseButtonClick;
        MusicButton.OnClickUIItem -= OnMusicButtonPressed;
        SoundButton.OnClickUIItem -= OnSoundButtonPressed;
        ExitButton.OnClickUIItem -= OnExitButtonPressed;
        FBButton.OnClickUIItem -= OnFacebookButtonPressed;
        FBBigButton.OnClickUIItem -= OnFacebookButtonPressed;
        OKButton.OnClickUIItem -= OnOKButtonPressed;
        VKButton.OnClickUIItem -= OnVKButtonPressed;
        AppController.GetInstance().AvatarLoader.OnAvatarLoaded -= OnUserAvatarLoaded;
    }

    private void OnCloseButtonClick(tk2dUIItem obj)
    {
        OnWindowClose();
    }

    private void OnMusicButtonPressed(tk2dUIItem obj)
    {
        // The flipped option is saved at once, so it persists even if the window is closed without
        // any further action.
        UserDataHolder.Options.Music = !UserDataHolder.Options.Music;
        UserDataHolder.SaveOptions();
        // Only the music toggle notifies AppController; the sound toggle just saves.
        AppController.GetInstance().ReportMusicSettingsChanges();
        // Through RefreshIsAuthed this shows MusicLine while music is off. For example, Music
        // becoming false activates MusicLine.
        RefreshGraphics();
    }

    private void OnSoundButtonPressed(tk2dUIItem obj)
    {
        UserDataHolder.Options.Sound = !UserDataHolder.Options.Sound;
        UserDataHolder.SaveOptions();
        RefreshGraphics();
    }

    private void OnExitButtonPressed(tk2dUIItem obj)
    {
        // Logout is requested only when an earlier login is recorded. The panel is redrawn at
        // once, and again from OnLogoutFinished when the logout callback runs.
        if (_socialWorker.WasLoginedBefore())
        {
            _socialWorker.Logout(OnLogoutFinished);
        }
        RefreshIsAuthed();
        _menuGuiController.RefreshFacebookButton();
    }

    private void RefreshGraphics()
    {
        // Only RU and EN have layouts. RU shows the three small network buttons, EN shows only the
        // big Facebook button, and any other language leaves the buttons' visibility as it was.
        switch (LangManager.CurrentLanguage)
        {
            case LangType.RU:
                SetRussianStyle();
                break;
            case LangType.EN:
                SetEnglishStyle();
                break;
        }
        RefreshIsAuthed();
    }

    private void SetEnglishStyle()
    {
        OKButton.gameObject.SetActive(false);
        FBButton.gameObject.SetActive(false);
        VKButton.gameObject.SetActive(false);
        FBBigButton.gameObject.SetActive(true);
    }

    private void SetRussianStyle()
    {
        OKButton.gameObject.SetActive(true);
        FBButton.gameObject.SetActive(true);
        VKButton.gameObject.SetActive(true);
        FBBigButton.gameObject.SetActive(false);
    }

    private void RefreshIsAuthed()
    {
        // The profile is fetched before the branch. It can be null while logged in; then the name
        // and avatar keep their previous content, but the rest of the logged-in layout is still
        // applied.
        var profile = _socialWorker.GetCurrentSocialProfile();
        if (_socialWorker.WasLoginedBefore())
        {
            if (profile != null)
            {
                SocialProfileMesh.Text = profile.Name;
                SocialProfileMesh.Commit();
                AppController.GetInstance().AvatarLoader.LoadAvatar(profile.PictureUrl, profile.Uid, true);
            }
            SocialProfile.gameObject.SetActive(true);
            // When logged in, the community label sits at y 40 instead of 88 to make room for the
            // profile row. The exit button gets its active sprite and an enabled collider so it
            // can be clicked.
            EnterCommunityMesh.transform.localPosition = new Vector3(0f, 40f, -12f);
            ExitButton.GetComponentInChildren<tk2dSprite>().SetSprite("exit_active");
            ExitButton.GetComponent<BoxCollider>().enabled = true;
            ExitSocialMesh.transform.localPosition = new Vector3(-18f, 0f, -1f);
            ExitSocialMesh.EffectColor = new Color(0.1f, 0.33f, 0.54f);
            ExitSocialMesh.RefreshEffect();
            SocialIcon.gameObject.SetActive(true);
            // "Vk_logo" is the default, so any network type not listed in the switch also shows
            // this icon.
            var icon = "Vk_logo";
            switch (_socialWorker.GetCurrentType())
            {
                case SocialNetworkType.Facebook:
                    icon = "Fb_icon";
                    break;
                case SocialNetworkType.OK:
                    icon = "OK_Logo";
                    break;
                case SocialNetworkType.VK:
                    icon = "Vk_logo";
                    break;
            }
            SocialIcon.GetComponentInChildren<tk2dSprite>().SetSprite(icon);
        }
        else
        {
            // When logged out, the exit collider is disabled, so OnExitButtonPressed cannot be
            // reached by a click; the exit label is greyed and recentred.
            SocialProfile.gameObject.SetActive(false);
            EnterCommunityMesh.transform.localPosition = new Vector3(0f, 88f, -12f);
            ExitButton.GetComponentInChildren<tk2dSprite>().SetSprite("exit_inactive");
            ExitButton.GetComponent<BoxCollider>().enabled = false;
            ExitSocialMesh.EffectColor = new Color(0.5f, 0.5f, 0.5f);
            ExitSocialMesh.RefreshEffect();
            ExitSocialMesh.transform.localPosition = new Vector3(0f, 0f, -1f);
            SocialIcon.gameObject.SetActive(false);
        }
        // Each line is shown while its option is off, for example Sound false makes SoundLine
        // active.
        MusicLine.SetActive(!UserDataHolder.Options.Music);
        SoundLine.SetActive(!UserDataHolder.Options.Sound);
    }

    private void OnFacebookButtonPressed(tk2dUIItem obj)
    {
        // Without internet, only the no-internet message is shown and nothing else happens.
        if (_socialWorker.IsInternet())
        {
            // After 8 seconds this calls OnLogoutFinished. If the indicator is still up by then,
            // that hides it and re-enables the buttons even though the login callback has not
            // returned.
            StartCoroutine(StartLogoutTimeout(8));
            var socType = _socialWorker.GetCurrentType();
            // When already logged in to Facebook, the page opens directly. Otherwise AuthBy logs
            // in first and opens the page only after a successful login.
            if (Integration.IsLogined() && socType == SocialNetworkType.Facebook)
            {
                Application.OpenURL(FB_GAME_LINK);
            }
            else
            {
                AuthBy(SocialNetworkType.Facebook, delegate { Application.OpenURL(FB_GAME_LINK); });
            }
        }
        else
        {
            _socialWorker.ShowNoInternetMessage();
        }
    }

    private void OnOKButtonPressed(tk2dUIItem obj)
    {
        if (_socialWorker.IsInternet())
        {
            var socType = _socialWorker.GetCurrentType();
            // Same flow as the Facebook button, but with no timeout coroutine, so the panel stays
            // locked until the login callback arrives.
            if (Integration.IsLogined() && socType == SocialNetworkType.OK)
            {
                Application.OpenURL(OK_GAME_LINK);
            }
            else
            {
                AuthBy(SocialNetworkType.OK, delegate { Application.OpenURL(OK_GAME_LINK); });
            }
        }
        else
        {
            _socialWorker.ShowNoInternetMessage();
        }
    }

    private void OnVKButtonPressed(tk2dUIItem obj)
    {
    }

    private void AuthBy(SocialNetworkType type, System.Action callback)
    {
        // Buttons are locked before Login is called, so no second request can start while one is
        // pending. ExitButton is not part of this set.
        DisableAllButtons();
        if (Integration.IsLogined())
        {
            // The profile row of the existing session is hidden while the login to another network
            // is pending.
            SocialProfile.gameObject.SetActive(false);
        }
        _socialWorker.Login(type, delegate(LoginResponse response)
                                      {
                                          OnLoginFinished(response);
                                          // A Code above zero counts as success. OnLoginFinished
                                          // runs first, so buttons and indicator are restored
                                          // before the follow-up action, and RefreshIsAuthed runs
                                          // once more after the callback.
                                          if (callback != null && response.Code > 0)
                                          {
                                              callback();
                                          }
                                          RefreshIsAuthed();
                                      });
        _menuGuiController.Indicator.SetActive(true);
    }

    private void OnLoginFinished(LoginResponse response)
    {
        Debug.Log("On Login Finished");
        _menuGuiController.Indicator.SetActive(false);
        RefreshIsAuthed();
        _menuGuiController.RefreshFacebookButton();
        EnableAllButtons();
    }

    private void OnLogoutFinished()
    {
        // The indicator doubles as a "request pending" flag, so the unlock steps run only while it
        // is visible. A timeout firing after the login has already finished does nothing except
        // redraw.
        if (_menuGuiController.Indicator.activeSelf)
        {
            Debug.Log("On Logout Finished");
            _menuGuiController.Indicator.SetActive(false);
            SocialAvatar.SetActive(false);
            EnableAllButtons();
        }
        RefreshIsAuthed();
        _menuGuiController.RefreshFacebookButton();
    }

    private IEnumerator StartLogoutTimeout(int seconds)
    {
        yield return new WaitForSeconds(seconds);
        OnLogoutFinished();
    }

    private void OnUserAvatarLoaded(LoadedAvatarData data)
    {
        // The object is activated before its material gets the loaded texture.
        SocialAvatar.SetActive(true);
        SocialAvatar.renderer.material.mainTexture = data.Texture;
    }

    /// <summary>
    /// Covers seven buttons; ExitButton's collider is governed only by RefreshIsAuthed.
    /// </summary>
    private void DisableAllButtons()
    {
        VKButton.GetComponent<BoxCollider>().enabled = false;
        OKButton.GetComponent<BoxCollider>().enabled = false;
        FBButton.GetComponent<BoxCollider>().enabled = false;
        FBBigButton.GetComponent<BoxCollider>().enabled = false;
        CloseButton.GetComponent<BoxCollider>().enabled = false;
        MusicButton.GetComponent<BoxCollider>().enabled = false;
        SoundButton.GetComponent<BoxCollider>().enabled = false;
    }

    private void EnableAllButtons()
    {
        VKButton.GetComponent<BoxCollider>().enabled = true;
        OKButton.GetComponent<BoxCollider>().enabled = true;
        FBButton.GetComponent<BoxCollider>().enabled = true;
        FBBigButton.GetComponent<BoxCollider>().enabled = true;
        CloseButton.GetComponent<BoxCollider>().enabled = true;
        MusicButton.GetComponent<BoxCollider>().enabled = true;
        SoundButton.GetComponent<BoxCollider>().enabled = true;
    }
}
