/*
 * Holds one season's progress: regular levels sized by Constants.MAX_LEVEL_IN_SEASON, six bonus
 * levels, and an opened flag, with JSON conversion that hands each level entry to Level. The
 * constructor fills both arrays with fresh Level objects, so the read and write methods can index
 * every slot directly.
 */
using System.Linq;
using JsonObject;

namespace PlayerData
{
	public class Season
	{
		const string LEVELS_KEY = "levels";
		const string BONUS_LEVELS_KEY = "bonus_levels";
		const string OPENED_KEY = "is_opened";
		const string PAID_KEY = "is_paid";

		public Level[] Levels;
		public Level[] BonusLevels;
		public bool IsOpened = false;

		public Season()
		{
			Levels = new Level[Constants.MAX_LEVEL_IN_SEASON];
			BonusLevels = new Level[6];
			for (int i=0; i<Levels.Length; i++)
			{
				Levels[i] = new Level();
			}
			
			for (int i=0; i<BonusLevels.Length; i++)
			{
				BonusLevels[i] = new Level();
			}
		}

		/// <summary>
		/// Loads entries into the existing Level objects by position, so the stored arrays must be
		/// no longer than Levels and BonusLevels; a shorter array, such as 3 entries, leaves every
		/// later slot unchanged.
		/// </summary>
		public void ReadFormJson(JSON inputJson)
		{
			JSON[] levelsJson = inputJson.ToArray<JSON>(LEVELS_KEY);
			JSON[] bonusLevelsJson = inputJson.ToArray<JSON>(BONUS_LEVELS_KEY);
			for (int i=0; i<levelsJson.Length; i++)
			{
				Levels[i].ReadFromJsonObject(levelsJson[i]);
			}
			for (int i=0; i<bonusLevelsJson.Length; i++)
			{
				BonusLevels[i].ReadFromJsonObject(bonusLevelsJson[i]);
			}
			IsOpened = inputJson.ToBoolean(OPENED_KEY);
		}

		/// <summary>
		/// Writes every slot, including untouched default levels, so the saved arrays keep the
		/// lengths the constructor set up.
		/// </summary>
		public JSON ToJsonObject()
		{
			JSON res = new JSON();
			JSON[] levelsJson = new JSON[Levels.Length];
			JSON[] bonusLevelsJson = new JSON[BonusLevels.Length];
			for (int i=0; i<Levels.Length; i++)
			{
				levelsJson[i] = Levels[i].ToJsonObject();
			}
			for (int i=0; i<BonusLevels.Length; i++)
			{
				bonusLevelsJson[i] = BonusLevels[i].ToJsonObject();
			}
			res.fields.Add( OPENED_KEY, IsOpened );
			res.fields.Add( LEVELS_KEY, levelsJson );
			res.fields.Add( BONUS_LEVELS_KEY, bonusLevelsJson );

			return res;
		}
	}
}
