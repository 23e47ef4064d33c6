/*
 * Persistent app root that boots the game, holds the current level position, and routes level,
 * scene, music, analytics and notification work. Start registers the single instance, keeps it
 * across scene loads and sets up analytics, options and language. It then runs the Loading
 * coroutine, which a frame later builds the level loader, loads user data and ads, and opens the
 * menu scene. Pausing schedules local reminders, and resuming refreshes data, cancels them and
 * raises OnApplicationUnpause. Update ticks the user timers about once a second.
 */
using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class AppController : MonoBehaviour
{
    public const string MAP_SCENE_NAME = "map";
    public const string GAME_SCENE_NAME = "game";
    public const string MENU_SCENE_NAME = "menu";
    public const string FISH_SCENE_NAME = "seafriends";

    private LevelLoader _levelLoader;
    private static AppController _instance;

    /// <summary>
    /// currentSeason, currentLevel and currentLevelVersion choose what LoadCurrentLevel returns and
    /// feed the level numbering methods.
    /// </summary>
    public int currentLevel;
    public int currentSeason;
    public int currentTry;

    public LevelType currentLevelVersion;

    public WindowsController WindowsController;
    public SocialWorker SocialWorker;
    public PaymentController PaymentController;
    public Action OnApplicationUnpause;
    public AvatarLoader AvatarLoader;

    public GameObject LoadingIndicator;

    public AudioSource TitleMusic;
    public AudioSource GameMusic;
    public AnalyticsSender AnalyticsSender;

    public SuperUserDetector SuperUserDetector;


    void Start()
    {

        // Set before any other step in Start, so GetInstance returns this object for everything
        // Start triggers.
        _instance = this;
        // Keeps this object and the references it holds alive across the scene loads it starts.
        DontDestroyOnLoad(gameObject);

        AnalyticsSender.Init();

        AnalyticsSender.SetSuperUser(SuperUserDetector.IsSuperUser());

        SendStartEvent("run", "1.1");

        UserDataHolder.LoadOptions();


        PostWallPictures.Init();
        LangManager.LoadData();
        // The language comes from the saved options, so the options must be loaded before this
        // call.
        LangManager.ChangeLanguage(UserDataHolder.Options.Language);


        SendStartEvent("system-language", "1.2");

        StartCoroutine(Loading());





        if (Application.platform == RuntimePlatform.IPhonePlayer)
        {
            Application.targetFrameRate = 60;
        }


        // Devices reporting under 300 MB of memory get the 1x tk2d asset platform; all others get
        // 2x.
        if (SystemInfo.systemMemorySize < 300)
        {
            tk2dSystem.CurrentPlatform = "1x";


        }
        else
        {
            tk2dSystem.CurrentPlatform = "2x";

        }

        LocalNotificationManager.Init();

        Screen.sleepTimeout = SleepTimeout.NeverSleep;
    }

    void SendStartEvent(string evName, string eventId)
    {
        AnalyticsEvent ev = new AnalyticsEvent();
        ev.event_name = evName;
        ev.event_category = "system";
        ev.screen = "loading";

        ev.event_id = eventId;
        AnalyticsSender.SendEvent(ev);
    }
    public static AppController GetInstance()
    {
        return _instance;
    }


    public LevelFieldData LoadLevel(int seasonIndex, int levelIndex, LevelType type)
    {
        // _levelLoader is assigned only in Loading, one frame after Start, so level loads must
        // wait until Loading has run.
        return _levelLoader.GetLevel(seasonIndex, levelIndex, type);
    }
    public LevelFieldData GetCandyBoomLevel()
    {
        return _levelLoader.GetCandyBoomLevel();
    }

    public LevelFieldData LoadCurrentLevel()
    {

        return _levelLoader.GetLevel(currentSeason, currentLevel, currentLevelVersion);
    }



    void OnApplicationPause(bool isPaused)
    {
        LocalNotificationManager.PushwooshStart();

        // Nothing here runs while the preloader scene is loaded.
        if (Application.loadedLevelName != "preloader")
        {

            // Resume: refresh data that depends on elapsed time, notify listeners, then cancel
            // pending local notifications.
            if (!isPaused)
            {
                UserDataHolder.RefreshDataAfterUnpause();
                ViralController.RefreshDataAfterUnpause();
                FireOnApplicaitonPauseEvent();
                LocalNotificationManager.CancelAllNotifications();

            }
            else
            {

                // Pause: schedule the lives and reminder notifications.
                AddNotifiactions();

            }
            SendPauseData(isPaused);
        }
    }
    /// <summary>
    /// Schedules up to two local notifications on pause: one for when lives are fully restored, and
    /// a general reminder about a day later. The lives push is skipped when the last one recorded
    /// is under 24 hours old and more seconds than its delay (prevSpan) have passed since then;
    /// otherwise push stays true. Each notification is sent only if its fire time falls between
    /// 09:00 and 20:59 local time.
    /// </summary>
    void AddNotifiactions()
    {
        string lastScheduled = PlayerPrefs.GetString("LastNotification");
        int prevSpan = PlayerPrefs.GetInt("prevSpan");
        bool push = true;

        if ((!string.IsNullOrEmpty(lastScheduled)) && (prevSpan > 0))
        {

            // Parses the custom format written below; both sides use the invariant culture, so the
            // device's own date and time separators do not matter.
            DateTime now = DateTime.Parse(lastScheduled, System.Globalization.CultureInfo.InvariantCulture);
            TimeSpan timeSpan = DateTime.Now - now;

            if (timeSpan.TotalHours < 24)
            {
                if (timeSpan.TotalSeconds > prevSpan)
                {
                    push = false;

                }
                else
                {
                    Debug.Log("time for push not passed");
                }
            }

        }

        // Stays -1 when no lives push is worked out, so the reminder below then fires exactly 24
        // hours out.
        int pushLives = -1;

        if (push)
        {
            Debug.Log("dont have push in 24 h");

            if (UserDataHolder.GetLives() < 5)
            {


                // Seconds until lives are restored, truncated to whole seconds; only positive
                // values lead to a notification.
                pushLives = (int)UserDataHolder.GetLiveTimeSpan();
                if (pushLives > 0)
                {
                    DateTime time = DateTime.Now.AddSeconds(pushLives);
                    if ((time.Hour >= 9) && (time.Hour < 21))
                    {
                        string title = "CandyBoom";
                        string message = "Bingo! All lives are restored, come back and play!";
                        LocalNotificationManager.SendOnShotNotification(pushLives, title, message);
                        // Records when this push was scheduled and with what delay, for the
                        // 24-hour check above.
                        PlayerPrefs.SetString("LastNotification", System.DateTime.Now.ToString("yyyy.MM.dd HH:mm:ss", System.Globalization.CultureInfo.InvariantCulture));
                        PlayerPrefs.SetInt("prevSpan", pushLives);
                    }
                    else
                    {
                        Debug.Log("notifiaction  lives late time");
                    }
                }

            }
        }
        else
        {
            Debug.Log("have lives notification in 24 h");

        }
        // Reminder delay: one day, pushed back by the lives delay when that delay is positive.
        // Example: pushLives 1800 gives 86400 + 1800 = 88200 seconds. The lives delay is added
        // even when the lives push fell outside the allowed hours and was not sent.
        int infoPush = (60 * 60 * 24);

        if (pushLives > 0)
        {
            infoPush += pushLives;
        }

        DateTime reminderTime = DateTime.Now.AddSeconds(infoPush);
        if ((reminderTime.Hour >= 9) && (reminderTime.Hour < 21))
        {
            string title = "CandyBoom";
            // Range with ints excludes the upper bound, so messageIndex is 0..3 and every case is
            // reachable.
            int messageIndex = UnityEngine.Random.Range(0, 4);
            string message = "Break the record! Do your best now! Play the game!";
            switch (messageIndex)
            {
                case 0:
                    message = "Break the record! Do your best now! Play the game!";
                    break;
                case 1:
                    message = "Play Candy Boom! Relax and have fun!";
                    break;
                case 2:
                    message = "Compete with your friends! Let's find out who's the best! Play now!";
                    break;
                case 3:
                    message = "Candy Boom is waiting for you! Come back to the game!";
                    break;
                default:
                    break;
            }
            LocalNotificationManager.SendOnShotNotification(infoPush, title, message);
        }
        else
        {
            Debug.Log("notifiaction info late time");
        }
    }
    void SendPauseData(bool isPaused)
    {
        AnalyticsEvent ev = new AnalyticsEvent();

        if (isPaused)
        {
            ev.event_name = "app deactivate";
            ev.event_id = "10.16";
        }
        else
        {
            ev.event_name = "app activate";
            ev.event_id = "10.15";
        }
        ev.event_category = "system";
        ev.screen = "system";


        AnalyticsSender.SendEvent(ev);
    }
    /// <summary>
    /// Returns the frame delta capped at 0.066 s, so one long frame cannot advance time-based logic
    /// by more than that. Example: a 0.1 s frame yields 0.066, and a 0.02 s frame stays 0.02.
    /// </summary>
    public float GetClapedDeltaTime()
    {

        if (Time.deltaTime < 0.066f)
        {
            return Time.deltaTime;
        }
        else
        {
            return 0.066f;
        }
    }

    IEnumerator Loading()
    {
        // Waits one frame before the heavier setup and the menu scene load.
        yield return null;

        _levelLoader = new LevelLoader();

        SocialWorker.Init();

        UserDataHolder.LoadUserData();
        ViralController.Init();
        AdHelper.Init();

        // The menu scene is requested only after the setup calls above have returned.
        Application.LoadLevel(MENU_SCENE_NAME);

    }

    /// <summary>
    /// Flat zero-based level index across seasons. Example: season 2, level 3 gives 2 *
    /// MAX_LEVEL_IN_SEASON + 3.
    /// </summary>
    public int GetCurrentLevelEnumeration()
    {
        return currentSeason * Constants.MAX_LEVEL_IN_SEASON + currentLevel;
    }

    /// <summary>
    /// One-based number shown to the player. Bonus levels are numbered by currentLevel alone, and
    /// regular ones by the flat index.
    /// </summary>
    public int GetCurrentReadableLevelNubmer()
    {
        if (currentLevelVersion == LevelType.Bonus)
        {
            return currentLevel + 1;
        }
        return GetCurrentLevelEnumeration() + 1;
    }

    private void FireOnApplicaitonPauseEvent()
    {
        if (OnApplicationUnpause != null)
        {
            OnApplicationUnpause();
        }
    }

    /// <summary>
    /// Runs after every scene load: hides the indicator shown by LoadSceneAsync, lets
    /// WindowsController react, and switches the background music for the new scene.
    /// </summary>
    private void OnLevelWasLoaded(int i)
    {
        LoadingIndicator.SetActive(false);

        if (WindowsController != null)
        {
            WindowsController.OnSceneChanged();
        }
        PlayBackroundMusic();
    }




    /// <summary>
    /// Plays game music only in the game scene and title music everywhere else, stopping the other
    /// track. Does nothing when music is off.
    /// </summary>
    private void PlayBackroundMusic()
    {
        if (UserDataHolder.Options.Music)
        {
            if (Application.loadedLevelName == GAME_SCENE_NAME)
            {

                if (!GameMusic.isPlaying)
                {
                    GameMusic.Play();
                }

                if (TitleMusic.isPlaying)
                {
                    TitleMusic.Stop();
                }
            }
            else
            {
                if (!TitleMusic.isPlaying)
                {
                    TitleMusic.Play();
                }

                if (GameMusic.isPlaying)
                {
                    GameMusic.Stop();
                }
            }
        }
    }

    private void StopBackgroundMusic()
    {
        if (GameMusic.isPlaying)
        {
            GameMusic.Stop();
        }
        if (TitleMusic.isPlaying)
        {
            TitleMusic.Stop();
        }
    }




    /// <summary>
    /// Records the battle and the ad session before the game scene starts loading.
    /// </summary>
    public void StartBattle()
    {
        UserDataHolder.StartBattle();
        AdHelper.ReportSessionStarted();
        LoadSceneAsync(GAME_SCENE_NAME);
    }


    /// <summary>
    /// Shows the loading indicator, which OnLevelWasLoaded hides once the new scene is in.
    /// </summary>
    public void LoadSceneAsync(string sceneName)
    {
        LoadingIndicator.SetActive(true);
        StartCoroutine(LoadScene(sceneName));
    }


    IEnumerator LoadScene(string sceneName)
    {

        yield return Application.LoadLevelAsync(sceneName);
    }

    public void ReportMusicSettingsChanges()
    {
        if (UserDataHolder.Options.Music)
        {
            PlayBackroundMusic();
        }
        else
        {
            StopBackgroundMusic();
        }
    }

    public static AnalyticsSender GetAnalyticsSender()
    {
        return _instance.AnalyticsSender;
    }

    /// <summary>
    /// Calls UserDataHolder.IncreaseTimers roughly once a second. The frame that finds 1 s reached
    /// makes the call and resets the timer to 0 instead of adding its delta, so spare time is
    /// dropped and each tick takes slightly over a second.
    /// </summary>
    void Update()
    {
        if (_timer < 1)
        {
            _timer += Time.deltaTime;
        }
        else
        {
            _timer = 0;
            UserDataHolder.IncreaseTimers();
        }
    }

    private float _timer = 0;

}
