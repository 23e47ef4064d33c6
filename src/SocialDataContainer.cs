/*
 * Holds the social state (user profile, friend progress, app and invitable friend lists, and a
 * season-by-level grid of friend scores) and converts it to and from one JSON string. ToJsonString
 * packs each part under a fixed key by calling each element's own ToJsonObject. ReadFromJson reads
 * the same keys back through each element's ReadFromJson, so both methods must keep using the same
 * key constants. The score grid has no two-dimensional JSON form, so it is written as an array of
 * season objects, each holding a levels array.
 */
using System.Linq;
using JsonObject;

public class SocialDataContainer
{
    private const string FRIENDSPROGRESS_KEY = "FriendsProgress";
    private const string APPFRIENDS_KEY = "AppFriends";
    private const string INVITABLEFRIENDS_KEY = "InvitableFriends";
    private const string FRIENDS_SCORE_KEY = "FriendsScore";
    private const string LEVELS_KEY = "levels";
    private const string USER_PROFILE_KEY = "UserProfile";

    public FriendProgress[] FriendsProgress;
    public SocialProfile[] AppFriends;
    public SocialProfile[] InvitableFriends;
    public FriendsLevelScore[,] FriendsScore;
    public SocialProfile UserProfile;

    /// <summary>
    /// Starts with empty lists so that serializing a fresh container yields empty arrays. The score
    /// grid is allocated at its full fixed size, with every cell null until a score is stored.
    /// </summary>
    public SocialDataContainer()
    {
        FriendsProgress = new FriendProgress[0];
        AppFriends = new SocialProfile[0];
        InvitableFriends = new SocialProfile[0];
        FriendsScore = new FriendsLevelScore[Constants.MAX_SEASON_COUNT, Constants.MAX_LEVEL_IN_SEASON];
    }

    /// <summary>
    /// The constructor gives UserProfile no value, so it must be assigned, for example by
    /// ReadFromJson, before this is called.
    /// </summary>
    public string ToJsonString()
    {
        JSON serialized = new JSON();
        // user profile
        JSON userProfileSerialized = UserProfile.ToJsonObject();
        serialized.fields.Add(USER_PROFILE_KEY, userProfileSerialized);
        // fiends progress
        JSON[] fpSerialized = new JSON[FriendsProgress.Length];
        for (int i = 0; i < fpSerialized.Length; i++)
        {
            fpSerialized[i] = FriendsProgress[i].ToJsonObject();
        }
        // app fiends
        JSON[] appFriendsSerialized = new JSON[AppFriends.Length];
        for (int i = 0; i < appFriendsSerialized.Length; i++)
        {
            appFriendsSerialized[i] = AppFriends[i].ToJsonObject();
        }
        // inv friends
        JSON[] invFriendsSerialized = new JSON[InvitableFriends.Length];
        for (int i = 0; i < invFriendsSerialized.Length; i++)
        {
            invFriendsSerialized[i] = InvitableFriends[i].ToJsonObject();
        }
        // pack
        serialized.fields.Add(FRIENDSPROGRESS_KEY, fpSerialized);
        serialized.fields.Add(APPFRIENDS_KEY, appFriendsSerialized);
        serialized.fields.Add(INVITABLEFRIENDS_KEY, invFriendsSerialized);
        // serialize friends score as two dimentional array
        JSON[] fsSerialized = new JSON[FriendsScore.GetLength(0)];
        for (int i = 0; i < FriendsScore.GetLength(0); i++)
        {
            fsSerialized[i]= new JSON();
            JSON[] levelSerialized = new JSON[FriendsScore.GetLength(1)];
            for (int j = 0; j < FriendsScore.GetLength(1); j++)
            {
                // Empty cells stay as null entries in the levels array, so a score's position in
                // that array still equals its level index.
                if (FriendsScore[i, j] != null)
                {
                    levelSerialized[j] = FriendsScore[i, j].ToJsonObject();
                }
            }
            fsSerialized[i].fields.Add(LEVELS_KEY, levelSerialized);
        }
        serialized.fields.Add(FRIENDS_SCORE_KEY, fsSerialized);
        return serialized.serialized;
    }

    /// <summary>
    /// The profile and the three lists are replaced outright. The score grid is only filled in, so
    /// any cell that is missing or null in the text keeps whatever it held before.
    /// </summary>
    public void ReadFromJson(string text)
    {
        JSON json = new JSON(text);
        // user profile
        UserProfile = new SocialProfile();
        UserProfile.ReadFromJson(json.ToJSON(USER_PROFILE_KEY));
        // friends progress
        JSON[] fpSerialized = json.ToArray<JSON>(FRIENDSPROGRESS_KEY);
        FriendsProgress = new FriendProgress[fpSerialized.Length];
        for (int i = 0; i < FriendsProgress.Length; i++)
        {
            // Each element is created empty and then fills itself from its own JSON object.
            FriendsProgress[i] = new FriendProgress();
            FriendsProgress[i].ReadFromJson(fpSerialized[i]);
        }
        // app friends
        JSON[] appFriendsSerialized = json.ToArray<JSON>(APPFRIENDS_KEY);
        AppFriends = new SocialProfile[appFriendsSerialized.Length];
        for (int i = 0; i < AppFriends.Length; i++)
        {
            AppFriends[i] = new SocialProfile();
            AppFriends[i].ReadFromJson(appFriendsSerialized[i]);
        }
        // invitable friends
        JSON[] invFriendsSerialized = json.ToArray<JSON>(INVITABLEFRIENDS_KEY);
        InvitableFriends = new SocialProfile[invFriendsSerialized.Length];
        for (int i = 0; i < InvitableFriends.Length; i++)
        {
            InvitableFriends[i] = new SocialProfile();
            InvitableFriends[i].ReadFromJson(invFriendsSerialized[i]);
        }
        // friends score two dimentional array
		JSON[] fsSerialized = json.ToArray<JSON>(FRIENDS_SCORE_KEY);
        for (int i = 0; i < fsSerialized.Length; i++)
        {
            JSON[] levelSerialized = fsSerialized[i].ToArray<JSON>(LEVELS_KEY);   
            for (int j = 0; j < levelSerialized.Length; j++)
            {
                // Seasons or levels beyond the grid's fixed size are skipped rather than indexed.
                // For example, a fourth season in the text is ignored when the grid holds three.
                if( i < FriendsScore.GetLength(0) && j < FriendsScore.GetLength(1) && levelSerialized[j] != null )
                {
                    FriendsScore[i, j] = new FriendsLevelScore();
                    FriendsScore[i, j].ReadFromJson(levelSerialized[j]);
                }
            }
        }
    }
}
