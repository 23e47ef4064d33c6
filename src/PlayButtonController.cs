/*
 * Drives one level-select button, showing the level number, a locked or passed look, and the
 * conches and stars earned. Start labels the button from the inspector's SeasonNumber and
 * LevelNumber, as a regular or a bonus level. A regular button is unlocked by SetLevelActive,
 * which compares it with the player's reached season and level. A bonus button is unlocked by
 * SetBonusLevelActive from a conch total, which also updates its chest. RefreshGraphics reads
 * _isActiveButton, so both setters assign that field before redrawing.
 */
using UnityEngine;

public class PlayButtonController : MonoBehaviour
{

	public TextMesh LevelNumberTextMesh;
	public tk2dSprite MainSprite;
	public bool IsBonus;
	public int LevelNumber;
	public int SeasonNumber;

	bool _isActiveButton;

	public GameObject[] Conches;
	public GameObject ConchBackground;
	public tk2dSprite LockIcon;

	public GameObject[] Stars;
	public GameObject StarBackground;

	public ChestController Chest;

	void Start ()
	{
	if (!IsBonus) {
			SetLevelNumber (SeasonNumber, LevelNumber);
		} else {
			SetBonusLevelNumber (SeasonNumber, LevelNumber);
		}
	}

	public void SetLevelNumber (int seasonNumber, int levelNumber)
	{
		LevelNumber = levelNumber;
		SeasonNumber = seasonNumber;
		RefreshText ();
	}

	void RefreshText ()
	{
		// LevelNumber is zero-based within its season, so the label counts across seasons: with
		// MAX_LEVEL_IN_SEASON at 20, season 1 level 4 shows 25.
		string levelString = (LevelNumber + 1 + SeasonNumber * Constants.MAX_LEVEL_IN_SEASON).ToString ();
		LevelNumberTextMesh.text = levelString;
	}

	public void SetBonusLevelNumber (int seasonNumber, int levelNumber)
	{
		LevelNumber = levelNumber;
		SeasonNumber = seasonNumber;
		// Bonus buttons show how many conches that bonus level needs, as reported by
		// UserDataHolder, instead of a level number.
		string levelString = UserDataHolder.GetConchesForBonusLevel (levelNumber).ToString (); 
		LevelNumberTextMesh.text = levelString;
	}

	public bool SetLevelActive (int seasonIndex, int levelIndex)
	{
		_isActiveButton = false;
		// The button unlocks for any later reached season, or for the same season once levelIndex
		// is at or beyond this level; for example, reaching season 0 level 5 unlocks season 0
		// levels 0 to 5.
		if (seasonIndex > SeasonNumber) {
			_isActiveButton = true;
		} else if (seasonIndex == SeasonNumber && levelIndex >= LevelNumber) {
			_isActiveButton = true;
		}
		RefreshGraphics ();
		ConchBackground.SetActive (_isActiveButton);
		StarBackground.SetActive (_isActiveButton);
		RefreshConches (UserDataHolder.GetConchesForLevel (SeasonNumber, LevelNumber));
		RefreshStars (UserDataHolder.GetStarsForLevel (SeasonNumber, LevelNumber));
		return _isActiveButton;
	}

	public void SetBonusLevelActive (int conches)
	{
		_isActiveButton = GetBonusLevelOpenedState (conches);
		RefreshGraphics ();
	}

	public int GetLevelNumber ()
	{
		return LevelNumber;
	}

	public int GetSeasonNumber ()
	{
		return SeasonNumber;
	}

	public int GetLevelNumeration ()
	{
		return SeasonNumber * Constants.MAX_LEVEL_IN_SEASON + LevelNumber;
	}

	public bool GetBonusLevelOpenedState (int conches)
	{
		// Bonus index n opens at (n+1) times CONCHES_TO_BOUNS conches: with 10 per bonus, index 2
		// needs at least 30.
		return (((LevelNumber + 1) * Constants.CONCHES_TO_BOUNS) <= conches);
	}

	public bool GetActiveState ()
	{
		return _isActiveButton;
	}

	void RefreshGraphics ()
	{
		if (!IsBonus) {
			if (_isActiveButton) {
				MainSprite.SetSprite ("cap_passed");
			} else {
				MainSprite.SetSprite ("cap_closed");
			}
		} else {
			if (_isActiveButton) {
				LockIcon.SetSprite ("bonus");
			} else {
				LockIcon.SetSprite ("lock");
			}
			Chest.ChangeChestState (UserDataHolder.GetChestState (SeasonNumber, LevelNumber));
			MainSprite.SetSprite ("cap_bonus");
		}
	}

	void RefreshConches (int conchesNumber)
	{
		if (!IsBonus) {
			// The first conchesNumber icons are shown; a count of zero or less hides all, and a
			// count above the array length shows all.
			for (int i = 0; i < Conches.Length; i++) {
				if (i < conchesNumber) {
					Conches [i].SetActive (true);
				} else {
					Conches [i].SetActive (false);
				}
			}
		}
	}

	public void RefreshStars (int starsNumber)
	{
		if (!IsBonus) {
			for (int i = 0; i < Stars.Length; i++) {
				if (i < starsNumber) {
					Stars [i].SetActive (true);
				} else {
					Stars [i].SetActive (false);
				}
			}
		}
	}

	// Update is called once per frame
	void Update ()
	{
	
	}
}
