/*
 * Runs a match-three board held in a square grid of items. It builds the grid through
 * FieldGenerator and takes the player's taps and drags. It swaps neighbours, finds runs and
 * special-piece pairings, and gives them to TilesDestroyer to remove. It then drops the surviving
 * pieces and refills the gaps, repeating until no run remains. Control moves through callbacks
 * rather than loops: Swap, OnSwapEnded, DestoyCombos, OnCombosDestroyed, MoveButtom, then
 * OnItemsGenerated, which either destroys again or ends in OnStepFinished. _mainField is the state
 * they all share, and each move batch goes through ItemsMoveController as Prepare, AddItemToMove,
 * then StartMove.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Unity creates this as a scene component, so the setup happens in Start and InitNewField rather
/// than in the empty constructor.
/// </summary>
public class FieldController : MonoBehaviour {
	
	public tk2dSprite BackgroundSprite;
	public tk2dCamera FieldCamera;
	public FieldGenerator FieldGenerator;
	public Transform FieldParent;
	public AudioSource MainAudioSource;

	public FieldParticlesController ParticlesController;
	public TilePoolController PoolController;

	public SoundData[] Sounds;
	public TaskController TaskController;
	public Tornado Tornado;

	public FieldTutorialsContoller TutorialsContoller;

	/// <summary>
	/// Second grid of the same size. GenerateField has FieldGenerator fill it next to _mainField,
	/// and it is handed to TilesDestroyer; no method here reads its cells.
	/// </summary>
	private BaseItem[,] _backField;

	/// <summary>
	/// Set while the echinus particle effect plays and cleared by OnEhinusEffectFinihes.
	/// </summary>
	private bool _echinusEffect;
	
	/// <summary>
	/// The two pieces of the last accepted swap, in the order they were picked. OnSwapEnded reads
	/// them to pick the combo or to swap back, and AddToHolder prefers them as the center of a run.
	/// </summary>
	public SelectableItem _firstSwapItem;

	/// <summary>
	/// Seconds since StartHint; Update compares it with HINT_TIME.
	/// </summary>
	private float _hintTimer;

	/// <summary>
	/// Pieces that jump as a hint. CheckMatching and CheckSuperLong replace this list at every
	/// call. After CheckPossibleMoves it therefore holds the pair from the check that returned
	/// true, or an empty list when none did.
	/// </summary>
	private List<BaseItem> _hintingItems;
	/// <summary>
	/// StartHint sets _isHintStarted and clears this flag. Update sets it once the jump starts, so
	/// each hint starts its animation a single time.
	/// </summary>
	private bool _isHintShowed;
	private bool _isHintStarted;

	/// <summary>
	/// Cleared when a player swap starts a destruction and set by OnOilDamaged; while set,
	/// CreateOil does not spread oil.
	/// </summary>
	private bool _isOilDamagedInThisTurn;

	/// <summary>
	/// While set, OnItemSelect passes the next tapped piece to _selectionModeCallback instead of
	/// using it for a swap.
	/// </summary>
	private bool _isSelectionMode;

	/// <summary>
	/// Set when a player swap starts a destruction chain. OnStepFinished moves it into
	/// _isWasStepByPlayer, which keeps the mark through a mix until the step is reported.
	/// </summary>
	private bool _isStepByPlayer;

	private bool _isWasStepByPlayer;

	/// <summary>
	/// Set by OnLevelWin. After that, OnItemsGenerated keeps setting off the remaining special fish
	/// before it lets the step finish.
	/// </summary>
	private bool _isWinMode;
	
	private ItemsMoveController _itemsMoveController;
	/// <summary>
	/// Indexed [column, row]: the first index is Coords.I and the second is Coords.J. Falling
	/// pieces move to larger second indices, so the largest row is the bottom.
	/// </summary>
	private BaseItem[,] _mainField;
	
	private int _oilStepsCounter;

	public SelectableItem _secondSwapItem;

	/// <summary>
	/// First tapped piece, waiting for a second piece to swap with; null when nothing is pending.
	/// </summary>
	private SelectableItem _selectedItem;

	/// <summary>
	/// Receives the piece picked in selection mode, or null when the mode is cancelled.
	/// </summary>
	private Action<SelectableItem> _selectionModeCallback;


	/// <summary>
	/// Built with the current grids, so it is rebuilt every time GenerateField allocates new ones.
	/// </summary>
	private TilesDestroyer _tilesDestroyer;

	private int _turtlesMaxOnField;

	/// <summary>
	/// Turtles still allowed to appear. GenerateNewTurtles spends one per turtle placed and places
	/// none at zero.
	/// </summary>
	private int _turtlesToGenerateCount;

	/// <summary>
	/// Idle seconds before the hinted pieces start jumping.
	/// </summary>
	private const float HINT_TIME = 5;

	public PhraseController phrase;


	public FieldController()
	{
	}

	/// <summary>
	/// True while pieces move, while TilesDestroyer animates, or once the task is won or lost.
	/// Update waits for false before it shows the hint.
	/// </summary>
	public bool GetInputLockedState()
	{
		return _itemsMoveController.GetMoveState() || _tilesDestroyer.IsAnimated() || TaskController.GetIsWinState() || TaskController.GetIsLooseState();
	}

	public  bool GetSelectionModeState()
	{
		return _isSelectionMode;
	}

	void Start()
	{
		// Sounds are registered before anything below can play one, including the LevelStart sound
		// at the end of Start.
		SoundManager.Init(MainAudioSource);

		foreach (SoundData soundData in Sounds)
		{
			SoundManager.LoadSound(soundData);
		}

		_itemsMoveController = new ItemsMoveController();

		// The pool is filled before GenerateField, so the board and later refills can take pieces
		// from it.
		PoolController.Prepare(128);

		var levelData = GenerateField();

		// Must follow GenerateField: TilesDestroyer is handed the two arrays that GenerateField
		// has just allocated.
		_tilesDestroyer = new TilesDestroyer(this, _mainField, _backField);

		_hintingItems = new List<BaseItem>();

		FieldCamera.ZoomFactor = 1;

		// The zoom is fixed at 1 here, so sideScaleForward stays 1 and the background keeps its
		// scale. With 0.85, for example, it would be scaled by about 1.18.
		var zoomFactor = 1f;

		float sideScaleForward = 1;
		if (zoomFactor > 0)
			sideScaleForward = 1f/zoomFactor;
		
		// Fixed local offset of the board's parent; InitNewField sets the same value.
		FieldParent.transform.localPosition = new Vector3(-270, 320, 50);
			                         	
		TaskController.Init(levelData.Task, zoomFactor);

		BackgroundSprite.scale = new Vector3(sideScaleForward, sideScaleForward, sideScaleForward);

		
		// The first check for a playable move, or a mix if there is none, runs 0.1 seconds later
		// through a coroutine.
		StartCoroutine(HintOrMixWithDelay(0.1f));

		SoundManager.PlaySound(SoundType.LevelStart);

		// Analytics are sent before IncreaseAttemtps runs, so they read the attempt data as it
		// stood before this start.
		SendStartLevelAnalytics(levelData);
		UserDataHolder.IncreaseAttemtps();

		_turtlesMaxOnField = levelData.MaxTurtles;
		_isWasStepByPlayer = false;
	}

	/// <summary>
	/// Rebuilds the board in place without reloading the scene. It returns pieces to the pool, then
	/// regenerates the grids, the destroyer, the hint list and the task, and clears win mode.
	/// </summary>
	public void InitNewField()
	{
		for (int i = 0; i < Constants.FIELD_SIZE; i++)
		{
			for (int j = 0; j < Constants.FIELD_SIZE; j++)
			{
				// Only cells holding a MovingItem go back to the pool. The arrays themselves are
				// replaced by GenerateField below.
				if (_mainField[i, j] != null && _mainField[i,j] as MovingItem)
				{
					PoolController.ReleaseItem(_mainField[i, j] as MovingItem);
					_mainField[i, j] = null;
				}
			}
		}

		_isWinMode = false;

		var levelData = GenerateField();
		_tilesDestroyer = new TilesDestroyer(this, _mainField, _backField);
		_hintingItems = new List<BaseItem>();
		// The task gets a zoom of 1, the same value Start uses.
		TaskController.Init(levelData.Task, 1);
		StartCoroutine(HintOrMixWithDelay(0.1f));
		SoundManager.PlaySound(SoundType.LevelStart);
		_isWasStepByPlayer = false;
		FieldParent.transform.localPosition = new Vector3(-270, 320, 50);
	}

	/// <summary>
	/// Advances to the next level and reloads the scene. Example with MAX_LEVEL_IN_SEASON 20: level
	/// 19 gives 19 + 1 &gt;= 20, so the season goes up by one and the level wraps to 0; level 5
	/// simply becomes 6.
	/// </summary>
	IEnumerator WaitAndLoadNext()
	{
		var ac = AppController.GetInstance();
		Debug.Log(string.Format("season: {0}, level: {1}", ac.currentSeason, ac.currentLevel));

		// Waits one frame before the counters change and the scene reloads.
		yield return null;

		if (ac.currentLevel +1 >= Constants.MAX_LEVEL_IN_SEASON)
		{
			ac.currentSeason++;
			ac.currentLevel = 0;
		}
		else
		{
			ac.currentLevel++;
		}
		
		// Reloads the currently loaded scene by index, with the counters already advanced.
		Application.LoadLevel(Application.loadedLevel);
	}
	
	/// <summary>
	/// Sends one start-level event, except for bonus levels. A first play is reported as "new game"
	/// with a count of 1. A replay carries the stored attempt count, a label for the replay reason
	/// and whether the level was already passed.
	/// </summary>
	void SendStartLevelAnalytics(LevelFieldData data)
	{
		var appController = AppController.GetInstance();

		if (appController.currentLevelVersion == LevelType.Bonus)
			return;

		var analyticsData = new AnalyticsEvent();

		analyticsData.screen = "level";
		if (!UserDataHolder.IsLevelPlayedBefore(
			appController.currentSeason,
			appController.currentLevel,
			appController.currentLevelVersion))
		{
			analyticsData.event_name = "new game";
			analyticsData.event_category = "start game";
			analyticsData.event_count = 1;
			analyticsData.event_id = "2.4";
		}
		else
		{
			analyticsData.event_name = "replay game";
			analyticsData.event_category = "start game";
			analyticsData.event_id = "2.5";

			// A replay reason other than these three leaves event_label unset.
			switch (appController.AnalyticsSender.FReplayReason)
			{
				case FieldReplayReason.FromMap:
					analyticsData.event_label = "replay from map";
					break;
				case FieldReplayReason.MovesEnd:
					analyticsData.event_label = "replay after moves end";
					break;
				case FieldReplayReason.TimeEnd:
					analyticsData.event_label = "replay after time out";
					break;
			}
			analyticsData.event_count = UserDataHolder.GetLevelAttempt(appController.currentSeason,
				appController.currentLevel, appController.currentLevelVersion);
			// 1 when the level was already passed, otherwise 0.
			analyticsData.value2 = UserDataHolder.IsLevelPassed(appController.currentSeason,
				appController.currentLevel, appController.currentLevelVersion) ? 1 : 0;
		}

		// Time levels report their time limit and all other levels their move limit.
		if (appController.currentLevelVersion == LevelType.Time)
		{
			analyticsData.value4 = data.Task.Terms.Time;
		}
		else
		{
			analyticsData.value4 = data.Task.Terms.Moves;
		}
		
		// Packs three term task numbers into one integer. Example: 3, 7 and 2 give 3 + 70000 +
		// 2000000 = 2070003. The parts only stay apart while the first is below 10000 and the
		// second below 100.
		var taskNumber = TaskController.GetTermTaskNumber(0);
		taskNumber += 10000 * TaskController.GetTermTaskNumber(1);
		taskNumber += 1000000 * TaskController.GetTermTaskNumber(2);
		analyticsData.value6 = taskNumber;
		
		appController.AnalyticsSender.SendEvent(analyticsData);
	}

	/// <summary>
	/// Picks a camera zoom from the screen's height-to-width ratio and the level, then returns it.
	/// A 1024x768 screen in portrait gives 1.33, under 1.4, so it takes the first branch; 1920x1080
	/// gives 1.78 and takes the second. Only non-bonus levels of season 0 get per-level values.
	/// </summary>
	private float CorrectCamera()
	{
		
		float heightToWidth = (float) Screen.height / (float) Screen.width;
		bool isLoZoomCamera = heightToWidth < 1.4;
		
		if (isLoZoomCamera)
		{
			if (AppController.GetInstance().currentSeason == 0 &&
				AppController.GetInstance().currentLevelVersion != LevelType.Bonus)
			{
				switch (
						AppController.GetInstance().currentLevel
						)
				{
					case 0:
						FieldCamera.ZoomFactor = 1.2F;
						break;
					case 1:
						FieldCamera.ZoomFactor = 0.93F;
						break;
					default:
						FieldCamera.ZoomFactor = 0.85F;
						break;
				}
			}
			else
			{
				FieldCamera.ZoomFactor = 0.85F;
			}
		}
		else
		{
			if (AppController.GetInstance().currentSeason == 0 &&
				AppController.GetInstance().currentLevelVersion != LevelType.Bonus)
			{
				// Level 2 has no case here, so it gets the default 0.96, the same as levels from 6
				// on.
				switch (
					AppController.GetInstance().currentLevel)
				{
					case 0:
						FieldCamera.ZoomFactor = 1.2F;
						break;
					case 1:
						FieldCamera.ZoomFactor = 1.1F;
						break;
					case 3:
						FieldCamera.ZoomFactor = 1.1F;
						break;
					case 4:
						FieldCamera.ZoomFactor = 0.95F;
						break;
					case 5:
						FieldCamera.ZoomFactor = 1.1F;
						break;
					default:
						FieldCamera.ZoomFactor = 0.96F;
						break;
				}
				
			}
			else
			{
				FieldCamera.ZoomFactor = 0.96F;
			}
		}
		return FieldCamera.ZoomFactor;
	}

	void OnEnable()
	{
		// Paired with OnDisable, so the handler is not left on TaskController while this component
		// is disabled.
		TaskController.OnLevelWin += OnWinLevel;
	}
	
	void OnDisable()
	{
		TaskController.OnLevelWin -= OnWinLevel;

		// Also clears the sounds that Start loaded.
		SoundManager.Clear();
	}


	void OnWinLevel()
	{
		_isWinMode = true;
	}



	private IEnumerator HintOrMixWithDelay(float time)
	{
		yield return new WaitForSeconds(time);
		HintOrMix();
	}


	/// <summary>
	/// Called after a mix. Runs that the mix created are destroyed and the chain carries on. With
	/// no runs and still no move, the field is mixed again with this same method as the callback.
	/// Otherwise OnCombosDestroyed is called with nothing destroyed: it raises the multiplier by
	/// one and reaches OnStepFinished through the usual drop-and-refill path.
	/// </summary>
	void OnFieldMixed()
	{
		var comboItems = CalculateField();
		if (comboItems.IsHasCombos())
		{
			// Bottom items that have reached the floor are destroyed in the same pass as the runs.
			AddBottomItems(comboItems);

			DestoyCombos(comboItems, OnCombosDestroyed);
		}
		else
		{
			if (!CheckPossibleMoves())
			{
				MixField((OnFieldMixed));
			}
			else
			{
				OnCombosDestroyed();
			}
		}
	}

	
	/// <summary>
	/// Shuffles the positions of all fish that can move, animating each fish to its new cell. Fish
	/// held by an aquarium, conch or oil are not collected, so they keep their cells.
	/// </summary>
	void MixField(Action onFieldMixed)
	{
		_itemsMoveController.Prepare();

		var movePossibleItem = new List<MovingItem>();
		var movePossibleCoords = new List<ItemCoords>();
		
		for (var i = 0; i < Constants.FIELD_SIZE; ++i)
		{
			for (var j = 0; j < Constants.FIELD_SIZE; ++j)
			{
				if (CheckCanMove(i,j) && IsFish(_mainField[i,j].Type))
				{
					movePossibleItem.Add(_mainField[i, j] as MovingItem);
					movePossibleCoords.Add(_mainField[i, j].Coords);
				}
			}
		}

		//Shuffle

		for (int i = 0; i < movePossibleCoords.Count; ++i)
		{
			// Both lists are filled together, so their counts match and the index stays in range.
			var shuffle = UnityEngine.Random.Range(0, movePossibleItem.Count);
			
			var temp = movePossibleCoords[i];
			movePossibleCoords[i] = movePossibleCoords[shuffle];
			movePossibleCoords[shuffle] = temp;
		}
		

		for (var i = 0; i < movePossibleItem.Count; ++i)
		{
			var moveInfo = new MoveInfo(movePossibleItem[i], movePossibleCoords[i]);
			_itemsMoveController.AddItemToMove(moveInfo);

			// Each pass swaps the grid cells and Coords of item i's current cell and its target
			// cell, so whatever stood on the target takes item i's old place.
			var savedCoords = movePossibleItem[i].Coords;
			BaseItem baseItem = _mainField[savedCoords.I, savedCoords.J];

			_mainField[savedCoords.I, savedCoords.J].Coords = _mainField[movePossibleCoords[i].I, movePossibleCoords[i].J].Coords;
			_mainField[movePossibleCoords[i].I, movePossibleCoords[i].J].Coords = savedCoords;


			_mainField[savedCoords.I, savedCoords.J] = _mainField[movePossibleCoords[i].I, movePossibleCoords[i].J];
			_mainField[movePossibleCoords[i].I, movePossibleCoords[i].J] = baseItem;


		}

		// onFieldMixed runs once the whole batch of moves has ended.
		_itemsMoveController.StartMove(onFieldMixed);
	}

	/// <summary>
	/// Mixes the field straight away. The end of the mix only reports to Tornado. The match check
	/// waits for the callback given to Activate, which runs the caller's callback first and
	/// OnFieldMixed after it.
	/// </summary>
	public void UseTornado(Action callback)
	{
		StopHint();
		SoundManager.PlaySound(SoundType.Tornado);

		Tornado.Activate(() =>
		{
			callback();
			OnFieldMixed();
		});
		
		MixField(() =>
		         {
			         Tornado.ReportFieldMixed();
		         });
	}


	void OnTornadoUseEnds()
	{
		OnFieldMixed();
	}

	/// <summary>
	/// Drops any pending swap selection, so the next tap is not taken as the second piece of a
	/// swap.
	/// </summary>
	public void PrepareSelectionMode(Action<SelectableItem> callback)
	{
		if (_selectedItem != null)
		{
			_selectedItem.EnableSelectionIndicator(false);
			_selectedItem = null;
		}

		_isSelectionMode = true;
		_selectionModeCallback = callback;
	}

	/// <summary>
	/// The callback gets null as the cancel signal; it stays stored after the mode ends.
	/// </summary>
	public void EndSelectionMode()
	{
		_isSelectionMode = false;
		if (_selectionModeCallback != null)
			_selectionModeCallback(null);
	}


	/// <summary>
	/// Counts idle time after StartHint and makes the hinted pieces jump once HINT_TIME passes. At
	/// 60 frames per second that is about 300 frames.
	/// </summary>
	void Update()
	{
		if (_isHintStarted && !_isHintShowed)
		{
			if (_hintTimer < HINT_TIME)
				_hintTimer += Time.deltaTime;
			else
			{
				// While input is locked, the timer stays past HINT_TIME and the hint starts on the
				// first unlocked frame.
				if (!GetInputLockedState())
				{
					
					for (int i=0; i < _hintingItems.Count; i++)
					{
						(_hintingItems[i] as SelectableItem).StartJumpAnim();
					}
				
					_isHintShowed = true;	
				}
				
			}
		}
	}

	/// <summary>
	/// Allocates fresh grids each time. FieldGenerator fills both and returns the level data that
	/// Start and InitNewField read.
	/// </summary>
	LevelFieldData GenerateField()
	{
		_mainField = new BaseItem[Constants.FIELD_SIZE, Constants.FIELD_SIZE];
		_backField = new BaseItem[Constants.FIELD_SIZE, Constants.FIELD_SIZE];
		
		// generate 8*8 items on field

		var levelData = FieldGenerator.GetNewField(_mainField, _backField);
		return levelData;
	}


	/// <summary>
	/// Called when item select.
	/// </summary>
	/// <param name="item">Item.</param>
	public bool OnItemSelect (SelectableItem item)
	{
		// Returns true only when the piece becomes the pending selection. In selection mode, a
		// fish or turtle goes to the callback and any other piece cancels the mode; both paths
		// return false.
		if (_isSelectionMode)
		{
			if (IsFish(item.Type) || item.Type == ItemType.Turtle)
			{
				_selectionModeCallback(item);
				_isSelectionMode = false;
			}
			else
			{
				EndSelectionMode();
			}
			return false;
		}
		
		// A second tap always goes to Swap, which rejects pieces that are not neighbours. Tapping
		// the same piece twice is not a neighbour swap, so it only clears the selection.
		if (_selectedItem == null)
		{
			_selectedItem = item;
			SoundManager.PlaySound(SoundType.Click);
			return true;
		
		}
		{
			Swap(_selectedItem, item, OnSwapEnded);
			_selectedItem = null;
		}
		return false;
	}

	/// <summary>
	/// Dragging from the selected piece onto another piece swaps them without a second tap.
	/// </summary>
	public void OnSelectableItemMouseEnter(SelectableItem item)
	{
		if(_selectedItem != item && _selectedItem != null) {
			Swap (_selectedItem, item, OnSwapEnded);
			_selectedItem = null;
		}
	}

	/// <summary>
	/// Swap the specified item1 and item2.
	/// </summary>
	/// <param name="item1">Item1.</param>
	/// <param name="item2">Item2.</param>
	private void Swap(SelectableItem item1, SelectableItem item2, Action OnSwapFinished)
	{
		// Neighbours share a column with rows one apart, or share a row with columns one apart.
		// Example: (2,3) with (2,4) or (3,3) is accepted, while the diagonal (3,4) and any equal
		// pair are rejected.
		var isCorrectSwap = false;

		if (item1.Coords.I == item2.Coords.I)
		{
			if (Mathf.Abs(item1.Coords.J - item2.Coords.J) == 1)
			{
				isCorrectSwap = true;
			}
		}
		else
		{
			if (item1.Coords.J == item2.Coords.J)
			{
				if (Mathf.Abs(item1.Coords.I - item2.Coords.I) == 1)
				{
					isCorrectSwap = true;
				}
			}
		}
		
		
		if (isCorrectSwap)
		{
			SoundManager.PlaySound(SoundType.Swap);

			StopHint();

			_itemsMoveController.Prepare();

			// Each move targets the other piece's coordinates, read before they are exchanged
			// below.
			var moveInfo1 = new MoveInfo(item1, item2.Coords);
			_itemsMoveController.AddItemToMove(moveInfo1);

			var moveInfo2 = new MoveInfo(item2, item1.Coords);
			_itemsMoveController.AddItemToMove(moveInfo2);

			_firstSwapItem = item1;
			_secondSwapItem = item2;

			BaseItem baseItem1 = item1;
			
			// The grid cells are swapped using the old Coords, so this must come before the Coords
			// exchange.
			_mainField[item1.Coords.I, item1.Coords.J] = _mainField[item2.Coords.I, item2.Coords.J];
			_mainField[item2.Coords.I, item2.Coords.J] = baseItem1;

			

			var coords1 = item1.Coords;
			item1.Coords = item2.Coords;
			item2.Coords = coords1;
			
			_itemsMoveController.StartMove(OnSwapFinished);
			item1.StartSwapAnimation(true);
			item2.StartSwapAnimation(false);
		}

		// Runs even for a rejected swap. Since the caller has already cleared _selectedItem, a bad
		// second tap just drops the selection.
		item1.EnableSelectionIndicator(false);
	}
	
	/// <summary>
	/// Decides what a finished swap sets off. Two super-long fish clear the board. One super-long
	/// fish takes every piece of the other piece's colour. Two long fish, two crosses, or a cross
	/// with a long fish make combined effects. Anything else falls back to a normal run search.
	/// Pieces that are not fish count as plain. With nothing found, the pieces swap back.
	/// </summary>
	void OnSwapEnded()
	{
		var comboItems = new ComboInfoContainer();
		
		bool item1IsSupperLong = false;
		bool item2IsSupperLong = false;
		bool item1IsLongHorizintal = false;
		bool item2IsLongHorizintal = false;
		bool item1IsLongVertical = false;
		bool item2IsLongVertical = false;
		bool item1IsCross = false;
		bool item2IsCross = false;

		var item1 = _firstSwapItem as Fish;
		var item2 = _secondSwapItem as Fish;
		if (item1 != null)
		{
			item1IsSupperLong = IsSuperLong(item1);
			item1IsLongHorizintal = IsLongHorizontal(item1);
			item1IsLongVertical = IsLongVertical(item1);
			item1IsCross = IsCross(item1);
		}
		if (item2 != null)
		{
			item2IsSupperLong = IsSuperLong(item2);
			item2IsLongHorizintal = IsLongHorizontal(item2);
			item2IsLongVertical = IsLongVertical(item2);
			item2IsCross = IsCross(item2);
		}



		if (item1IsSupperLong && item2IsSupperLong)
		{
			var avaliable = GetAvaliableRandomItem(ItemType.Hole);
			var second = GetAvaliableRandomItem(avaliable);
			// GetAllColorItems puts every other cell of the board into one SameColor combo
			// centered on the first piece.
			comboItems = GetAllColorItems(_firstSwapItem, _secondSwapItem, avaliable, second);
		}
		else
		{
			if (item1IsSupperLong)
			{
				// A bottom item has no colour to gather, so the container stays empty and the
				// pieces swap back.
				if(!IsBottomItem(_secondSwapItem.Type))
					comboItems = GetSameColorsItems(_secondSwapItem, _firstSwapItem, true);
			}
			else
			{
				if (item2IsSupperLong)
				{
					if (!IsBottomItem(_firstSwapItem.Type))
						comboItems = GetSameColorsItems(_firstSwapItem, _secondSwapItem, true);
				}
				else
				{
					if ((item1IsLongHorizintal || item1IsLongVertical) && (item2IsLongHorizintal || item2IsLongVertical))
					{
						comboItems = GetDoubleCrosses(item1, item2);
						Debug.Log("2 long");
					}
					else
					{
						if (item1IsCross && item2IsCross)
						{
							Debug.Log("2 cross");
							comboItems = GetBombAround(item1, item2);
						}
						else if (item1IsCross && item2IsLongHorizintal)
						{
							Debug.Log("+ -");
							comboItems = GetSixStarHorizontal(item1, item2);
						}
						else if (item1IsCross && item2IsLongVertical)
						{
							Debug.Log("+ |");
							comboItems = GetSixStarVertical(item1, item2);
						}
						else if (item2IsCross && item1IsLongHorizintal)
						{
							Debug.Log("- +");
							comboItems = GetSixStarHorizontal(item1, item2);
						}
						else if (item2IsCross && item1IsLongVertical)
						{
							Debug.Log("| +");
							comboItems = GetSixStarVertical(item1, item2);
						}
						else
						{
							comboItems = CalculateField();
						}

					}
				}
			}
		}

		if (comboItems.IsHasCombos())
		{
			AddBottomItems(comboItems);
			// A found combo starts a player step: the oil flag is cleared, the step is marked as
			// the player's, and the task is told.
			_isOilDamagedInThisTurn = false;
			_isStepByPlayer = true;
			TaskController.ReportStepStarted();
			DestoyCombos(comboItems, OnCombosDestroyed);
		}
		else
		{
			// Swapping back ends in OnReswapEnded rather than OnSwapEnded, so the reverse swap
			// does not check for runs again.
			Swap(_firstSwapItem, _secondSwapItem, OnReswapEnded);
		}
	}

	void OnReswapEnded()
	{
		StartHint();
	}

	/// <summary>
	/// Plays one sound for boot items and one for the rest: a butterfly sound when a same-colour
	/// combo is present, otherwise the combo sound. It then lets TilesDestroyer animate and call
	/// back.
	/// </summary>
	void DestoyCombos(ComboInfoContainer comboItems, Action onCombosDestroyed)
	{
		if (comboItems.BootsLength() > 0)
		{
			SoundManager.PlaySound(SoundType.Drop);
		}
		if (comboItems.NoBootsLength() > 0)
		{
			if (comboItems.SameColor.Count > 0)
			{
				SoundManager.PlaySound(SoundType.Buttterfly);
			}
			else
			{
				SoundManager.PlayComboSound();
			}
		}
		
		_tilesDestroyer.StartDestroyAnimation(comboItems, onCombosDestroyed);
	}

	void OnCombosDestroyed()
	{
		// Counts destruction waves within one step, and OnStepFinished reads and resets it.
		// Example: a swap whose refill makes two more runs reaches 3.
		TaskController.Mupliplier += 1;
		
		MoveButtom(OnItemsGenerated);
	}

	/// <summary>
	/// Gravity and refill. Each piece that can move drops through the empty cells below it. Every
	/// cell still null then gets a new pooled piece, including gaps under a piece that cannot move.
	/// All moves run as one batch that ends in itemsMoved.
	/// </summary>
	void MoveButtom(Action itemsMoved)
	{
		_itemsMoveController.Prepare();

		// Rows are visited from the bottom up, so lower pieces settle first and the ones above
		// stack on them.
		for (var i = Constants.FIELD_SIZE - 1; i >= 0; --i)
		{
			for (var j = 0; j < Constants.FIELD_SIZE; ++j)
			{
				if (_mainField[j, i] != null  && CheckCanMove(j,i) )
				{
					var curJ = i;

					// Stops at the first occupied cell, hole items included. Example: rows 5 to 7
					// empty under a piece at row 4 send it to row 7.
					for (var itemJ = i + 1; itemJ < Constants.FIELD_SIZE; ++itemJ)
					{
						if (_mainField[j, itemJ] == null)
						{
							curJ = itemJ;
						}
						else
						{
							break;
						}
					}

					if (curJ != i)
					{
						ItemCoords freeSlot = new ItemCoords(j, curJ);
						MoveInfo moveInfo = new MoveInfo(_mainField[j, i] as MovingItem, freeSlot);

						_itemsMoveController.AddItemToMove(moveInfo);

						_mainField[j, i].Coords = new ItemCoords(j, curJ);

						_mainField[j, curJ] = _mainField[j, i];
						_mainField[j, i] = null;
					}
				}
			}
		}

		// vMax holds the lowest empty row of each column; rows are scanned top down, so the last
		// hit wins.
		var vMax = new int[Constants.FIELD_SIZE];
		var generate = new bool[Constants.FIELD_SIZE, Constants.FIELD_SIZE];

		for (var j = 0; j < Constants.FIELD_SIZE; ++j)
		{
			for (var i = 0; i < Constants.FIELD_SIZE; ++i)
			{
				if (_mainField[j, i] == null)
				{
					vMax[j] = i;
					generate[j, i] = true;
				}
			}
		}

		for (var i=0; i < Constants.FIELD_SIZE; i++)
		{
			for (var j = 0; j < Constants.FIELD_SIZE; j++)
			{
				if (generate[i, j])
				{

					BaseItem commonItem = PoolController.GetFreeItem();
					ItemCoords freeSlot = new ItemCoords(i, j);

					Vector3 oldPos = commonItem.GetLocalPosition(freeSlot);

					// New pieces start (vMax + 1 - row) cells up. With empty rows 0 to 2 that is
					// 3, 2 and 1 cells, so the column falls in as one block in order.
					Vector3 localPos = new Vector3(oldPos.x, (vMax[i] + 1 - j) * Constants.CELL_SIZE, 0);

					
					commonItem.InitAtPosition(freeSlot, localPos, FieldParent, FieldGenerator.GetRandomizedItem(), this);
				
					_mainField[i, j] =  commonItem;

					_itemsMoveController.AddItemToMove(new MoveInfo(commonItem as MovingItem, freeSlot));
				}
			}
		}
		
		_itemsMoveController.StartMove(itemsMoved);
	}


	/// <summary>
	/// After every refill, new runs are destroyed again. Once none are left in win mode, the
	/// remaining special fish are set off. Only when neither applies does the step end.
	/// </summary>
	void OnItemsGenerated()
	{
		SoundManager.PlaySound(SoundType.MouseOver);	
		var comboItems = CalculateField();
		AddBottomItems(comboItems);
		if (comboItems.IsHasCombos())
		{
			DestoyCombos(comboItems, OnCombosDestroyed);
		}
		else
		{
			if (_isWinMode)
			{
				comboItems = GetSuperItems();
				if (comboItems.IsHasCombos())
				{
					DestoyCombos(comboItems, OnCombosDestroyed);
				}
				else
				{
					OnStepFinished();
				}
			}
			else
			{
				OnStepFinished();
			}
		}
	}

	void OnStepFinished()
	{
		// A chain of three or more waves plays a phrase, indexed from 1: 3 waves give 1 and 4 give
		// 2.
		if (TaskController.Mupliplier >= 3)
		{
			phrase.PlayAnimation(TaskController.Mupliplier - 2); 
		}
		
		TaskController.Mupliplier = 0;
		
		// Keeps the player's mark in _isWasStepByPlayer, which survives a mix started below.
		if (_isStepByPlayer)
		{
			_isWasStepByPlayer = true;
			_isStepByPlayer = false;
		}

		// The step is reported only when no mix started. A mix ends through OnFieldMixed, which
		// returns here after clearing any matches it caused, and the player's mark waits for it.
		if (!HintOrMix())
		{
			// Passes true when no player swap started this chain, as after a tornado mix.
			TaskController.ReportStepFinished(!_isWasStepByPlayer);
			_isWasStepByPlayer = false;
		}
	}

	/// <summary>
	/// Returns true when it started a mix. Otherwise it restarts the hint timer for the pieces
	/// CheckPossibleMoves left in _hintingItems.
	/// </summary>
	private bool HintOrMix()
	{
		if (!CheckPossibleMoves())
		{
			MixField(OnFieldMixed);
			return true;
		}
		else
		{
			StartHint();
		}
		return false;
	}


	/// <summary>
	/// Finds every run of three or more same-type pieces that can match, along the first index
	/// (combosH) and along the second (combosV). Pieces already in a stored run of the same
	/// direction are dropped from a new one. So a run of five starting at column 0 is stored once,
	/// and the sub-runs from columns 1 and 2 filter down to nothing and are skipped.
	/// </summary>
	private ComboInfoContainer CalculateField()
	{

		var combosH = new List<List<BaseItem>>();
		var combosV = new List<List<BaseItem>>();
		
		for (int j = 0; j < Constants.FIELD_SIZE; j++)
		{
			for (int i = 0; i < Constants.FIELD_SIZE; i++)
			{
				var comboItems = new List<BaseItem>();

				if (_mainField[i, j] != null && CheckCanMakeCombo(i, j))
				{
					var poetntialCombo = new List<BaseItem>();
					var poetntialComboV = new List<BaseItem>();
					// Starts at the cell itself and extends while the type matches; the first
					// blank, blocked or different cell ends the run.
					for (int topI = i; topI < Constants.FIELD_SIZE; topI++)
					{
						if (_mainField[topI, j] != null && CheckCanMakeCombo(topI,j) && _mainField[i, j].Type == _mainField[topI, j].Type)
						{
							
							if (!poetntialCombo.Contains(_mainField[topI, j]))
							{
								poetntialCombo.Add(_mainField[topI, j]);
							}
						}
						else
						{
							break;
						}
					}
					if (poetntialCombo.Count >= 3)
					{
						foreach (var item in poetntialCombo)
						{
							var allowAdd = true;
							foreach (var set in combosH)
							{
								if (set.Contains(item))
								{
									allowAdd = false;
									break;
								}
							}
							if (allowAdd)
								comboItems.Add(item);
						}
					}
					if (comboItems.Count > 0)
					{
						combosH.Add(comboItems);
					}
					comboItems = new List<BaseItem>();
				
					
					for (int topJ = j; topJ < Constants.FIELD_SIZE; topJ++)
					{
						if (_mainField[i, topJ] != null && CheckCanMakeCombo(i,topJ) && _mainField[i, j].Type == _mainField[i, topJ].Type)
						{
							if (!poetntialComboV.Contains(_mainField[i, topJ]))
							{
								poetntialComboV.Add(_mainField[i, topJ]);
							}
						}
						else
						{
							break;
						}
					}
					if (poetntialComboV.Count >= 3)
					{
						foreach (var item in poetntialComboV)
						{
							var allowAdd = true;
							foreach (var set in combosV)
							{
								if (set.Contains(item))
								{
									allowAdd = false;
									break;
								}
							}
							if(allowAdd)
								comboItems.Add(item);
						}
					}
					if (comboItems.Count > 0)
					{
						combosV.Add(comboItems);
					}
				}
			}
		}


		// Merges crossing runs and sorts the rest by length.
		return CalcualteFigureType(combosH, combosV);
	}


	/// <summary>
	/// Turns raw runs into typed combos. Each horizontal run that shares a piece with vertical runs
	/// becomes one cross around the shared piece. Vertical runs used that way are removed, and
	/// horizontal runs crossing them are marked so they are not handled again. Runs left over are
	/// sorted by length.
	/// </summary>
	ComboInfoContainer CalcualteFigureType(List<List<BaseItem>> combosH, List<List<BaseItem>> combosV)
	{
		
		var listChosenV = new List<List<BaseItem>>();
		var listAddedH = new List<List<BaseItem>>();

		
		var outputInfo = new ComboInfoContainer();

		foreach (var listH in combosH)
		{
			if (!listAddedH.Contains(listH))
			{
				// Each cross takes only the vertical runs through its own row.
				listChosenV.Clear();
				var isFound = false;

				BaseItem centralItem = null;
				foreach (var itemH in listH )
				{
					 
					foreach (var listV in combosV)
					{
						if (listV.Contains(itemH))
						{
							
							foreach (var itemV in listV)
							{
								foreach (var listH1 in combosH)
								{
									if (listH1.Contains(itemV) && !listAddedH.Contains(listH1))
									{
										listAddedH.Add(listH1);
									}
								}
							}
							// centralItem ends up as the last piece of listH found in a vertical
							// run.
							isFound = true;

							centralItem = itemH;
							
							if (!listChosenV.Contains(listV))
							{
								listChosenV.Add(listV);
							}
							
							break;
						}
					}
				}

				foreach (var list in listChosenV)
				{
					if (combosV.Contains(list))
					{
						combosV.Remove(list);
					}
				}

				if (isFound)
				{
					var info = new CombinationInfo();
					info.Center = centralItem;

					foreach (var item in listH)
					{
						if ((item != centralItem) && (!info.Items.Contains(item)))
							info.Items.Add(item);
					}
					foreach (var list1 in listChosenV)
					{
						foreach (var item1 in list1)
						{
							if ((item1 != centralItem) && (!info.Items.Contains(item1)))
							info.Items.Add(item1);
						}
					}
					
					// The count excludes the center. Three across and three down share one piece:
					// 2 + 2 = 4, a cross. Five across and three down: 4 + 2 = 6, super long.
					if (info.Items.Count >= 6)
					{
						// AddToHolder gets the list without the crossing piece, but it can still
						// move the center onto a swapped piece in that list.
						AddToHolder(info.Items, outputInfo, FigureType.SuperLong, centralItem);
					}
					else
					{
						outputInfo.Crosses.Add(info);
					}
					
				}
				else
				{
					// Runs below LONG_COUNT are plain, those below SUPER_LONG_COUNT are long, and
					// longer ones are super long.
					if (listH.Count < Constants.LONG_COUNT)
					{
						AddToHolder(listH, outputInfo, FigureType.Simple);
					}
					else if (listH.Count < Constants.SUPER_LONG_COUNT)
					{
						AddToHolder(listH, outputInfo, FigureType.LongHorizontal);
					}
					else
					{
						AddToHolder(listH, outputInfo, FigureType.SuperLong);
					}
				}
			}
		}

		// Only vertical runs not taken by a cross are left here.
		foreach (var listV in combosV)
		{
			if (listV.Count < Constants.LONG_COUNT)
			{
				AddToHolder(listV, outputInfo, FigureType.Simple);
			}
			else if (listV.Count < Constants.SUPER_LONG_COUNT)
			{
				AddToHolder(listV, outputInfo, FigureType.LongVertical);

			}
			else
			{
				AddToHolder(listV, outputInfo, FigureType.SuperLong);
			}
		}


		return outputInfo;
	}

	/// <summary>
	/// Chooses a combo's center and files it. The first swapped piece is preferred, then the
	/// second, then the middle item at index Count / 2, which is 2 for runs of 4 and 5. A special
	/// fish as center is replaced by the first plain fish in the list. If the center is still
	/// special, the combo is filed as Simple whatever type was asked for.
	/// </summary>
	void AddToHolder(List<BaseItem> list, ComboInfoContainer container,FigureType type, BaseItem center = null)
	{
		var comboInfo = new CombinationInfo();

		foreach (var item in list)
		{
			if (item == _firstSwapItem)
			{
				center = item;
				break;
			}
		}
		if (center == null)
		{
			foreach (var item in list)
			{
				if (item == _secondSwapItem)
				{
					center = item;
					break;
				}
			}
		}

		if (center == null )
		{
			var midle = list.Count / 2;
			center = list[midle];
		}

		if (center as Fish)
		{
			var fCenter = center as Fish;
			if (fCenter.GetSuperType() != FigureType.Simple)
			{
				foreach (var item in list)
				{
					if ((item as Fish).GetSuperType() == FigureType.Simple)
					{
						center = item;
						break;
					}
				}
			}
		}
		
		
		comboInfo.Center = center;

		foreach (var item in list)
		{
			if (item != center)
			{
				comboInfo.Items.Add(item);
			}
		}

		var needAdd = false;
		if (center as Fish)
		{
			if ((center as Fish).GetSuperType() != FigureType.Simple)
			{
				needAdd = true;
			}
		}


		if (!needAdd)
		{
			switch (type)
			{
				case FigureType.Simple:
					container.Simple.Add(comboInfo);
					break;
				case FigureType.Cross:
					container.Crosses.Add(comboInfo);
					break;
				case FigureType.LongHorizontal:
					container.LongHorizontal.Add(comboInfo);
					break;
				case FigureType.LongVertical:
					container.LongVertical.Add(comboInfo);
					break;
				case FigureType.SuperLong:
					container.SuperLong.Add(comboInfo);
					break;
			}
		}
		else
		{
			container.Simple.Add(comboInfo);
		}

		
		
	}

	/// <summary>
	/// Collects every piece of item's type that can match, except the two swapped pieces, around
	/// the super piece. For a super-long swap with a cross or long fish, each collected piece also
	/// takes that special type.
	/// </summary>
	ComboInfoContainer GetSameColorsItems(BaseItem item, BaseItem superItem, bool isSuperLongCombo = false)
	{
		var comboInfo = new ComboInfoContainer();
		var sameType = new CombinationInfo();
		
		sameType.Center = superItem;
		
		sameType.Items.Add(item);
		for (int i = 0; i < Constants.FIELD_SIZE; i++)
		{
			for (int j = 0; j < Constants.FIELD_SIZE; j++)
			{
				if (_mainField[i, j] != item && _mainField[i, j] != superItem &&
				    CheckCanMakeCombo(i, j) &&
				    _mainField[i, j].Type == item.Type)
				{
					sameType.Items.Add(_mainField[i, j]);
					if (isSuperLongCombo && item as Fish)
					{
						var type = (item as Fish).GetSuperType();
						if (type == FigureType.Cross || type == FigureType.LongHorizontal ||
						    type == FigureType.LongVertical)
						{
							(_mainField[i, j] as Fish).ChangeSuperType(type);
						}
					}
				}
			}
		}

		comboInfo.SameColor.Add(sameType);
		return comboInfo;
	}
	/// <summary>
	/// Picks a random fish colour and gathers every matching piece of it around superItem;
	/// GetSuperItems uses it for RunFish pieces.
	/// </summary>
	CombinationInfo GetSameColorsItemsRandom(BaseItem superItem)
	{
		var sameType = new CombinationInfo();
		
		sameType.Center = superItem;
		var replaceType = GetAvaliableRandomItem(ItemType.Hole);
		for (int i = 0; i < Constants.FIELD_SIZE; i++)
		{
			for (int j = 0; j < Constants.FIELD_SIZE; j++)
			{
				if (CheckCanMakeCombo(i, j) &&
				    _mainField[i, j].Type == replaceType)
				{
					sameType.Items.Add(_mainField[i, j]);
				}
			}
		}

		return sameType;
	}

	/// <summary>
	/// Appends every fish of one random colour to listToAdd and returns how many it added. Unlike
	/// the method above, it also takes fish in a conch or oil.
	/// </summary>
	public int GetRandomColorItems(List<BaseItem> listToAdd)
	{
		var result = 0;
		var replaceType = GetAvaliableRandomItem(ItemType.Hole);
		for (int i = 0; i < Constants.FIELD_SIZE; i++)
		{
			for (int j = 0; j < Constants.FIELD_SIZE; j++)
			{
				if (IsFish(_mainField[i, j].Type) &&
				    _mainField[i, j].Type == replaceType)
				{
					listToAdd.Add(_mainField[i, j]);
					result++;
				}
			}
		}

		return result;
	}

	/// <summary>
	/// Draws an integer from 1 to Count - 1 (the int overload of Random.Range excludes its upper
	/// bound) and casts it to ItemType. When prevType equals the draw, it steps up one, or down one
	/// at the top. Example with Count 6: draws come from 1 to 5, and a prevType equal to a draw of
	/// 5 gives 4.
	/// </summary>
	private ItemType GetAvaliableRandomItem(ItemType prevType = ItemType.Hole)
	{
		var avaliableTypes = FieldGenerator.GetAvailableFishColors();

		var result = UnityEngine.Random.Range(1, avaliableTypes.Count);

		if (prevType == ItemType.Hole)
			return (ItemType) result;
		
		if ((int) prevType == result)
		{
			if (result < avaliableTypes.Count - 1)
				result++;
			else if (result > 0)
				result--;

			return (ItemType) result;
		}
		else
		{
			return (ItemType) result;
		}
	}

	/// <summary>
	/// Every cell except the two pieces goes into one SameColor combo, whatever its type.
	/// </summary>
	ComboInfoContainer GetAllColorItems(BaseItem firstItem, BaseItem secondItem, ItemType firstType, ItemType secondType)
	{
		var comboInfo = new ComboInfoContainer();
		var sameType = new CombinationInfo();
		
		sameType.Center = firstItem;
		
		sameType.Items.Add(secondItem);
		for (int i = 0; i < Constants.FIELD_SIZE; i++)
		{
			for (int j = 0; j < Constants.FIELD_SIZE; j++)
			{
				if (_mainField[i, j] != firstItem && _mainField[i, j] != secondItem)
				{
					sameType.Items.Add(_mainField[i, j]);
				}
			}
		}

		comboInfo.SameColor.Add(sameType);
		return comboInfo;
	}

	/// <summary>
	/// The first piece becomes EigthStar and the second is reset to Simple. Both enter as Simple
	/// combos with no items. What is cleared beyond the two pieces is left to TilesDestroyer's
	/// handling of those types.
	/// </summary>
	ComboInfoContainer GetDoubleCrosses(Fish firstItem, Fish SecondItem)
	{
		var comboInfo = new ComboInfoContainer();
		
		var center = new CombinationInfo();
		
		firstItem.ChangeSuperType(FigureType.EigthStar);
		center.Center = firstItem;
		
		var center1 = new CombinationInfo();
		SecondItem.ChangeSuperType(FigureType.Simple);
		center1.Center = SecondItem;

		comboInfo.Simple.Add(center);
		comboInfo.Simple.Add(center1);
		
		return comboInfo;
	}
	
	ComboInfoContainer GetSixStarHorizontal(Fish firstItem, Fish secondItem)
	{
		var comboInfo = new ComboInfoContainer();
		
		var center = new CombinationInfo();
		
		firstItem.ChangeSuperType(FigureType.SixStarHorizontal);
		secondItem.ChangeSuperType(FigureType.Simple);
		center.Center = secondItem;
		center.Items.Add(firstItem);
		
		comboInfo.SixStarsHorizontal.Add(center);
		return comboInfo;
	}
	ComboInfoContainer GetSixStarVertical(Fish firstItem, Fish secondItem)
	{
		var comboInfo = new ComboInfoContainer();
		
		var center = new CombinationInfo();
		
		firstItem.ChangeSuperType(FigureType.SixStarVertical);
		secondItem.ChangeSuperType(FigureType.Simple);
		center.Center = secondItem;
		center.Items.Add(firstItem);
		
		comboInfo.SixStarsVertical.Add(center);
		return comboInfo;
	}

	/// <summary>
	/// Both pieces are set to Cross and go into one Simple combo, the first as center.
	/// </summary>
	ComboInfoContainer GetBombAround(Fish firstItem, Fish secondItem)
	{
		var comboInfo = new ComboInfoContainer();
		
		var center = new CombinationInfo();
		
		firstItem.ChangeSuperType(FigureType.Cross);
		secondItem.ChangeSuperType(FigureType.Cross);
		center.Center = firstItem;
		center.Items.Add(secondItem);
		
		comboInfo.Simple.Add(center);
		return comboInfo;
	}
	

	/// <summary>
	/// Used in win mode. Each RunFish gets a random-colour combo, and each long or cross fish
	/// becomes a lone Simple combo centered on itself. Super-long fish are not collected here.
	/// </summary>
	private ComboInfoContainer GetSuperItems()
	{
		
		var comboInfo = new ComboInfoContainer();

		for (int i=0; i < Constants.FIELD_SIZE; i++)
		{
			for (int j = 0; j < Constants.FIELD_SIZE; j++)
			{

				if (_mainField[i, j] != null)
				{
					if (_mainField[i,j].Type == ItemType.RunFish)
					{
						comboInfo.SameColor.Add(GetSameColorsItemsRandom(_mainField[i,j]));
					}

					if (IsFish(_mainField[i, j].Type))
					{
						var fish = _mainField[i, j] as Fish;
						CombinationInfo list = null;
						if (IsLongHorizontal(fish))
						{
							list =  new CombinationInfo();
							list.Center = _mainField[i, j];
						}
						else if (IsLongVertical(fish))
						{
							list = new CombinationInfo();
							list.Center = _mainField[i, j];
						}
						else if (IsCross(fish))
						{
							list = new CombinationInfo();
							list.Center = _mainField[i, j];
						}

						if (list != null)
						{
							comboInfo.Simple.Add(list);
						}
					}
				}
			}
		}

		return comboInfo;
	}


	/// <summary>
	/// Relies on every fish colour lying between FishRed and FishWhite in the ItemType order.
	/// </summary>
	public bool IsFish(ItemType type)
	{
		if ((type >= ItemType.FishRed) && (type <= ItemType.FishWhite))
		{
			return true;
		}
		return false;
	}

	/// <summary>
	/// These four types are the ones AddBottomItems checks for leaving the board.
	/// </summary>
	public bool IsBottomItem(ItemType type)
	{
		return type == ItemType.Boot || type == ItemType.Bottle || type == ItemType.Wheel || type == ItemType.Anchor;
	}

	/// <summary>
	/// These four predicates each compare one fish's GetSuperType with a single figure type.
	/// </summary>
	bool IsSuperLong(Fish item)
	{
		if (item.GetSuperType() == FigureType.SuperLong)
		{
			return true;
		}
		return false;
	}

	bool IsLongHorizontal(Fish item)
	{
		if (item.GetSuperType() == FigureType.LongHorizontal)
		{
			return true;
		}
		return false;
	}

	public bool IsLongVertical(Fish item)
	{
		if (item.GetSuperType() == FigureType.LongVertical)
		{
			return true;
		}
		return false;
	}

	public bool IsCross(Fish item)
	{
		if (item.GetSuperType() == FigureType.Cross)
		{
			return true;
		}
		return false;
	}

	/// <summary>
	/// Adds a bottom item to DownItems when no cell below it in its column holds a fish or a Boot.
	/// Empty cells and other types do not stop it. Example: a Bottle at row 5 above a hole and an
	/// empty cell is added.
	/// </summary>
	void AddBottomItems(ComboInfoContainer containerToAdd)
	{
		for (int i = 0; i < Constants.FIELD_SIZE; i++)
		{
			for (int j = 0; j < Constants.FIELD_SIZE; j++)
			{
				if (_mainField[i, j] != null && IsBottomItem(_mainField[i, j].Type))
				{
					var add = false;
					for (int k = j + 1; k < Constants.FIELD_SIZE; k++)
					{
						if (_mainField[i, k] != null)
						{
							if (IsFish(_mainField[i, k].Type) ||  (_mainField[i, k].Type == ItemType.Boot))
							{
								add = true;
								break;
							}
						}
					}
					if(!add)
						containerToAdd.DownItems.Add(_mainField[i,j]);
				}
			}
		}
	}

	/// <summary>
	/// For each cell and each neighbour, asks whether moving the neighbour into the cell would line
	/// up three, in both directions. It then checks special-piece pairings. It returns on the first
	/// hit, so _hintingItems keeps that pair.
	/// </summary>
	private bool CheckPossibleMoves()
	{
		var i = 0;
		var j = 0;

		for (i = 0; i < Constants.FIELD_SIZE; i++)
		{
			for (j = 0; j < Constants.FIELD_SIZE; j++)
			{
				if ((i < Constants.FIELD_SIZE - 1 )  && CheckMatching(i, j, _mainField[i + 1, j] as SelectableItem, i + 1, j))
				{
					return true;
				}
				if ((i > 0 )&& CheckMatching(i, j, _mainField[i - 1, j] as SelectableItem, i - 1, j))
				{
					return true;
				}
				if ((j < Constants.FIELD_SIZE - 1) && CheckMatching(i, j, _mainField[i, j + 1] as SelectableItem, i, j + 1, true))
				{
					return true;
				}
				if ( ( j > 0) && CheckMatching(i, j, _mainField[i, j - 1] as SelectableItem, i, j - 1, true))
				{
					return true;
				}
				if ( (i < Constants.FIELD_SIZE - 1) && CheckMatching(i, j, _mainField[i + 1, j] as SelectableItem, i + 1, j, true))
				{
					return true;
				}
				if ( (i > 0) && CheckMatching(i, j, _mainField[i - 1, j] as SelectableItem, i - 1, j, true))
				{
					return true;
				}
				if ( ( j < Constants.FIELD_SIZE - 1 ) && CheckMatching(i, j, _mainField[i, j + 1] as SelectableItem, i, j + 1))
				{
					return true;
				}
				if (( j > 0 )&& CheckMatching(i, j, _mainField[i, j - 1] as SelectableItem, i, j - 1))
				{
					return true;
				}
				// CheckSuperLong checks its own bounds; the calls above are guarded because they
				// read the neighbour from _mainField first.
				if (CheckSuperLong(i, j, i,j + 1))
				{
					return true;
				}
				if (CheckSuperLong(i, j, i + 1, j))
				{
					return true;
				}
				if (CheckSuperLong(i, j, i, j - 1))
				{
					return true;
				}
				if (CheckSuperLong(i, j, i - 1, j))
				{
					return true;
				}
			}
		}
		return false;
	}

	/// <summary>
	/// True when (i, j) holds a super-long fish next to a fish, or a long or cross fish next to
	/// another long or cross fish, with both pieces able to move. A hit stores the pair as the
	/// hint.
	/// </summary>
	public bool CheckSuperLong(int i, int j, int sI, int sJ)
	{
		_hintingItems = new List<BaseItem>();
		if (sI >=0 && sJ >= 0 && sI < Constants.FIELD_SIZE && sJ < Constants.FIELD_SIZE)
		{
			if (_mainField[i, j] as Fish)
			{
				var first = _mainField[i, j] as Fish;

				switch (first.GetSuperType())
				{
					case FigureType.SuperLong:

						if (CheckCanMove(sI, sJ) && IsFish(_mainField[sI, sJ].Type) && CheckCanMove(i,j))
						{
							_hintingItems.Add(first);
							_hintingItems.Add(_mainField[sI, sJ]);
							return true;
						}
						break;

					case FigureType.LongHorizontal:
					case FigureType.LongVertical:
					case FigureType.Cross:
						
						if (CheckCanMove(sI, sJ) && CheckCanMove(i,j) && _mainField[sI, sJ] as Fish)
						{
							var second = _mainField[sI, sJ] as Fish;
							if (second.GetSuperType() == FigureType.Cross ||
							    second.GetSuperType() == FigureType.LongVertical ||
							    second.GetSuperType() == FigureType.LongHorizontal)
							{
								_hintingItems.Add(first);
								_hintingItems.Add(second);
								return true;
							}
						}
						break;
				}
			}
		}
		return false;
	}
	
	/// <summary>
	/// Asks whether item, moved into (i, j), would have two matching pieces in a row along one
	/// line. vertical false scans (i, j±k), true scans (i±k, j), for k up to 2. Item itself is
	/// never counted, and out-of-range cells neither count nor reset the tally.
	/// </summary>
	private bool CheckMatching(int i, int j, SelectableItem item, int sI, int sJ, bool vertical = false)
	{
		_hintingItems = new List<BaseItem>();
		var baseItem = _mainField[i, j];

		if (!CheckCanMove(i,j))
		{
			return false;
		}
		if (!CheckCanMove(sI, sJ))
		{
			return false;
		}


		if (item == null || baseItem == null)
			return false;
		
		var similarItems = new List<SelectableItem>();

		if (!vertical)
		{

			// Offset 0 is skipped without a reset, so a piece on each side counts as a pair.
			// Examples: matches at -1 and +1 give 2, true. -2 red, -1 blue, +1 red resets at -1
			// and ends at 1, false.
			for (var iI = -2; iI <= 2; iI++)
			{
				if (iI == 0)
					continue;
				
				if (j + iI >= 0 && j + iI < Constants.FIELD_SIZE && _mainField[i, j + iI] == null)
				{
					similarItems = new List<SelectableItem>();
					
				} else {
					if (j + iI >= 0 && j + iI < Constants.FIELD_SIZE)
					{
						if (!IsFish(_mainField[i, j + iI].Type))
						{
							similarItems = new List<SelectableItem>();
							continue;
						}
						
						if (_mainField[i, j + iI].Type == item.Type && _mainField[i,j + iI]!= item && CheckCanMakeCombo(i, j + iI))
						{
							similarItems.Add(_mainField[i, j + iI] as SelectableItem);	
						}	
						else
						{
							similarItems = new List<SelectableItem>();
						}
					}
					
				
					if (similarItems.Count == 2)
					{
						break;
					}
				}
			}

		}
		else
		{
			for (var iI = -2; iI <= 2; iI++)
			{
				if (iI == 0)
					continue;
				
				if (i + iI >= 0 && i + iI < Constants.FIELD_SIZE && _mainField[i + iI, j] == null)
				{
					similarItems = new List<SelectableItem>();
				}else{
					
					if (i + iI >= 0 && i + iI < Constants.FIELD_SIZE)
					{
						if (!IsFish(_mainField[i + iI, j].Type))
						{
							similarItems = new List<SelectableItem>();
							continue;
						}
						
						if (_mainField[i + iI, j].Type == item.Type && _mainField[i + iI,j] != item && CheckCanMakeCombo(i + iI,j))
						{
							similarItems.Add(_mainField[i + iI, j] as SelectableItem);	
						}	
						else
						{
							similarItems = new List<SelectableItem>();
						}
					}
				
					if (similarItems.Count == 2)
					{
						break;
					}
				}
			}
		}
		if (similarItems.Count == 2)
		{
			_hintingItems.Add(item);
			if (_mainField[i, j] as SelectableItem)
			{
				_hintingItems.Add(_mainField[i, j] as SelectableItem);
			}
			return true;
		}

		return false;
	}
	
	/// <summary>
	/// Empty cells count as movable. Fish are blocked by an aquarium, conch or oil; turtles follow
	/// their CanMove flag. Any other MovingItem can move, and everything else cannot.
	/// </summary>
	bool CheckCanMove(int i, int j)
	{
		if (_mainField[i, j] == null)
			return true;
		if (_mainField[i, j] as Fish)
		{
			var fish = _mainField[i, j] as Fish;
			return !fish.IsInAquarium() && !fish.IsInConch() && !fish.IsInOil();
		}
		if (_mainField[i, j] as Turtle)
		{
			return (_mainField[i, j] as Turtle).CanMove;
		}
		if (_mainField[i, j] as MovingItem)
		{
			return true;
		}
		return false;
	}

	/// <summary>
	/// Only fish outside a conch or oil can match. A fish in an aquarium can still match, though
	/// CheckCanMove keeps it in place.
	/// </summary>
	bool CheckCanMakeCombo(int i, int j)
	{
		if (IsFish(_mainField[i, j].Type))
		{
			if (_mainField[i, j] as Fish)
			{
				var fish = _mainField[i, j] as Fish;
				return !fish.IsInConch() && !fish.IsInOil();
			}
		}

		return false;
	}


	/// <summary>
	/// Stops the current jump and clears both flags, so nothing shows until StartHint runs again.
	/// </summary>
	void StopHint()
	{
		foreach (var item in _hintingItems)
		{
			(item as SelectableItem).StopJumpAnim();
		}
		_isHintStarted = false;
		_isHintShowed = false;
	}

	void StartHint()
	{
		_isHintStarted = true;
		_hintTimer = 0;
		_isHintShowed = false;
	}

	/// <summary>
	/// Runs one turtle round from the bottom row up. Each turtle not yet updated destroys the first
	/// piece below it that Turtle.CanPress accepts and becomes movable. A turtle with only holes
	/// below is removed at once with IsGetTask cleared. Afterwards gravity runs and new turtles are
	/// spawned. Returns whether anything was queued.
	/// </summary>
	bool TurtleLogic()
	{
		var toDestroy = new List<BaseItem>();

		var allTurtles = new List<Turtle>();

		for (int i = Constants.FIELD_SIZE - 1; i >= 0; --i)
		{
			for (int j = 0; j < Constants.FIELD_SIZE; ++j)
			{
				if (_mainField[j, i] != null && _mainField[j,i] as Turtle)
				{
					var turtle = (_mainField[j, i] as Turtle);
					allTurtles.Add(turtle);
					if (!turtle.WasUpdate)
					{
						// Scans down the column, skipping the turtle's own cell and pieces that
						// CanPress rejects.
						for (int hi = i; hi < Constants.FIELD_SIZE; hi++)
						{
							if (i != hi && _mainField[j,hi] != null && Turtle.CanPress(_mainField[j, hi]))
							{
								toDestroy.Add(_mainField[j, hi]);
								turtle.CanMove = true;
								break;
							}
						}

						if (IsOnBottom(turtle.Coords.I, turtle.Coords.J))
						{
							turtle.IsGetTask = false;
							turtle.FastDestroy = true;
							toDestroy.Add(turtle);
						}
					}
				}
			}
		}
		

		
		// Runs even when the list is empty, so gravity and turtle spawning always follow.
		_tilesDestroyer.PureDestroyItems(toDestroy, () =>
		                               {
			                               MoveButtom(GenerateNewTurtles);
		                               });

		

		if (toDestroy.Count == 0)
			return false;

		return true;


	}

	/// <summary>
	/// Picks columns with no turtle whose top piece can be pressed, and shuffles them. It takes the
	/// top piece of each until _turtlesToGenerateCount runs out, destroys those pieces, and then
	/// fills the freed cells with turtles.
	/// </summary>
	void GenerateNewTurtles()
	{
		var turtleCols = new List<int>();

		for (int i = 0; i < Constants.FIELD_SIZE; i++)
		{
			if (CanSpawnTurtleAtCol(i))
			{
				turtleCols.Add(i);
			}
		}

		// Each pass is a Fisher–Yates shuffle, with the swap index drawn from i to the end; the
		// order is shuffled three times.
		for (var shuffleCount = 0; shuffleCount < 3; ++shuffleCount)
		{
			for (int i = 0; i < turtleCols.Count; i++)
			{
				var temp = turtleCols[i];
				var swapIndex = UnityEngine.Random.Range(i, turtleCols.Count);

				turtleCols[i] = turtleCols[swapIndex];
				turtleCols[swapIndex] = temp;
			}
		}
		
		
		
		var turtles = new List<BaseItem>();
		for (int i = 0; i < turtleCols.Count; i++)
		{
			if (_turtlesToGenerateCount > 0)
			{
				var turtle = GetTopItemInCol(turtleCols[i]);
				if (turtle != null)
				{
					turtles.Add(turtle);
					--_turtlesToGenerateCount;
				}
			}
			else
			{
				break;
			}
		}

		_tilesDestroyer.PureDestroyItems(turtles, FillFreeTilesWithTurtles);
	}

	/// <summary>
	/// Fills every cell that is null at this point with a new turtle, placed above the board as in
	/// MoveButtom. It marks each as updated so TurtleLogic skips it this round, and then continues
	/// the chain in OnItemsGenerated.
	/// </summary>
	void FillFreeTilesWithTurtles()
	{
		_itemsMoveController.Prepare();

		var vMax = new int[Constants.FIELD_SIZE];
		var generate = new bool[Constants.FIELD_SIZE, Constants.FIELD_SIZE];
		
		for (var j = 0; j < Constants.FIELD_SIZE; ++j)
		{
			for (var i = 0; i < Constants.FIELD_SIZE; ++i)
			{
				if (_mainField[j, i] == null)
				{
					vMax[j] = i;
					generate[j, i] = true;
				}
			}
		}
		
		for (var firstI=0; firstI < Constants.FIELD_SIZE; firstI++)
		{
			for (var firstJ = 0; firstJ < Constants.FIELD_SIZE; firstJ++)
			{
				if (generate[firstI, firstJ])
				{

					BaseItem commonItem = FieldGenerator.GenerateTurtle();
					(commonItem as Turtle).WasUpdate = true;
					ItemType firstType = ItemType.Turtle;
					ItemCoords freeSlot = new ItemCoords(firstI, firstJ);

					Vector3 oldPos = commonItem.GetLocalPosition(freeSlot);

					Vector3 localPos = new Vector3(oldPos.x, (vMax[firstI] + 1 - firstJ) * Constants.CELL_SIZE, 0);

					

					commonItem.InitAtPosition(freeSlot, localPos, FieldParent, firstType, this);
				
					_mainField[firstI, firstJ] =  commonItem;

					_itemsMoveController.AddItemToMove(new MoveInfo(commonItem as MovingItem, freeSlot));
				}
			}
		}

		_itemsMoveController.StartMove(OnItemsGenerated);
	}

	/// <summary>
	/// Counts the cells holding the given type.
	/// </summary>
	int GetTileCount(ItemType itype)
	{
		var counter = 0;
		for (int i = 0; i < Constants.FIELD_SIZE; i++)
		{
			for (int j = 0; j < Constants.FIELD_SIZE; j++)
			{
				if (_mainField[i, j] != null && _mainField[i, j].Type == itype)
				{
					counter++;
				}
			}
		}
		return counter;
	}

	public  bool IsOnBottom(int I, int J)
	{
		var isBottom = true;

		for (var i = J + 1; i < Constants.FIELD_SIZE; ++i)
		{
			if (_mainField[I, i].Type != ItemType.Hole)
			{
				isBottom = false;
			}
		}

		return isBottom;
	}

	/// <summary>
	/// A column qualifies when it has no turtle and its topmost non-hole piece passes
	/// Turtle.CanPress. A column of only holes also passes, but GetTopItemInCol then returns null
	/// and it is skipped.
	/// </summary>
	bool CanSpawnTurtleAtCol(int col)
	{
		var isCanGenerate = true;
		for (var i = 0; i < Constants.FIELD_SIZE; ++i)
		{
			if (_mainField[col, i] != null && _mainField[col, i].Type == ItemType.Turtle)
			{
				isCanGenerate = false;
			}
		}
		for (var i = 0; i < Constants.FIELD_SIZE; ++i)
		{
			if (_mainField[col, i] != null && _mainField[col, i].Type != ItemType.Hole)
			{
				if (!Turtle.CanPress(_mainField[col, i]))
				{
					isCanGenerate = false;
				}
				break;
			}
		}
		return isCanGenerate;
	}

	/// <summary>
	/// Returns the first non-hole piece from row 0 down, or null when there is none.
	/// </summary>
	BaseItem GetTopItemInCol(int col)
	{
		for (var i = 0; i < Constants.FIELD_SIZE; ++i)
		{
			if (_mainField[col, i] != null && _mainField[col, i].Type != ItemType.Hole)
			{
				return _mainField[col, i];
			}
		}
		return null;
	}

	/// <summary>
	/// Collects the plain fish next to each oiled fish and oils one at random, unless oil was
	/// damaged this turn. A fish next to two oiled fish is collected twice, which doubles its
	/// chance.
	/// </summary>
	void CreateOil()
	{
		var fishes = new List<Fish>();
		for (int i = 0; i < Constants.FIELD_SIZE; i++)
		{
			for (int j = 0; j < Constants.FIELD_SIZE; j++)
			{
				if (_mainField != null && _mainField[i, j] as Fish)
				{
					var fish = _mainField[i, j] as Fish;
					if (fish.IsInOil())
					{
						GetNearFishClear(fish.Coords, fishes);
					}
				}
			}
		}

		if (fishes.Count > 0)
		{
			var rand = UnityEngine.Random.Range(0, fishes.Count);
			if (!_isOilDamagedInThisTurn)
			{
				SoundManager.PlaySound(SoundType.Sand);
				fishes[rand].SetOilState(true);
			}
		}
	}
	/// <summary>
	/// Returns true if echinus effect works	
	/// </summary>
	bool InformEchinus()
	{
		// Every echinus fish counts down: |= evaluates both sides, so each call runs even after
		// one returns true. The effect plays at the last echinus fish scanned, with (3, 3) used
		// only until one is found.
		var returnState = false;
		var center = new ItemCoords(3,3);
		for (int i = 0; i < Constants.FIELD_SIZE; i++)
		{
			for (int j = 0; j < Constants.FIELD_SIZE; j++)
			{
				if (_mainField != null && _mainField[i, j] as Fish)
				{
					var fish = _mainField[i, j] as Fish;
					if (fish.IsEchinus())
					{
						returnState |= fish.DecreaseEchinus();
						center = fish.Coords;
					}
				}
			}
		}

		if (returnState)
		{
			_echinusEffect = true;
			
			SoundManager.PlaySound(SoundType.ExplosionBomb);
			ParticlesController.ShowEchinusEffect(center, OnEhinusEffectFinihes);
		}


		return returnState;
	}

	/// <summary>
	/// The task learns of the explosion only after the particle effect ends.
	/// </summary>
	void OnEhinusEffectFinihes()
	{
		_echinusEffect = false;
		TaskController.ReportEchinusExplode();
	}

	/// <summary>
	/// Keeps neighbours from GetLittleCrossFish that can match, are plain, and are not in an
	/// aquarium.
	/// </summary>
	void GetNearFishClear(ItemCoords center, List<Fish> listToAdd)
	{
		var container = new List<Fish>();
		_tilesDestroyer.GetLittleCrossFish(center, container);

		foreach (var fish in container)
		{
			var isSuper = false;
			var isInAq = false;
			if (fish != null)
			{
				if (fish.GetSuperType() != FigureType.Simple)
				{
					isSuper = true;
				}
				if (fish.IsInAquarium())
				{
					isInAq = true;
				}
			}
			
			if (CheckCanMakeCombo(fish.Coords.I, fish.Coords.J) && !isSuper && !isInAq)
			{
				listToAdd.Add(fish);	
			}
		}
	}

	public void OnOilDamaged()
	{
		_isOilDamagedInThisTurn = true;
	}

	/// <summary>
	/// Replaces the hint pieces and starts their jump at once, without the timer. Cells that are
	/// empty or not selectable are skipped, and the next CheckPossibleMoves replaces the list
	/// again.
	/// </summary>
	public void ForceHintItems(List<ItemCoords> coordList)
	{
		foreach (var item in _hintingItems)
		{
			(item as SelectableItem).StopJumpAnim();
		}
		_hintingItems.Clear();

		foreach (var coords in coordList)
		{
			if (_mainField[coords.I, coords.J] != null)
			{
				var selectable = _mainField[coords.I, coords.J] as SelectableItem;
				if (selectable != null)
				{
					_hintingItems.Add(selectable);
				}
			}
		}

		foreach (var item in _hintingItems)
		{
			(item as SelectableItem).StartJumpAnim();
		}
	}

	/// <summary>
	/// Opens one TilesDestroyer sequence with the pieces GetHorizontalAndRun collects from coords,
	/// and returns them. ReportDolphinCollides then damages pieces within that sequence, and
	/// ReportDolphinFinished closes it.
	/// </summary>
	public List<BaseItem> UseDolphin(ItemCoords coords, Dolphin dolphin)
	{
		StopHint();

		var tileList = new List<BaseItem>();
		_tilesDestroyer.GetHorizontalAndRun(coords, tileList, false);

		_tilesDestroyer.PrepareDestroySequence(tileList, dolphin.OnTilesDestroyed);
		return tileList;
	}

	public void ReportDolphinCollides(BaseItem item)
	{
		_tilesDestroyer.DamageItemInSequence(item);
	}

	public void ReportDolphinFinished()
	{
		// OnCombosDestroyed starts gravity before the damage sequence is closed.
		OnCombosDestroyed();
		_tilesDestroyer.EndDamageSequence();
	}

	/// <summary>
	/// Opens a destroy sequence holding only the chosen piece, with the hoop's callback.
	/// </summary>
	public void PrepareHoop(SelectableItem item, Hoop hoop)
	{
		StopHint();
		var list = new List<BaseItem>();
		list.Add(item);
		_tilesDestroyer.PrepareDestroySequence(list, hoop.OnTileDestroyed);
	}

	/// <summary>
	/// Destroys 27 random cells as one Simple combo centered on the first one drawn, then continues
	/// the chain in OnCombosDestroyed.
	/// </summary>
	public void UseHoop()
	{
		var list = Get27RandomTiles();
		var comboContainer = new ComboInfoContainer();
		var combination = new CombinationInfo();
		combination.Center = list[0];
		list.RemoveAt(0);
		
		combination.Items.AddRange(list);
		
		comboContainer.Simple.Add(combination);
		_tilesDestroyer.StartDestroyAnimation(comboContainer, OnCombosDestroyed);
	}

	/// <summary>
	/// Draws 27 cells without repeats, removing each pick from the pool. The board must have at
	/// least 27 cells, or allItems runs out before the loop ends. Null cells can be drawn.
	/// </summary>
	private List<BaseItem> Get27RandomTiles()
	{
		var allItems = new List<BaseItem>();
		for (int i = 0; i < Constants.FIELD_SIZE; i++)
		{
			for (int j = 0; j < Constants.FIELD_SIZE; j++)
			{
				allItems.Add(_mainField[j,i]);
			}
		}

		var result = new List<BaseItem>();

		for (int i = 0; i < 27; i++)
		{
			var rand = UnityEngine.Random.Range(0, allItems.Count);
			result.Add(allItems[rand]);
			allItems.RemoveAt(rand);
		}
		
		return result;
	}

	/// <summary>
	/// Mirrors ReportDolphinFinished: gravity starts first, then the damage sequence is closed.
	/// </summary>
	public void EndHoop()
	{
		OnCombosDestroyed();
		_tilesDestroyer.EndDamageSequence();
	}
}
