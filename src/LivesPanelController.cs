    /*
     * Draws the lives panel and refreshes it from UserDataHolder once per second. In unlimited
     * mode it shows a countdown of the remaining unlimited time. Otherwise it shows one bubble per
     * life and, while below MAX_LIVES, an mm:ss countdown to the next life. Each refresh also
     * advances the user-data timer when lives are below the maximum or unlimited mode is on. It
     * plays a sound when the shown count rises and shows the plus buttons only at zero lives. With
     * FakeInfo set, the shown count comes from the fake lives value until TaskController reports a
     * lost level.
     */
    using System;
    using UnityEngine;

    public class LivesPanelController : MonoBehaviour
    {
        private float _timer = 0;
        public GameObject[] Bubbles;
        public GameObject[] Pluses;
        public TextMesh TimerText;
        public bool FakeInfo;
        public GameObject BubblesGroup;
        public TextMeshController UnlimitedText;

        public AudioClip RestoreLifeClip;

        /// <summary>
        /// Count shown at the previous refresh, used to detect a gain.
        /// </summary>
        private int _prevLives;

        public TaskController TaskController;

        void Start()
        {
            if (FakeInfo)
            {
                UserDataHolder.CalcualteLives();
            }

            UserDataHolder.CalcualteTimeOffer();
            _prevLives = GetLivesData();
            RefreshGraphics();
        }

        private void OnEnable()
        {
            if (TaskController != null)
            {
                TaskController.OnLevelLoose += OnLevelLoose;
            }
        }

        private void OnDisable()
        {
            if (TaskController != null)
            {
                TaskController.OnLevelLoose -= OnLevelLoose;
            }
        }

        private void OnLevelLoose()
        {
            FakeInfo = false;
            RefreshLives();
        }

        private void RefreshTimer()
        {
            // Once the timer passes LIVE_RESTORE_TIME, lives are recalculated before the countdown
            // is drawn.
            if (UserDataHolder.GetTimer() > Constants.LIVE_RESTORE_TIME)
            {
                UserDataHolder.CalcualteLives();
            }

            BubblesGroup.SetActive(true);
            UnlimitedText.gameObject.SetActive(false);
            // (int)rest binds before the division, so whole seconds are split into minutes and
            // seconds. Example: rest 125.7 gives 2 and 5, shown as 02:05. At full lives the text
            // is empty.
            float rest = Constants.LIVE_RESTORE_TIME - UserDataHolder.GetTimer();
            int min = (int)rest / 60;
            int sec = (int)rest % 60;
            string resultString = string.Empty;

            if (GetLivesData() < Constants.MAX_LIVES)
            {
                resultString = string.Format("{0}:{1}", min.ToString("D2"), sec.ToString("D2"));
            }

            TimerText.text = resultString;
        }

        private void RefreshTimerUnlimited()
        {
            if (UserDataHolder.GetUnlimitedTime() > Constants.UNLIMITED_TIME)
            {
                UserDataHolder.CalcualteLives();
            }

            BubblesGroup.SetActive(false);
            UnlimitedText.gameObject.SetActive(true);

            UnlimitedText.Text = LangManager.GetText(LangElement.UnlimLabel);
            UnlimitedText.Commit();

            // Example: rest 90000 seconds is 1 day 1 hour, so days is 2 and the localized day
            // label is shown. With rest 3700, days is 1 and the text reads 01:01:40.
            int rest = Constants.UNLIMITED_TIME - UserDataHolder.GetUnlimitedTime();

            TimeSpan t = new TimeSpan(0, 0, rest);


            int min = t.Minutes;
            int sec = t.Seconds;
            int hours = t.Hours;
            int days = t.Days + 1;


            string resultString = string.Empty;

            if (days > 1)
            {
                // Only the part after the first '|' of the localized text is used as the label, so
                // that text needs a '|'.
                string format = LangManager.GetText(LangElement.UnlimDays);
                string[] words = format.Split('|');
                resultString = string.Format("{0} " + words[1], days.ToString("D1"));
            }
            else
            {

                resultString = string.Format("{0}:{1}:{2}", hours.ToString("D2"), min.ToString("D2"), sec.ToString("D2"));
            }

            TimerText.text = resultString;
        }

        private void RefreshLives()
        {
            for (int i = 0; i < Bubbles.Length; i++)
            {
                if (GetLivesData() > i)
                {
                    Bubbles[i].SetActive(true);
                }
                else
                {
                    Bubbles[i].SetActive(false);
                }
            }
        }

        void Update()
        {
            if (_timer < 1)
            {
                _timer += Time.deltaTime;
            }
            else
            {
                RefreshGraphics();
                _timer = 0;

            }
        }

        private void RefreshGraphics()
        {
            if (UserDataHolder.GetUnlimitedState())
            {
                RefreshTimerUnlimited();
                UserDataHolder.IncreaseTimer();
            }
            else
            {
                if (GetLivesData() < Constants.MAX_LIVES)
                {

                    UserDataHolder.IncreaseTimer();
                }

                RefreshTimer();
            }
            RefreshLives();
            // The sound plays only on a rise; a drop just updates the remembered count.
            if (_prevLives < GetLivesData())
            {
                _prevLives = GetLivesData();
                if (UserDataHolder.Options.Sound)
                {
                    tk2dUIAudioManager.Instance.Play(RestoreLifeClip);
                }
            }
            else
            {
                _prevLives = GetLivesData();
            }

            if (GetLivesData() == 0)
            {
                EnablePluses(true);
            }
            else
            {
                EnablePluses(false);
            }
        }

        private int GetLivesData()
        {
            int lives = UserDataHolder.GetLives();
            if (FakeInfo)
            {
                lives = UserDataHolder.GetFakeLives();
            }
            return lives;
        }

        private void EnablePluses(bool active)
        {
            for (int i = 0; i < Pluses.Length; i++)
            {
                Pluses[i].SetActive(active);
            }
        }
    }
