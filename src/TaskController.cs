/*
 * Tracks the state of a level's goals. It copies the goal counts from the TaskData given to Init,
 * lowers them as the field reports destroyed items, adds points, and updates the score bar and the
 * moves or time text. Field code calls ReportStepStarted before each move and ReportStepFinished
 * after it; on time levels the first finished move starts a once-per-second countdown. When no
 * goal count is left above zero, it raises OnLevelWin, and the next finished move goes to
 * FinalLevel, which builds a new field. When moves or time run out, the end-of-moves window opens,
 * and its result either grants more moves or time or ends the level with OnLevelLoose and a saved
 * end-of-battle record.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

///<summary>
///Контроллер цели(задачи) на уровне 
///</summary>
public class TaskController : MonoBehaviour
{
	/// <summary>
	/// Raised by CalculateTask when every remaining goal count is zero. _isWin keeps it from being
	/// raised again until NextLevel clears that flag.
	/// </summary>
	public event Action OnLevelWin;
	/// <summary>
	/// Raised from FireOnLevelLooseEvent, both on an echinus explosion and when the end-of-moves
	/// window is canceled.
	/// </summary>
	public event Action OnLevelLoose;

    //ссылка на цель для загрузки состояния цели в game сценe
    private TaskData _currentTask;

    ///<summary>
    //Текущее состояние цели
    ///</summary> 
    private TaskData _taskValues;

    ///<summary>
    //Оставшееся время в игре
    ///</summary> 
    private float _time;

    ///<summary>
    //Осташиееся количество хода
    ///</summary> 
    private int _steps;

    ///<summary>
    //Определяет ограничено ли количество ходов
    ///</summary> 
    private bool _isHasSteps;

    ///<summary>
    //Количество набранных очков
    ///</summary> 
    private int _points;

    ///<summary>
    //Количество использованных ходов
    ///</summary> 
    public int UsedSteps;
    ///<summary>
    //Количество использованного времени
    ///</summary> 
    public int UsedTime;

    ///<summary>
    //Фейковое количество ходов для анимации получения бонусов
    ///</summary> 
    private int _fakeSteps;

    ///<summary>
    //Ссылка на текстовое поле количества ходов
    ///</summary> 
    public TextMesh StepsText;

    ///<summary>
    //Ссылка на текстовое поле с набранными очками
    ///</summary> 
    public TextMesh PointsText;

    ///<summary>
    //Ссылка на ползунок времени
    ///</summary> 
    public tk2dSlicedSprite Progressbar;

    ///<summary>
    //Ссылка на контроллер поля
    ///</summary> 
    public FieldController FieldController;

    ///<summary>
    //Ссылка на текст указывающий осталось ли время или ходов
    ///</summary> 
    public TextMesh StepsLabel;

    ///<summary>
    //Кнопка окончания ходов
    ///</summary> 
    public tk2dUIItem LooseButton;

    ///<summary>
    //Кнопка победы
    ///</summary> 
    public tk2dUIItem WinButton;

    ///<summary>
    //Определяет достигнута ли победа
    ///</summary> 
    private bool _isWin;

    ///<summary>
    //Определяет достигнуто ли поражение
    ///</summary> 
    private bool _isLoose;

    ///<summary>
    //Определяет запущен ли таймер (используется при инициильзации уровня с игрой в памяти)
    ///</summary> 
    private bool _isTimerStarted;

    ///<summary>
    //Ссылка на панель прогресс бара
    ///</summary> 
    public GameObject ProgressbarGameObject;

    ///<summary>
    //Ссылка на нижнюю интерфейсную панель
    ///</summary> 
    public Transform LowPanelTrasform;

    ///<summary>
    //Ссылки на иконки звезд на интерфейсе уровня
    ///</summary> 
    public Transform[] Stars;

    ///<summary>
    //Ссылки на спрайты звезд 
    ///</summary> 
    public tk2dSprite[] StarsSprites;

    ///<summary>
    //Ссылка на контроллер эмиттера летящих звезд
    ///</summary> 
    public TaskStarEmmiter Emmiter;

    ///<summary>
    //Ссылка на позицию интерфейса цели на уровне
    ///</summary> 
    public Transform FieldTaskGUIPoint;

    ///<summary>
    //Ссылка на контроллер частиц 
    ///</summary> 
    public TaskParticlesController ParticlesController;

    ///<summary>
    //Определяет тип окна Информации о моде, которое сейчас открыто, либо WindowType.NoWindow, если окно не открыто
    ///</summary>
    private int _openedModeInfo;

    /// <summary>
    /// Fetched lazily from AppController by FindSocialWorker, which both OnEnable and Init call
    /// before using it.
    /// </summary>
    private SocialWorker _socialWorker;
    /// <summary>
    /// Reset to an empty list in Init and replaced by OnFriendScoreRecieved when the friends'
    /// scores arrive.
    /// </summary>
    private List<FriendProgress> _friendScore;

    //определяет, что окно покупки хода было запущено, и не пора показывать окно Заканчиваем ходы
    private bool _isBuyTimeWindowShowed;

    /// <summary>
    /// One is added to this value and the sum multiplies fish points in ReportFishDestroyed, so 0
    /// leaves the points unchanged.
    /// </summary>
    public int Mupliplier;

    /// <summary>
    /// Read by ShowPostVictoryWindows for its IsFirstWin flag.
    /// </summary>
    EndBattleResult _endBattleResult;

	/// <summary>
	/// Set to true in Init and cleared after the first normal-mode end-of-moves window.
	/// </summary>
	bool firstLoose = true;
    TaskPanelController _taskPanelController;
    /// <summary>
    /// Throttles the score sound: it is cleared when the sound plays and set again by
    /// WaitScoreSound 0.3 s later.
    /// </summary>
    bool _isCanPlayScoreSound = true;

    //Y-координата нижней панели, если убрать hud информационные поля
    private float _lowPanelDeltaY = 66f;

    /// <summary>
    /// Only ever cleared, so the all-targets sound plays at most once for the life of this
    /// component.
    /// </summary>
    private bool _isCanPlayTargetsAllSound = true;

    /// <summary>
    /// FindSocialWorker runs first so that _socialWorker is set before its event is subscribed.
    /// OnDisable removes the same three handlers.
    /// </summary>
    private void OnEnable()
    {
        FindSocialWorker();
        LooseButton.OnClickUIItem += LooseButton_OnClickUIItem;		
		WinButton.OnClickUIItem += WinButton_OnClickUIItem;
        _socialWorker.OnFriendScoreRecieved += OnFriendScoreRecieved;
    }

    void OnFriendScoreRecieved(FriendsLevelScore score)
    {
        _friendScore = score.Friends;
    }

    void OnDisable()
    {
        LooseButton.OnClickUIItem -= LooseButton_OnClickUIItem;
		WinButton.OnClickUIItem -= WinButton_OnClickUIItem;
        _socialWorker.OnFriendScoreRecieved -= OnFriendScoreRecieved;
    }

    /// <summary>
    /// Caches the AppController's social worker on the first call and reuses it afterwards.
    /// </summary>
    void FindSocialWorker()
    {
        if (_socialWorker == null)
        {
            _socialWorker = AppController.GetInstance().SocialWorker;
        }
    }

    ///<summary>
    ///Метод срабатывания на нажатие кнопки LooseButton_OnClickUIItem
    ///Нужно только для отладки
    ///</summary>
    ///<param name='obj'>
    ///Экземпляр кнопки
    ///</param>
    void LooseButton_OnClickUIItem (tk2dUIItem obj)
    {
        // Sets the counter to 1, not 0, so the next tick or move runs the normal out-of-time or
        // out-of-moves path. A time of 1 reaches 0 on the next tick, and TryLoose runs on the tick
        // after that.
        if(_currentTask.Terms.Time > 0)
        {
            _time = 1;
            RefreshTimeText();
        }
        else
        {
            _steps = 1;
            RefreshStepsText();
        }
    }

    void WinButton_OnClickUIItem(tk2dUIItem obj)
    {
		// Does nothing while the field locks input or after a win, so a click during a move or
		// after a win has no effect.
		if(!this.FieldController.GetInputLockedState() && !_isWin)
		{
			FinalLevel();
		}
    }

    /// <summary>
    /// Must run before any Report method. It stores the task, takes the counting copy from
    /// CloneTaskItems, and reads the move and time limits.
    /// </summary>
    public void Init(TaskData task, float scale)
    {
        _currentTask = task;
        _taskValues = task.CloneTaskItems();
        _steps = _currentTask.Terms.Moves;
        _time = _currentTask.Terms.Time;
        _isHasSteps = _currentTask.Terms.IsHasMoves;

        // A time limit above zero makes this a time level, so the shared counter shows seconds and
        // the label switches to the time caption. Otherwise the counter shows moves.
        if(_time > 0)
        {
            RefreshTimeText();
            StepsLabel.text = LangManager.GetText(LangElement.Time);
        }
        else
        {
            RefreshStepsText();
        }
        // The panel controller must be fetched before DetectTask, which initializes it with the
        // task.
        _taskPanelController = GetComponent<TaskPanelController>();
        DetectTask();
        RefreshTaskSprite();

        // Jar and Time levels have no score bar, so the bar is hidden and the lower panel moves
        // down by _lowPanelDeltaY (66).
        if (!IsCountStars())
        {
            LowPanelTrasform.localPosition -= new Vector3(0, _lowPanelDeltaY, 0);
            ProgressbarGameObject.gameObject.SetActive(false);
        }

        // Passed to ParticlesController.Init as the size for PoolController.Prepare.
        int i=64;
        ParticlesController.Init(i, scale);

		firstLoose = true;

        // The list reads empty until the response to this request reaches OnFriendScoreRecieved.
        _friendScore = new List<FriendProgress>();
        FindSocialWorker();
        int curS = AppController.GetInstance().currentSeason;
        int curL = AppController.GetInstance().currentLevel;
        _socialWorker.GetFriendsScore(curS, curL);

        PointsText.text = _points.ToString();
    }

    /// <summary>
    /// True for every level type except Jar and Time.
    /// </summary>
    bool IsCountStars()
    {
        var currentLevel = AppController.GetInstance().currentLevelVersion;
        return !(currentLevel == LevelType.Jar || currentLevel == LevelType.Time);
    }

    private void DetectTask()
    {
        _taskPanelController.Init(_currentTask);
    }

    /// <summary>
    /// Loops until a win or a loss. Each tick that has time left takes one second off and adds one
    /// to UsedTime. At zero it tries to lose, unless an end-of-moves window is already open.
    /// Starting at 60, the loss check comes on the 61st tick.
    /// </summary>
    private IEnumerator CountSeconds()
    {
        while(_isWin == false && _isLoose == false)
        {
            yield return new WaitForSeconds(1);

			if(_time > 0) 
			{
				_time--;
                UsedTime++;
			}
			else
			{
				if(!_isWin && !_isBuyTimeWindowShowed)
				{
					TryLoose(false);
				}
			}

            RefreshTimeText();
        }
    }
        
    /// <summary>
    /// Points grow with the try number and the multiplier: FISH_POINTS × (currentTry + 1) ×
    /// (Mupliplier + 1). With currentTry 1 and Mupliplier 0, that is twice FISH_POINTS. Fish lower
    /// no goal count here, but the win check and score bar still run.
    /// </summary>
    public void ReportFishDestroyed(Fish item)
    {
        int additionalPoints = Constants.FISH_POINTS * (AppController.GetInstance().currentTry + 1) * (Mupliplier + 1);
        if (additionalPoints > 0 && _isCanPlayScoreSound)
        {
            SoundManager.PlaySound(SoundType.Score);
            _isCanPlayScoreSound = false;
            StartCoroutine(WaitScoreSound());
        }
        this._points += additionalPoints;
        this.ParticlesController.EmmitPoints(item.Coords, additionalPoints);
        CalculateTask();
        RefreshProgressbar();
    }

    private IEnumerator WaitScoreSound()
    {
        yield return new WaitForSeconds(0.3f);
        _isCanPlayScoreSound = true;
    }

    /// <summary>
    /// A boot counts only while the task has a boot goal with a count above zero. Its icon then
    /// flies to the panel, and DicreaseDispalyedNumber updates the panel number when the icon
    /// lands. The win check and bar refresh run in every case.
    /// </summary>
    public void ReportBootDestroyed(Boot item)
    {
        if (_currentTask.HasTaskItem(TaskType.boot) && _taskValues.Tasks[TaskType.boot] > 0)
        {
            _taskValues.Tasks[TaskType.boot]--;
            this._points += Constants.BOOT_POINTS;
            ParticlesController.EmmitParticle(item.Coords, TaskType.boot, _taskPanelController.GetTargetPos(TaskType.boot), DicreaseDispalyedNumber);
        }

        CalculateTask();
        RefreshProgressbar();
    }

    /// <summary>
    /// Same flow as ReportBootDestroyed, but it adds a flat 5000 points.
    /// </summary>
    public void ReportBottleDestroyed(Bottle item)
    {
        if (_currentTask.HasTaskItem(TaskType.bottle) && _taskValues.Tasks[TaskType.bottle] > 0)
        {
            _taskValues.Tasks[TaskType.bottle]--;
            this._points += 5000;
            ParticlesController.EmmitParticle(item.Coords, TaskType.bottle, _taskPanelController.GetTargetPos(TaskType.bottle), DicreaseDispalyedNumber);
        }

        CalculateTask();
        RefreshProgressbar();
    }

    /// <summary>
    /// Same flow as ReportBootDestroyed for wheels, with a flat 5000 points.
    /// </summary>
    public void ReportWheelDestroyed(Wheel item)
    {
        if (_currentTask.HasTaskItem(TaskType.wheel) && _taskValues.Tasks[TaskType.wheel] > 0)
        {
            Debug.Log("ReportWheelDestroyed");
            _taskValues.Tasks[TaskType.wheel]--;
            this._points += 5000;
            ParticlesController.EmmitParticle(item.Coords, TaskType.wheel, _taskPanelController.GetTargetPos(TaskType.wheel), DicreaseDispalyedNumber);
        }

        CalculateTask();
        RefreshProgressbar();
    }

    /// <summary>
    /// Same flow as ReportBootDestroyed for anchors, with a flat 5000 points.
    /// </summary>
    public void ReportAnchorDestroyed(FieldAnchor item)
    {
        if (_currentTask.HasTaskItem(TaskType.anchor) && _taskValues.Tasks[TaskType.anchor] > 0)
        {
            _taskValues.Tasks[TaskType.anchor]--;
            this._points += 5000;
            ParticlesController.EmmitParticle(item.Coords, TaskType.anchor, _taskPanelController.GetTargetPos(TaskType.anchor), DicreaseDispalyedNumber);
        }

        CalculateTask();
        RefreshProgressbar();
    }
        
    public void ReportJarDestroyed(Jar item)
    {
        if (_currentTask.HasTaskItem(TaskType.jar) && _taskValues.Tasks[TaskType.jar] > 0)
        {
            _taskValues.Tasks[TaskType.jar]--;
            // Jars reduce the target but add no points and fly no icon, so the panel number for
            // jars is refreshed here at once.
            DicreaseDispalyedNumber(TaskType.jar);
        }

        CalculateTask();
        RefreshProgressbar();
    }

    /// <summary>
    /// Returns the remaining count from the working copy, not the level's starting value.
    /// </summary>
    public int GetTaskCount(TaskType ttype)
    {
        return _taskValues.Tasks[ttype];
    }

    /// <summary>
    /// An echinus explosion ends the level at once without the end-of-moves window. It is ignored
    /// if the level is already lost.
    /// </summary>
    public void ReportEchinusExplode()
    {
        if(!_isLoose)
        {
			TryLoose(true);
        }
    }

    /// <summary>
    /// A win means no remaining count is nonzero, so a task with no goal entries is won on its
    /// first report. The early return keeps OnLevelWin from firing again until NextLevel clears
    /// _isWin.
    /// </summary>
    private void CalculateTask()
    {
        if(_isWin) return; 

        bool hasAnyItem = true;
        string outStr = string.Empty;
        foreach(var item in _taskValues.Tasks)
        {
            if(item.Value != 0)
            {
                hasAnyItem = false;
            }
        }
        if(hasAnyItem)
        {
            _isWin = true;
            FireOnWinLevelEvent();
        }
    }

    void FireOnWinLevelEvent()
    {
        if(OnLevelWin != null)
        {
            OnLevelWin();
        }
    }

    ///<summary>
    //Завершения уровня на победу
    ///</summary> 
    void FinalLevel()
    {
        // Called after a win from ReportStepFinished or from the win button. It opens the
        // bonus-game window and moves straight on to a new field.
        AppController.GetInstance().WindowsController.ShowWindow(WindowType.BonusGame);
        NextLevel();
    }

    /// <summary>
    /// Turns each unused move into 100 points, so 5 moves left add 500. It then raises currentTry,
    /// which makes later fish worth more, clears _isWin and rebuilds the field. _steps is left as
    /// it is here.
    /// </summary>
    void NextLevel()
    {
        _points += _steps * 100;
        RefreshProgressbar();
        AppController.GetInstance().currentTry++;
        _isWin = false;
        FieldController.InitNewField();
    }

    void LoadMenu()
    {
        AppController.GetInstance().LoadSceneAsync(AppController.MENU_SCENE_NAME);
    }

    private void ShowPostVictoryWindows(bool isGameNextScene)
    {
        int level = AppController.GetInstance().currentLevel;
        // Levels 9, 19, 29 and 39 show the rate window on their first win, as long as the rate
        // button was never pressed. Otherwise the next scene loads at once.
        bool isSpecialLevel = level == 9 || level == 19 || level == 29 || level == 39;
        if (isSpecialLevel && _endBattleResult.IsFirstWin && !ViralController.IsAppRatePressed())
        {
            ShowAppRateWindow(isGameNextScene);
        }
        else
        {
            FinalLoad(isGameNextScene);
        }
    }

    /// <summary>
    /// Opens a new battle record and reports a session before loading the game scene.
    /// </summary>
    void LoadGame()
    {
        UserDataHolder.StartBattle();
        AdHelper.ReportSessionStarted();

        AppController.GetInstance().LoadSceneAsync(AppController.GAME_SCENE_NAME);
    }

    /// <summary>
    /// Checks the rate flag again, so either way FinalLoad runs, after the window closes or at
    /// once.
    /// </summary>
    void ShowAppRateWindow(bool isGameNextScene)
    {
        if (!ViralController.IsAppRatePressed())
        {
            RateWindow window = AppController.GetInstance().WindowsController.ShowWindow(WindowType.Rate) as RateWindow;
            window.Init(() => OnRateWindowClosed(isGameNextScene));
        }
        else
        {
            OnRateWindowClosed(isGameNextScene);
        }
    }

    void OnRateWindowClosed(bool isGameNextScene)
    {
        FinalLoad(isGameNextScene);
    }

    /// <summary>
    /// True loads the game scene and false loads the menu.
    /// </summary>
    void FinalLoad(bool isGameNextScene)
    {
        if(isGameNextScene)
        {
            Debug.Log("Load game");
            LoadGame();
        }
        else
        {
            Debug.Log("load menu");
            LoadMenu();
        }
    }

    void ReturnToMenu()
    {
        AppController.GetInstance().LoadSceneAsync(AppController.MENU_SCENE_NAME);
    }

    /// <summary>
    /// Besides raising OnLevelLoose and playing the sound, it builds the end-of-level record with
    /// Points fixed at 1. Used moves and time come from the limits: with 30 allowed moves and 4
    /// left, UsedMoves is 26. The record goes to UserDataHolder.EndBattle and then to analytics.
    /// </summary>
    void FireOnLevelLooseEvent()
    {
        if(OnLevelLoose != null)
        {
            OnLevelLoose();
        }
        SoundManager.PlaySound(SoundType.LevelLoose);

        LevelEndData data = new LevelEndData();
        data.Type = AppController.GetInstance().currentLevelVersion;
        data.Points = 1;
        data.Season = AppController.GetInstance().currentSeason;
        data.LevelNumber = AppController.GetInstance().currentLevel;
        data.Terms = _currentTask.Terms;

        data.UsedMoves = _currentTask.Terms.Moves - _steps;
        data.UsedTime = _currentTask.Terms.Time - (int)_time;
        data.Task1Number = this.GetTermTaskNumber(0);
        data.Task2Number = this.GetTermTaskNumber(1);
        data.Task3Number = this.GetTermTaskNumber(2);

        //Save data to user data holder to save data after loose
        UserDataHolder.EndBattle(data);

        SendLooseLevelAnalyctis(data);
    }

    /// <summary>
    /// Skipped for Bonus levels. Time levels report time used and time allowed, and other levels
    /// report moves.
    /// </summary>
    private void SendLooseLevelAnalyctis(LevelEndData data)
    {
        AppController appController = AppController.GetInstance();
        if (appController.currentLevelVersion == LevelType.Bonus)
            return;

        AnalyticsEvent ev = new AnalyticsEvent();

        ev.event_name = "lose game";
        ev.event_category = "end game";
        ev.screen = "level lose";
        ev.event_id = "2.7";

        ev.event_count = UserDataHolder.GetLevelAttempt(appController.currentSeason, appController.currentLevel, appController.currentLevelVersion);
        if (appController.currentLevelVersion == LevelType.Time)
        {
            ev.value2 = data.UsedTime;
            ev.value4 = data.Terms.Time;
        }
        else
        {
            ev.value2 = data.UsedMoves;
            ev.value4 = data.Terms.Moves;
        }
        ev.value3 = UserDataHolder.GetConchesForSeason(appController.currentSeason);

        // Packs how many of each of the first three goals were collected. Goal 1 takes the units,
        // goal 2 is multiplied by 10000 and goal 3 by 1000000, so collecting 3, 5 and 2 gives
        // 2050003.
        ev.value6 = GetTermTaskNumber(0) - GetTaskNumber(0);
        ev.value6 += (GetTermTaskNumber(1) - GetTaskNumber(1)) * 10000;
        ev.value6 += (GetTermTaskNumber(2) - GetTaskNumber(2)) * 1000000;

        appController.AnalyticsSender.SendEvent(ev);
    }

    /// <summary>
    /// Runs when a flying icon lands, or at once for jars. It writes the current remaining count to
    /// the panel, so the number drops on arrival rather than on destruction.
    /// </summary>
    private void DicreaseDispalyedNumber(TaskType type)
    {
        _taskPanelController.RefreshText(type, _taskValues.Tasks[type]);

        if (_isCanPlayTargetsAllSound && _isWin)
        {
            SoundManager.PlaySound(SoundType.TargetsAll);
            _isCanPlayTargetsAllSound = false;
        }
    }

    private void DicreaseDisplayNumberAnyColor(TaskType type)
    {
        DicreaseDispalyedNumber(TaskType.anyColor);
    }

    /// <summary>
    /// Maps the score onto the bar width in pieces: 50 to 285 up to Bronze, 285 to 380 up to
    /// Silver, 380 to 485 up to Gold, with a cap of 485. With Bronze at 1000 and 500 points, the
    /// width is 50 + 235 × 0.5 = 167.5. The height stays as it is.
    /// </summary>
    private void RefreshProgressbar()
    {
        PointsText.text = _points.ToString();

        float dimesionsX = 0f;

        if (_points < _currentTask.Terms.Bronze)
        {
            dimesionsX = 50 + (235 * ((float)_points / _currentTask.Terms.Bronze));
        }
        else if (_points < _currentTask.Terms.Silver)
        {
            dimesionsX = 285 + (95 * ((float)(_points - _currentTask.Terms.Bronze) / (_currentTask.Terms.Silver - _currentTask.Terms.Bronze)));
        }
        else if (_points < _currentTask.Terms.Gold)
        {
            dimesionsX = 380 + (105 * ((float)(_points - _currentTask.Terms.Silver) / (_currentTask.Terms.Gold - _currentTask.Terms.Silver)));
        }
        else
        {
            dimesionsX = 485;
        }

        if (dimesionsX < 485)
        {
            Progressbar.dimensions = new Vector2(dimesionsX, Progressbar.dimensions.y);
        }
        else
        {
            Progressbar.dimensions = new Vector2(485, Progressbar.dimensions.y);
        }
    }

    private void RefreshTaskSprite()
    {
    }

    private void RefreshStepsText()
    {
        StepsText.text = _steps.ToString();
    }

    private void RefreshTimeText()
    {
        StepsText.text  = _time.ToString();
    }

    /// <summary>
    /// After a win, a finished move goes to FinalLevel. Otherwise move levels try to lose once no
    /// moves remain, and time levels start the countdown on the first finished move only.
    /// </summary>
    public void ReportStepFinished(bool isByBonus = false)
    {
        if(_isWin)
        {
            FinalLevel();
        }
        else
        {
            if(_isHasSteps)
            {
                if(_steps <= 0)
                {
                    TryLoose(false);
                }
            }
            else
            {
                if(_time > 0 && !_isTimerStarted)
                {
					StartCoroutine(CountSeconds());
					_isTimerStarted = true;
                }
            }

            // When exactly 3 moves remain after a move that was not made by a bonus, the buy-lives
            // window opens and reports back to OnEndMovesWindowClosed.
            if (_steps == 3 && !isByBonus)
            {
                BuyLivesWindow window = AppController.GetInstance().WindowsController.ShowWindow(WindowType.BuyLives) as BuyLivesWindow;
                window.SetCallback(OnEndMovesWindowClosed);
            }
        }
    }

    /// <summary>
    /// Without an echinus, both branches open the end-of-moves window. With one, the loss is final:
    /// _isLoose stops the countdown and the lose window opens.
    /// </summary>
    void TryLoose(bool echinus)
    {
		if(!echinus)
		{
            if (AppController.GetInstance().currentLevelVersion == LevelType.Normal)
            {
                TryLooseNormalMode();
            }
            else
            {
                ShowEndMovesWindow();
            }
		}
		else
		{
			_isLoose = true;
			FireOnLevelLooseEvent();
			AppController.GetInstance().WindowsController.ShowWindow(WindowType.LooseLevel);
		}
    }

    void TryLooseNormalMode()
    {
        ShowEndMovesWindow();
		firstLoose = false;
    }

    void ShowEndMovesWindow()
    {
        EndMovesWindow window = AppController.GetInstance().WindowsController.ShowWindow(WindowType.EndMoves) as EndMovesWindow;
        // Setting _isBuyTimeWindowShowed keeps CountSeconds from calling TryLoose again while this
        // window is open.
        LooseReason reason = _currentTask.Terms.Time > 0? LooseReason.Time : LooseReason.Steps;
        window.Init(reason ,OnEndMovesWindowClosed);
        _isBuyTimeWindowShowed = true;
    }

    /// <summary>
    /// Canceled ends the level as lost but shows the win-level window with the score. Purchase
    /// replaces the remaining time with TIME_RESTORED or adds MOVES_RESTORED, and Friends adds
    /// TIME_REQUEST or MOVES_REQUEST. Both re-enable the countdown's loss check.
    /// </summary>
    void OnEndMovesWindowClosed(EndMovesWindowResut result)
    {
        switch(result)
        {
            case EndMovesWindowResut.Canceled:
                _isLoose = true;
                FireOnLevelLooseEvent();
                WinLevelWindow window = AppController.GetInstance().WindowsController.ShowWindow(WindowType.WinLevel) as WinLevelWindow;
                window.Init(_points);
                break;
            case EndMovesWindowResut.Purchase:
                if (_currentTask.Terms.Time > 0)
                {
                    _time = Constants.TIME_RESTORED;
                    RefreshTimeText();
                }
                else
                {
                    _steps += Constants.MOVES_RESTORED;
                    RefreshStepsText();
                }
                _isBuyTimeWindowShowed = false;
                break;
            case EndMovesWindowResut.Friends:
                if (_currentTask.Terms.Time > 0)
                {
                    _time += Constants.TIME_REQUEST;
                    RefreshTimeText();
                }
                else
                {
                    _steps += Constants.MOVES_REQUEST;
                    RefreshStepsText();
                }
                _isBuyTimeWindowShowed = false;
                break;
        }
    }

    /// <summary>
    /// Adds HELPER_STEPS on success. Otherwise it reopens the end-of-moves window.
    /// </summary>
    void OnFriendStepsWindowClosed(bool success)
    {
        if(success)
        {
            _steps += Constants.HELPER_STEPS;
            RefreshStepsText();
        }
        else
        {
            ShowEndMovesWindow();
        }
    }

    /// <summary>
    /// Takes a move only on levels with limited moves, and refreshes the text only on levels
    /// without a time limit, because there the same field shows seconds.
    /// </summary>
    public void ReportStepStarted()
    {
        if(_isHasSteps)
        {
            _steps--;
            UsedSteps++;
        }

        if(_currentTask.Terms.Time == 0)
        {
            RefreshStepsText();
        }
    }

    public bool GetIsWinState()
    {
        return _isWin;
    }

    public bool GetIsLooseState()
    {
        return _isLoose;
    }

    /// <summary>
    /// Maps the seven fish item types to goal colors. Any other item gives none.
    /// </summary>
    public TaskColor GetTaskColorFromItemType(ItemType type)
    {
        switch(type)
        {
            case ItemType.FishRed: return TaskColor.red;
            case ItemType.FishGreen: return TaskColor.green;
            case ItemType.FishBlue: return TaskColor.blue;
            case ItemType.FishYellow: return TaskColor.yellow;
            case ItemType.FishPurple: return TaskColor.purple;
            case ItemType.FishOrange: return TaskColor.orange;
            case ItemType.FishWhite: return TaskColor.white;
            default:
                return TaskColor.none;
        }
    }

    public TaskData GetCurrentTask()
    {
        return _currentTask;
    }

    public int GetCurrentTime()
    {
        return (int)_time;
    }

    public int GetCurrentMoves()
    {
        return _steps;
    }

    /// <summary>
    /// Maps the seven fish item types to goal types. Any other item falls back to anyColor.
    /// </summary>
    public TaskType GetTaskTypeFromItemColor(ItemType type)
    {
        
        switch(type)
        {
        case ItemType.FishRed: return TaskType.red;
        case ItemType.FishGreen: return TaskType.green;
        case ItemType.FishBlue: return TaskType.blue;
        case ItemType.FishYellow: return TaskType.yellow;
        case ItemType.FishPurple: return TaskType.purple;
        case ItemType.FishOrange: return TaskType.orange;
        case ItemType.FishWhite: return TaskType.white;
        default:
            return TaskType.anyColor;
        }
    }

    /// <summary>
    /// Adds the points from a removed star without touching any goal count.
    /// </summary>
    public void ReportStarDeleted(int score)
    {
        _points += score;
        RefreshProgressbar();
    }


    public TermsData GetTerms()
    {
        return _currentTask.Terms;
    }

    public int GetCurrentScore()
    {
        return _points;
    }

    /// <summary>
    /// Counts a display-only counter down by one per emitted star, never below zero, and shows it
    /// in the moves text in place of _steps.
    /// </summary>
    public void ReportStarEmmited()
    {
        if(_fakeSteps > 0)
        {
            _fakeSteps--;
        }
        StepsText.text = _fakeSteps.ToString();
    }

    /// <summary>
    /// Finds the goal at a given position in the task's enumeration order and returns its starting
    /// count, or 0 when the index is past the end. Loss records and analytics ask for positions 0
    /// to 2.
    /// </summary>
    public int GetTermTaskNumber(int taskIndex)
    {
        if (_currentTask.Tasks.Count > taskIndex)
        {
            int i = 0;
            TaskType taskType = TaskType.none;
            foreach (var item in _currentTask.Tasks)
            {
                if (i == taskIndex)
                {
                    taskType = item.Key;
                    break;
                }
                i++;
            }

            if (_currentTask.HasTaskItem(taskType))
            {
                return _currentTask.Tasks[taskType];
            }
            else
            {
                return 0;
            }
        }
        else
        {
            return 0;
        }
    }

    /// <summary>
    /// Same lookup on the working copy, so it returns the remaining count. Subtracting it from
    /// GetTermTaskNumber gives the number collected.
    /// </summary>
    public int GetTaskNumber(int taskIndex)
    {
        if (_taskValues.Tasks.Count > taskIndex)
        {
            int i = 0;
            TaskType taskType = TaskType.none;
            foreach (var item in _taskValues.Tasks)
            {
                if (i == taskIndex)
                {
                    taskType = item.Key;
                    break;
                }
                i++;
            }

            if (_taskValues.HasTaskItem(taskType))
            {
                return _taskValues.Tasks[taskType];
            }
            else
            {
                return 0;
            }
        }
        else
        {
            return 0;
        }
    }
}
