/*
 * Parses the server's player-state reply into a tree of plain objects, and serializes the parts
 * that are sent back. SocialPlayerData.ReadFromJson parses the raw string and hands the "data"
 * subtree to Data, which fills Player, which in turn fills Boosters, Season and Level objects.
 * FriendProgressRoot does the same for a friends reply, through FriendData and FriendLevelData.
 * Indexed collections such as seasons and levels arrive as JSON objects keyed "0", "1" and so on,
 * and are read by probing each index up to a fixed array size.
 */
using System;
using System.Collections.Generic;

namespace ServerDataModel
{
    /// <summary>
    /// Booster counts. Player creates one instance in its constructor and fills it in place on each
    /// read.
    /// </summary>
    public class Boosters
    {
        private const string PITCHFORK_KEY = "pitchfork";
        private const string PLOW_KEY = "plow";
        private const string TORNADO_KEY = "tornado";

        public int pitchfork;
        public int plow;
        public int tornado;

        public Boosters()
        {
        }

        /// <summary>
        /// Every field is overwritten. What a missing key yields is decided by
        /// JsonObject.JSON.ToInt.
        /// </summary>
        public void ReadFromJsonObject(JsonObject.JSON jsonObject)
        {
            pitchfork = jsonObject.ToInt(PITCHFORK_KEY);
            plow = jsonObject.ToInt(PLOW_KEY);
            tornado = jsonObject.ToInt(TORNADO_KEY);
        }
    }

    /// <summary>
    /// Result of one played level. ReadFromJsonObject and ToJsonObject use the same four keys, so
    /// written output reads back into equal fields.
    /// </summary>
    public class Level
    {
        private const string MOVES_KEY = "moves";
        private const string SCORE_KEY = "score";
        private const string STARS_KEY = "stars";
        private const string TIME_KEY = "time";

        public int moves;
        public int score;
        public int stars;
        public int time;

        public Level()
        { }

        public void ReadFromJsonObject(JsonObject.JSON jsonObject)
        {
            moves = jsonObject.ToInt(MOVES_KEY);
            score = jsonObject.ToInt(SCORE_KEY);
            stars = jsonObject.ToInt(STARS_KEY);
            time = jsonObject.ToInt(TIME_KEY);
        }

        public JsonObject.JSON ToJsonObject()
        {
            JsonObject.JSON json = new JsonObject.JSON();
            json.fields.Add(MOVES_KEY, moves);
            json.fields.Add(SCORE_KEY, score);
            json.fields.Add(STARS_KEY, stars);
            json.fields.Add(TIME_KEY, time);
            return json;
        }
    }

    /// <summary>
    /// One season's progress. levels and bonus_levels are fixed-size arrays, and a null slot means
    /// no data for that index.
    /// </summary>
    public class Season
    {
        private const string LEVELS_KEY = "levels";
        private const string FRIENDS_KEY = "friends";
        private const string POINTS_KEY = "points";
        private const string BONUS_LEVELS_KEY = "bonus_levels";

        public Level[] levels;
        public string[] friends;
        public int points;
        public Level[] bonus_levels;

        public Season()
        {
            // The array sizes decide how many indices are read or written, and keys beyond them
            // are ignored. For example, with 6 bonus slots a key "6" under bonus_levels is never
            // read.
            this.levels = new Level[Constants.MAX_LEVEL_IN_SEASON];
            this.bonus_levels = new Level[6];
        }

        /// <summary>
        /// A slot whose index key is absent keeps its earlier value. On a Season that
        /// Player.ReadFromJsonObject has just created, that value is null.
        /// </summary>
        public void ReadFromJsonObject(JsonObject.JSON jsonObject)
        {
            points = jsonObject.ToInt(POINTS_KEY);
            friends = jsonObject.ToArray<string>(FRIENDS_KEY);
            // levels arrives as an object keyed by decimal index strings. For example,
            // {"0":{...},"2":{...}} fills slots 0 and 2 and leaves slot 1 null.
            JsonObject.JSON levelsJson = jsonObject.ToJSON(LEVELS_KEY);
            for (int i = 0; i < levels.Length; i++)
            {
                string levelKey = i.ToString();
                if (levelsJson.fields.ContainsKey(levelKey))
                {
                    levels[i] = new Level();
                    levels[i].ReadFromJsonObject(levelsJson.ToJSON(levelKey));
                }
            }
            JsonObject.JSON bonusLevelsJson = jsonObject.ToJSON(BONUS_LEVELS_KEY);
            // Bonus levels use the same keyed layout as levels, with their own smaller fixed size.
            for (int i = 0; i < bonus_levels.Length; i++)
            {
                string bonusLevelKey = i.ToString();
                if (bonusLevelsJson.fields.ContainsKey(bonusLevelKey))
                {
                    bonus_levels[i] = new Level();
                    bonus_levels[i].ReadFromJsonObject(bonusLevelsJson.ToJSON(bonusLevelKey));
                }
            }
        }

        /// <summary>
        /// Null slots are skipped and indices are kept as keys, so gaps survive a round trip
        /// through ReadFromJsonObject.
        /// </summary>
        public JsonObject.JSON ToJsonObject()
        {
            JsonObject.JSON json = new JsonObject.JSON();
            json.fields.Add(FRIENDS_KEY, friends);
            // This local levels shadows the field, so the loop reaches the array through
            // this.levels.
            JsonObject.JSON levels = new JsonObject.JSON();
            for (int i = 0; i < this.levels.Length; i++)
            {
                if (this.levels[i] != null)
                {
                    levels.fields.Add(i.ToString(), this.levels[i].ToJsonObject());
                }
            }
            JsonObject.JSON bonusLevels = new JsonObject.JSON();
            for (int i = 0; i < this.bonus_levels.Length; i++)
            {
                if (this.bonus_levels[i] != null)
                {
                    bonusLevels.fields.Add(i.ToString(), this.bonus_levels[i].ToJsonObject());
                }
            }
            
            json.fields.Add(LEVELS_KEY, levels);
            json.fields.Add(BONUS_LEVELS_KEY, bonusLevels);
            return json;
        }
    }

    public class Requests
    {
        public List<String> get_life;
        public List<String> you_stuck;
        public List<String> you_lost;
    }

    public class Responses
    {
        public List<Object> get_coins;
        public List<Object> get_life;
    }

    public class Posts
    { }

    public class Packages
    { }

    /// <summary>
    /// Whole player record from the server. The constructor presizes seasons and unlocked_levels to
    /// MAX_SEASON_COUNT and creates the boosters object that later reads fill.
    /// </summary>
    public class Player
    {
        private const string _ID_KEY = "_id";
        private const string PPID_KEY = "ppid";
        private const string FIRST_NAME_KEY = "first_name";
        private const string LAST_NAME_KEY = "last_name";
        private const string COINS_KEY = "coins";
        private const string LIVES_KEY = "lives";
        private const string LAST_VISIT_KEY = "last_visit";
        private const string TUTORIALS_COMPLETE_KEY = "tutorials_complete";
        private const string TYPE_KEY = "type";
        private const string UNLIM_LIVES_KEY = "unlim_lives";
        private const string UNLIM_LIVES_TIME_END_KEY = "unlim_lives_time_end";
        private const string QUEST_COMPLETE_KEY = "quest_complete";
        private const string BOOSTERS_KEY = "boosters";
        private const string SEASONS_KEY = "seasons";
        private const string REGISTRATION_DATE_KEY = "registration_date";
        private const string LIVES_LAST_USE_KEY = "lives_last_use";
        private const string LEVEL_LAST_END_KEY = "level_last_end";
        private const string REQUESTS_KEY = "requests";
        private const string RESPONSES_KEY = "responses";
        private const string POSTS_KEY = "posts";
        private const string STOCK_MOVES_KEY = "stock_moves";
        private const string CURRENT_SEASON_KEY = "current_season";
        private const string CURRENT_LEVEL_KEY = "current_level";
        private const string CURRENT_LEVEL_SECTION_KEY = "current_level_section";
        private const string CURRENT_LEVEL_ISBONUS_KEY = "current_level_isBonus";
        private const string SEX_KEY = "sex";
        private const string AGE_KEY = "age";
        private const string TRANSACTIONS_KEY = "transactions";
        private const string PRIMAL_REFFERER_KEY = "primal_refferer";
        private const string SESSIONS_TODAY_KEY = "sessions_today";
        private const string TOTAL_SESSIONS_KEY = "total_sessions";
        private const string LAST_REFERRAL_KEY = "last_referral";
        private const string FIRST_REFERRAL_KEY = "first_referral";
        private const string SESSION_REFFERER_KEY = "session_refferer";
        private const string PACKAGES_KEY = "packages";
        private const string FRIENDS_KEY = "friends";
        private const string APP_VERSION_KEY = "app_version";
        private const string WEEKLY_KEY = "weekly";
        private const string ENVIROMENT_KEY = "enviroment";
        private const string UNLOCKED_LEVELS_KEY = "unlocked_levels";

        public string _id;
        public string ppid;
        public string first_name;
        public string last_name;
        public int coins;
        public int lives;
        public int last_visit;
        public string type;
        public bool unlim_lives;
        public int unlim_lives_time_end;
        public bool quest_complete;
        public Boosters boosters;
        public Season[] seasons;
        public int registration_date;
        public int lives_last_use;
        public int level_last_end;
        public Requests requests;
        public Responses responses;
        public Posts posts;
        public int stock_moves;
        public string[] friends;
        public int current_season;
        public int current_level;
        public string current_level_section;
        public bool current_level_isBonus;
        public int sex;
        public int age;
        public int transactions;
        public Object primal_refferer;
        public int sessions_today;
        public int total_sessions;
        public string last_referral;
        public string first_referral;
        public Object session_refferer;
        public Packages packages;
        public int weekly;
        public int app_version;
        public string enviroment;
        public bool[] unlocked_levels;

        public Player()
        {
            this.boosters = new Boosters();
            this.seasons = new Season[Constants.MAX_SEASON_COUNT];
            this.unlocked_levels = new bool[Constants.MAX_SEASON_COUNT];
        }

        /// <summary>
        /// Scalar fields are read key by key. Seasons are probed by index as in Season.levels, and
        /// unlocked_levels can grow past its initial size.
        /// </summary>
        public void ReadFromJsonObject(JsonObject.JSON jsonObject)
        {
            _id = jsonObject.ToString(_ID_KEY);
            ppid = jsonObject.ToString(PPID_KEY);
            first_name = jsonObject.ToString(FIRST_NAME_KEY);
            last_name = jsonObject.ToString(LAST_NAME_KEY);
            coins = jsonObject.ToInt(COINS_KEY);
            lives = jsonObject.ToInt(LIVES_KEY);
            last_visit = jsonObject.ToInt(LAST_VISIT_KEY);
            type = jsonObject.ToString(TYPE_KEY);
            unlim_lives = jsonObject.ToBoolean(UNLIM_LIVES_KEY);
            unlim_lives_time_end = jsonObject.ToInt(UNLIM_LIVES_TIME_END_KEY);
            quest_complete = jsonObject.ToBoolean(QUEST_COMPLETE_KEY);
            // Boosters are read into the instance the constructor made, not into a new one.
            boosters.ReadFromJsonObject(jsonObject.ToJSON(BOOSTERS_KEY));
            JsonObject.JSON seasonsJson = jsonObject.ToJSON(SEASONS_KEY);
            // Only indices below MAX_SEASON_COUNT are probed. A slot with no key keeps its earlier
            // Season, or null on a fresh Player.
            for (int i = 0; i < this.seasons.Length; i++)
            {
                string seasonKey = i.ToString();
                if (seasonsJson.fields.ContainsKey(seasonKey))
                {
                    this.seasons[i] = new Season();
                    this.seasons[i].ReadFromJsonObject(seasonsJson.ToJSON(seasonKey));
                }
            }
            registration_date = jsonObject.ToInt(REGISTRATION_DATE_KEY);
            lives_last_use = jsonObject.ToInt(LIVES_LAST_USE_KEY);
            level_last_end = jsonObject.ToInt(LEVEL_LAST_END_KEY);
            // requests, responses and posts are replaced with new empty objects on every read, so
            // earlier contents do not carry over.
            requests = new Requests();
            responses = new Responses();
            posts = new Posts();
            stock_moves = jsonObject.ToInt(STOCK_MOVES_KEY);
            friends = jsonObject.ToArray<string>(FRIENDS_KEY);
            current_season = jsonObject.ToInt(CURRENT_SEASON_KEY);
            current_level = jsonObject.ToInt(CURRENT_LEVEL_KEY);
            current_level_isBonus = jsonObject.ToBoolean(CURRENT_LEVEL_ISBONUS_KEY);
            current_level_section = jsonObject.ToString(CURRENT_LEVEL_SECTION_KEY);
            sex = jsonObject.ToInt(SEX_KEY);
            age = jsonObject.ToInt(AGE_KEY);
            transactions = jsonObject.ToInt(TRANSACTIONS_KEY);
            // Both referrer fields get a new placeholder object on every read.
            primal_refferer = new Object();
            sessions_today = jsonObject.ToInt(SESSIONS_TODAY_KEY);
            total_sessions = jsonObject.ToInt(TOTAL_SESSIONS_KEY);
            last_referral = jsonObject.ToString(LAST_REFERRAL_KEY);
            first_referral = jsonObject.ToString(FIRST_REFERRAL_KEY);
            session_refferer = new Object();
            packages = new Packages();
            app_version = jsonObject.ToInt(APP_VERSION_KEY);
            weekly = jsonObject.ToInt(WEEKLY_KEY);
            enviroment = jsonObject.ToString(ENVIROMENT_KEY);
            JsonObject.JSON unlockedLevelsJson = jsonObject.ToJSON(UNLOCKED_LEVELS_KEY);
            // Unlike the seasons loop, this walks the keys that are actually present, so a season
            // index beyond the initial array size is still handled. Keys that are not numbers are
            // skipped by TryParse.
            foreach (KeyValuePair<string, object> pair in unlockedLevelsJson.fields)
            {
                int season = 0;
                if (int.TryParse(pair.Key, out season))
                {
                    // The value is cast to JsonObject.JSON, so every numeric key must map to an
                    // object.
                    JsonObject.JSON levelData = (JsonObject.JSON)pair.Value;
                    // A season counts as unlocked only when its object holds key "39" set to true.
                    // AuthenticationMessageParams.ToJsonObject writes the same layout.
                    if (levelData.fields.ContainsKey("39") && levelData.ToBoolean("39"))
                    {
                        // Grow the array to fit the index. For example, a length of 3 and key "5"
                        // give a new array of 6: the old 3 entries are copied, and indices 3 and 4
                        // stay false.
                        if (season >= this.unlocked_levels.Length)
                        {
                            bool[] originalArray = this.unlocked_levels;
                            this.unlocked_levels = new bool[season + 1];
                            Array.Copy(originalArray, this.unlocked_levels, originalArray.Length);
                        }
                        // Entries are only ever set true here, never cleared, so flags from a
                        // previous read remain.
                        this.unlocked_levels[season] = true;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Payload under "data": the player state, the sync flag and friends' latest level results.
    /// </summary>
    public class Data
    {
        private const string PLAYER_KEY = "player";
        private const string SYNC_SUCCESS_KEY = "sync_success";
        private const string FRIENDS_LAST_LEVELS_KEY = "friends_last_levels";

        public Player player;
        public FriendsLastLevel[] friends_last_levels;
        public bool sync_success;

        public Data()
        {
            this.player = new Player();
            // Starts as an empty array, so friends_last_levels is non-null before any read.
            this.friends_last_levels = new FriendsLastLevel[0];
        }

        public void ReadFromJsonObject(JsonObject.JSON jsonObject)
        {
            sync_success = jsonObject.ToBoolean(SYNC_SUCCESS_KEY);
            player.ReadFromJsonObject(jsonObject.ToJSON(PLAYER_KEY));
            JsonObject.JSON[] friendsScores = jsonObject.ToArray<JsonObject.JSON>(FRIENDS_LAST_LEVELS_KEY);
            // The array is sized from the JSON array and replaces any earlier one. An empty JSON
            // array gives an empty result.
            friends_last_levels = new FriendsLastLevel[friendsScores.Length];
            for (int i = 0; i < friendsScores.Length; i++)
            {
                friends_last_levels[i] = new FriendsLastLevel();
                friends_last_levels[i].ReadFromJsonObject(friendsScores[i]);
            }
        }
    }

    /// <summary>
    /// Entry point for the player-state reply. ReadFromJson parses the raw string once and passes
    /// the "data" subtree down to Data and Player.
    /// </summary>
    public class SocialPlayerData
    {
        private const string SUCCESS_KEY = "success";
        private const string DATA_KEY = "data";
        private const string REQUESTID_KEY = "requestId";
        private const string SERVERTIMER_KEY = "serverTimer";

        public bool success;
        public Data data;
        public int requestId;
        public int serverTimer;

        public SocialPlayerData()
        {
            data = new Data();
        }

        public void ReadFromJson(string jsonString)
        {
            JsonObject.JSON jsonObject = new JsonObject.JSON(jsonString);
            success = jsonObject.ToBoolean(SUCCESS_KEY);
            data.ReadFromJsonObject(jsonObject.ToJSON(DATA_KEY));
            requestId = jsonObject.ToInt(REQUESTID_KEY);
            serverTimer = jsonObject.ToInt(SERVERTIMER_KEY);
        }

        /// <summary>
        /// Builds a UserData with one empty PlayerData.Season for each slot of player.seasons. No
        /// season contents are copied. UserData.Seasons must already hold at least
        /// data.player.seasons.Length slots.
        /// </summary>
        public UserData GetUserData()
        {
            UserData userData = new UserData();
            for (int i = 0, seasonCount = data.player.seasons.Length; i < seasonCount; i++)
            {
                userData.Seasons[i] = new PlayerData.Season();
            }
            return userData;
        }
    }

    /// <summary>
    /// One friend's latest level result from the friends_last_levels array. It is only read, never
    /// written.
    /// </summary>
    public class FriendsLastLevel
    {
        private const string ISLOST_KEY = "isLost";
        private const string ISSTUCK_KEY = "isStuck";
        private const string LEVEL_KEY = "level";
        private const string PPID_KEY = "ppid";
        private const string SCORE_KEY = "score";
        private const string SEASON_KEY = "season";
        private const string STARS_KEY = "stars";
        
        public bool isLost;
        public bool isStuck;
        public int level;
        public string ppid;
        public int score;
        public int season;
        public int stars;

        public void ReadFromJsonObject(JsonObject.JSON jsonObject)
        {
            isLost = jsonObject.ToBoolean(ISLOST_KEY);
            isStuck = jsonObject.ToBoolean(ISSTUCK_KEY);
            level = jsonObject.ToInt(LEVEL_KEY);
            ppid = jsonObject.ToString(PPID_KEY);
            score = jsonObject.ToInt(SCORE_KEY);
            season = jsonObject.ToInt(SEASON_KEY);
            stars = jsonObject.ToInt(STARS_KEY);
        }
    }

    /// <summary>
    /// One friend's level result in a friends reply. It uses the same keys as Level but is only
    /// read.
    /// </summary>
    public class FriendLevelData
    {
        private const string SCORE_KEY = "score";
        private const string STARS_KEY = "stars";
        private const string TIME_KEY = "time";
        private const string MOVES_KEY = "moves";
        
        public int score;

        public int stars;
        public int time;
        public int moves;
        public void ReadFromJson(JsonObject.JSON jsonObject)
        {
            score = jsonObject.ToInt(SCORE_KEY);
            stars = jsonObject.ToInt(STARS_KEY);
            time = jsonObject.ToInt(TIME_KEY);
            moves = jsonObject.ToInt(MOVES_KEY);
        }
    }


    /// <summary>
    /// Pairs a friend's ppid with their level result. data is created in the constructor and filled
    /// in place by each read.
    /// </summary>
    public class FriendData
    {
        private const string DATA_KEY = "data";
        private const string PPID_KEY = "ppid";
        
        public string ppid;
        public FriendLevelData data;
        public FriendData()
        {
            data = new FriendLevelData();
        }
        public void ReadFromJsonObject(JsonObject.JSON jsonObject)
        {
            ppid = jsonObject.ToString(PPID_KEY);
            data.ReadFromJson(jsonObject.ToJSON(DATA_KEY));
        }
    }

    /// <summary>
    /// Entry point for the friends reply. Here "data" is an array of friend entries, whereas in
    /// SocialPlayerData it is an object.
    /// </summary>
    public class FriendProgressRoot
    {
        private const string SUCCESS_KEY = "success";
        private const string FRIENDDATA_KEY = "data";
        private const string REQUESTID_KEY = "requestId";
        private const string SERVERTIMER_KEY = "serverTimer";

        public bool success;
        public FriendData[] friendData;
        public int requestId;
        public int serverTimer;
        public void ReadFromJson(string jsonString)
        {
            JsonObject.JSON jsonObject = new JsonObject.JSON(jsonString);
            success = jsonObject.ToBoolean(SUCCESS_KEY);
            requestId = jsonObject.ToInt(REQUESTID_KEY);
            serverTimer = jsonObject.ToInt(SERVERTIMER_KEY);
            JsonObject.JSON[] friends = jsonObject.ToArray<JsonObject.JSON>(FRIENDDATA_KEY);
            // Sized from the JSON array, so an empty "data" array leaves friendData empty but
            // non-null.
            friendData = new FriendData[friends.Length];
            for (int i = 0; i < friendData.Length; i++)
            {
                friendData[i] = new FriendData();
                friendData[i].ReadFromJsonObject(friends[i]);
            }
        }
    }

    /// <summary>
    /// Reads only the requestId and success fields from a raw reply string, for replies whose
    /// payload is not needed.
    /// </summary>
    public class BaseResponce
    {
        public int requestId;
        public bool success;

        public void ReadFromJson(string json)
        {
            JsonObject.JSON jsonObj = new JsonObject.JSON(json);
            requestId = jsonObj.ToInt("requestId");
            success = jsonObj.ToBoolean("success");
        }
    }
}
