/*
 * Shared base for level windows. It shows three mode buttons (normal, jar, time), the content
 * group for the selected mode, and a mini leaderboard with the player's score. CurrentType is the
 * selected mode, _openedLevelType is the furthest mode unlocked, and _conches counts passed modes.
 * RefreshGraphicsSocial fills the board from local data, applies any cached friends' scores and
 * asks SocialWorker for fresh ones. Those come back through OnFriendScoreRecieved while the window
 * is enabled. Avatar textures from the shared AvatarLoader go to the MiniTopController.
 */
using UnityEngine;

public class BaseLevelWindow : BaseWindow
{
    public TextMeshController HeaderText;
    public tk2dUIItem FirstButton;
    public tk2dUIItem SecondButton;
    public tk2dUIItem ThirdButton;
    public tk2dUIItem CloseButton;

    public tk2dUIItem PlayButton;
    public GUILocalizedText PlayButtonText;

    public GameObject NormalModeGroup;
    public GameObject JarModeGroup;
    public GameObject TimeModeGroup;

    public tk2dSprite[] ButtonsRounds;
    public tk2dSprite[] ButtonsConches;

    public MiniTopController TopController;
    public GameObject YourScoreParent;
    public TextMeshController ScoreLabel;
    public TextMeshController[] ModeTextCommon;

    public GameObject VersusGroup;
    public Transform StarsGroup;


    protected LevelType CurrentType;
    protected LevelType _openedLevelType;
    protected int _conches;
    private AvatarLoader _loader;
    /// <summary>
    /// -1 means no score was passed to RefreshGraphicsSocial, so saved scores are shown instead.
    /// </summary>
    private int _currentScore = -1;

    public BaseLevelWindow()
	{
	}

    private void RefreshModeButtonGraphics(
        tk2dSprite roundSprite,
        tk2dSprite seashellSprite,
        bool isSelected,
        bool isActive,
        bool isPassed
        )
    {
        // An inactive mode shows both disabled sprites, whatever its selection or pass state.
        if (isActive) {
            if (isSelected)
            {
                roundSprite.SetSprite("bgSeashellActive");
            }
            else
            {
                roundSprite.SetSprite("bgSeashell");
            }

            if (isPassed)
            {
                seashellSprite.SetSprite("seashell");
            }
            else
            {
                seashellSprite.SetSprite("seashellDisabled");
            }
        } else {
            roundSprite.SetSprite("bgSeashellDisabled");
            seashellSprite.SetSprite("seashellDisabled");
        }
    }

    protected void RefreshGraphicsSocial (int level, int season, int score = -1)
	{
		SocialWorker sWorker = AppController.GetInstance ().SocialWorker;
		VersusGroup.SetActive (false);
		MiniTopPersonData me = new MiniTopPersonData ();
		me.Name = LangManager.GetText (LangElement.TopPlayerStub);
		// The player's own score uses currentSeason and currentLevel from AppController, not the
		// season and level arguments used for friends' scores below.
		me.Score = UserDataHolder.GetScoreForLevel (AppController.GetInstance ().currentSeason,
		                                            AppController.GetInstance ().currentLevel);
		// The first fill shows only the local player, under a stub name, with no friends.
		TopController.Init (me, null);
		YourScoreParent.gameObject.SetActive (true);
		if (score != -1) {
			ScoreLabel.Text = score.ToString ();
			_currentScore = score;
		} else {
			ScoreLabel.Text = UserDataHolder.GetScoreForLevel (AppController.GetInstance ().currentSeason,
			                                                   AppController.GetInstance ().currentLevel).ToString ();	
		}
		ScoreLabel.Commit ();
		if (sWorker.IsLogined ()) {
            SocialProfile profile = sWorker.GetCurrentSocialProfile();
            if (profile != null)
            {
                me.Name = profile.Name;
                me.PictureUrl = profile.PictureUrl;
                me.Id = profile.Uid;
            }
            
			// Cached scores are shown at once. GetFriendsScore then fetches again, and its result
			// reaches OnFriendScoreRecieved, which redraws the board.
			FriendsLevelScore friendsScore = sWorker.GetCachedFriendsScore (season, level);
			if (friendsScore != null && profile != null) {
				OnFriendScoreRecieved (friendsScore);
			}
			sWorker.GetFriendsScore (season, level);
		}
	}

    protected void EnableContent(LevelType type)
    {
        switch (type)
        {
            case LevelType.Normal:
                NormalModeGroup.SetActive(true);
                JarModeGroup.SetActive(false);
                TimeModeGroup.SetActive(false);
                // Only Normal refreshes the play button text. Jar and Time write the mode text
                // into slots 0 and 1 of ModeTextCommon, so that array needs at least two entries.
                PlayButtonText.UpdateText(null);
                break;
            case LevelType.Jar:
                NormalModeGroup.SetActive(false);
                JarModeGroup.SetActive(true);
                TimeModeGroup.SetActive(false);
                ModeTextCommon[0].Text = LangManager.GetText(LangElement.ModeText);
                ModeTextCommon[0].Commit();
                break;
            case LevelType.Time:
                NormalModeGroup.SetActive(false);
                JarModeGroup.SetActive(false);
                TimeModeGroup.SetActive(true);
                ModeTextCommon[1].Text = LangManager.GetText(LangElement.ModeText);
                ModeTextCommon[1].Commit();
                break;
        }
    }

	private void RefreshButtonsGraphics ()
	{
		// Unlocking is cumulative: an opened Normal enables the first button, Jar the first two
		// and Time all three. A button is marked passed when _conches is greater than its index,
		// so _conches = 2 marks the first two.
		bool[] acitveState = new bool[3] {false, false, false};
		
		switch (_openedLevelType) {
		case LevelType.Normal:
			acitveState [0] = true;
			break;
		case LevelType.Jar:
			acitveState [0] = true;
			acitveState [1] = true;
			break;
		case LevelType.Time:
			acitveState [0] = true;
			acitveState [1] = true;
			acitveState [2] = true;
			break;
		}
		RefreshModeButtonGraphics (ButtonsRounds [0], ButtonsConches [0], CurrentType == LevelType.Normal, acitveState [0], _conches > 0);
		RefreshModeButtonGraphics (ButtonsRounds [1], ButtonsConches [1], CurrentType == LevelType.Jar, acitveState [1], _conches > 1);
		RefreshModeButtonGraphics (ButtonsRounds [2], ButtonsConches [2], CurrentType == LevelType.Time, acitveState [2], _conches > 2);
	}
	
	
	#region Обработка выбора типа игры уровня.

	/// <summary>
	/// Virtual. Sets CurrentType before redrawing, because RefreshButtonsGraphics reads it for the
	/// selected state.
	/// </summary>
	protected virtual void ChangeCurrentLevelType (LevelType type)
	{
		CurrentType = type;
		RefreshGraphicsForCurrentType (type);
		RefreshButtonsGraphics ();
	}
	protected void RefreshGraphicsForCurrentType (LevelType type)
	{
		EnableContent (type);
	}
	protected bool isCanSelectJarType ()
	{
		// Jar can be selected once Jar or Time is opened, matching the cumulative unlock.
		return _openedLevelType == LevelType.Jar || _openedLevelType == LevelType.Time;
	}
	protected bool isCanSelectTimeType ()
	{
		return _openedLevelType == LevelType.Time;
	}
	#endregion
	#region Обработка событий окна.
	protected virtual void OnEnable ()
	{
		AppController.GetInstance ().SocialWorker.OnFriendScoreRecieved += OnFriendScoreRecieved;
		FindAvatarLoader ();
		_loader.OnAvatarLoaded += OnAvatarLoaded;
	}
	
	protected virtual void OnDisable ()
	{
		AppController.GetInstance ().SocialWorker.OnFriendScoreRecieved -= OnFriendScoreRecieved;
		FindAvatarLoader ();
		_loader.OnAvatarLoaded -= OnAvatarLoaded;
	}
	protected virtual void OnFriendScoreRecieved (FriendsLevelScore result)
	{
		VersusGroup.SetActive (false);
        SocialProfile profile = AppController.GetInstance().SocialWorker.GetCurrentSocialProfile();
		// Responses for any other season or level, or that arrive with no current profile, are
		// ignored, so they leave the board as it is.
		if (result != null 
		    && result.Season == AppController.GetInstance ().currentSeason 
		    && result.Level == AppController.GetInstance ().currentLevel
            && profile != null
            )
        {
			MiniTopPersonData me = new MiniTopPersonData {
				Name = profile.Name,
				Score = UserDataHolder.GetScoreForLevel (AppController.GetInstance ().currentSeason,
				                                         AppController.GetInstance ().currentLevel),
				PictureUrl = profile.PictureUrl,
                Id = profile.Uid
			};
			// Each friend entry copies name, picture, uid and score, in the order the result lists
			// them.
			MiniTopPersonData[] friends = new MiniTopPersonData[result.Friends.Count];
			for (int i = 0; i < friends.Length; i++) {
				friends [i] = new MiniTopPersonData ();
				friends [i].Name = result.Friends [i].profile.Name;
				friends [i].PictureUrl = result.Friends [i].profile.PictureUrl;
				friends [i].Score = result.Friends [i].Score;
				friends [i].Id = result.Friends[i].profile.Uid;	
			}
			TopController.Init (me, friends);
			YourScoreParent.gameObject.SetActive (true);
			// A score passed to RefreshGraphicsSocial takes priority over the saved one.
			if (_currentScore != -1) {
				ScoreLabel.Text = _currentScore.ToString ();	
			} else {
				ScoreLabel.Text = UserDataHolder.GetScoreForLevel (AppController.GetInstance ().currentSeason,
				                                                   AppController.GetInstance ().currentLevel).ToString ();	
			}
			ScoreLabel.Commit ();
		}
	}
	
	private void OnAvatarLoaded (LoadedAvatarData data)
	{
		// Every loaded avatar is passed to the leaderboard without filtering.
		TopController.OnAvatarLoaded (data);
	}
	
	private void FindAvatarLoader ()
	{
		if (_loader == null) {
			_loader = AppController.GetInstance ().AvatarLoader;
		}
	}
	#endregion
}
