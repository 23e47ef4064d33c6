/*
 * Holds one level's saved progress as public integer fields and converts it to and from a JSON
 * object, each field stored under its own fixed key string.
 */
using JsonObject;

namespace PlayerData
{
	public class Level
	{
		const string MOVES_KEY = "moves";
		const string SCORE_KEY = "score";
		const string STARS_KEY = "stars";
		const string TIME_KEY = "time";
		const string NORMAL_ATTEMPTS_KEY = "normal_att";
		const string JAR_ATTEMPTS_KEY = "jar_att";
		const string TIME_ATTEMPTS_KEY = "time_att";

		public int Moves;
		public int Score;
		public int Time;
		public int Stars;
		public int NormalAttempts;
		public int JarAttempts;
		public int TimeAttempts;

		public Level()
		{
			
		}

		/// <summary>
		/// Builds a new JSON object on each call; the keys written here must match those read in
		/// ReadFromJsonObject, or saved values would not come back on load.
		/// </summary>
		public JSON ToJsonObject()
		{
			JSON res = new JSON();
			res.fields.Add( MOVES_KEY, Moves );
			res.fields.Add( SCORE_KEY, Score );
			res.fields.Add( STARS_KEY, Stars );
			res.fields.Add( TIME_KEY, Time );
			res.fields.Add( NORMAL_ATTEMPTS_KEY, NormalAttempts );
			res.fields.Add( JAR_ATTEMPTS_KEY, JarAttempts );
			res.fields.Add( TIME_ATTEMPTS_KEY, TimeAttempts );
			return res;
		}

		/// <summary>
		/// Overwrites all seven fields from the given object, taking each as an integer under the
		/// same keys that ToJsonObject writes.
		/// </summary>
		public void ReadFromJsonObject(JSON jsonObject)
		{
			Moves = jsonObject.ToInt(MOVES_KEY);
			Score = jsonObject.ToInt(SCORE_KEY);
			Stars = jsonObject.ToInt(STARS_KEY);
			Time = jsonObject.ToInt(TIME_KEY);
			NormalAttempts = jsonObject.ToInt(NORMAL_ATTEMPTS_KEY);
			JarAttempts = jsonObject.ToInt(JAR_ATTEMPTS_KEY);
			TimeAttempts = jsonObject.ToInt(TIME_ATTEMPTS_KEY);
		}
	}
}
