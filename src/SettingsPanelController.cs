    /*
     * Slide-out settings panel with music and sound toggles. Update moves the panel toward y 200
     * when MenuGuiController.isShowSettings is set, and toward y 35 otherwise, at 650 units per
     * second. The settings button and the exit button both toggle the panel through
     * MenuGuiController, and each toggle redraws the buttons. Button sprites follow the saved
     * options, and the colliders and the shadow are on only while the panel is shown.
     */
    using UnityEngine;

    public class SettingsPanelController : MonoBehaviour
    {
        private const string ACTIVE = "active";

        public tk2dUIItem SettingsButton;
        public tk2dUIItem MusicButton;
        public tk2dUIItem SoundButton;
        public tk2dUIItem ExitButton;

        public MenuGUIController MenuGuiController;
        public GameObject Shadow;

        void Start()
        {
            RefreshGraphics();
        }


        private void OnEnable()
        {
            MusicButton.OnClickUIItem += OnMusicButtonPressed;
            SoundButton.OnClickUIItem += OnSoundButtonPressed;
            ExitButton.OnClickUIItem += OnExitButtonPressed;
            // The settings button is wired to the same handler as the exit button, so both toggle
            // the panel.
            SettingsButton.OnClickUIItem += OnExitButtonPressed;
        }

        private void OnDisable()
        {
            MusicButton.OnClickUIItem -= OnMusicButtonPressed;
            SoundButton.OnClickUIItem -= OnSoundButtonPressed;
            ExitButton.OnClickUIItem -= OnExitButtonPressed;
            SettingsButton.OnClickUIItem -= OnExitButtonPressed;
        }

        private void OnSettingsButtonPressed(tk2dUIItem obj)
        {
            if (Application.loadedLevelName == AppController.MENU_SCENE_NAME)
            {
                (AppController.GetInstance().WindowsController.ShowWindow(WindowType.Settings) as SettingsWindow).Init();
            }
        }

        void Update()
        {
            if (MenuGuiController.isShowSettings)
            {
                // MoveTowards stops at the target, so the panel settles there without
                // overshooting. At 650 units per second the 165-unit trip takes about a quarter of
                // a second.
                transform.localPosition = Vector3.MoveTowards(transform.localPosition, new Vector3(0, 200f, -2f), Time.deltaTime * 650);
            }
            else
            {
                transform.localPosition = Vector3.MoveTowards(transform.localPosition, new Vector3(0, 35f, -2f), Time.deltaTime * 650);
            }
        }


        private void OnMusicButtonPressed(tk2dUIItem obj)
        {
            // Flips and saves the option before redrawing, so the sprite matches the stored value.
            UserDataHolder.Options.Music = !UserDataHolder.Options.Music;
            UserDataHolder.SaveOptions();
            // Music needs AppController to start or stop the tracks at once; sound has no such
            // call and only changes the saved option.
            AppController.GetInstance().ReportMusicSettingsChanges();
            RefreshGraphics();
        }

        private void OnSoundButtonPressed(tk2dUIItem obj)
        {
            UserDataHolder.Options.Sound = !UserDataHolder.Options.Sound;
            UserDataHolder.SaveOptions();
            RefreshGraphics();
        }


        private void RefreshGraphics()
        {

            if (UserDataHolder.Options.Music)
            {
                MusicButton.GetComponentInChildren<tk2dSprite>().SetSprite("btnMusicOn");
            }
            else
            {
                MusicButton.GetComponentInChildren<tk2dSprite>().SetSprite("btnMusicOff");
            }

            if (UserDataHolder.Options.Sound)
            {
                SoundButton.GetComponentInChildren<tk2dSprite>().SetSprite("btnSoundOn");
            }
            else
            {
                SoundButton.GetComponentInChildren<tk2dSprite>().SetSprite("btnSoundOff");
            }

            // Disabled colliders keep the buttons of the hidden panel from taking taps.
            if (MenuGuiController.isShowSettings)
            {
                MusicButton.GetComponent<BoxCollider>().enabled = true;
                SoundButton.GetComponent<BoxCollider>().enabled = true;
                ExitButton.GetComponent<BoxCollider>().enabled = true;
            }
            else
            {
                MusicButton.GetComponent<BoxCollider>().enabled = false;
                SoundButton.GetComponent<BoxCollider>().enabled = false;
                ExitButton.GetComponent<BoxCollider>().enabled = false;
            }

            Shadow.gameObject.SetActive(MenuGuiController.isShowSettings);
        }

        private void OnExitButtonPressed(tk2dUIItem obj)
        {
            // The flag is toggled first, so RefreshGraphics reads the new state.
            MenuGuiController.ToogleSettingsPanel();
            RefreshGraphics();
        }
    }
