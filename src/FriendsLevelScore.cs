/*
 * Converts friends' progress on a level between objects and JsonObject.JSON trees, in both
 * directions. FriendsLevelScore holds a season, a level and a list of FriendProgress entries. Its
 * ToJsonObject and ReadFromJson pass each list element to FriendProgress, which nests a
 * SocialProfile under the "profile" key.
 */
using System.Collections.Generic;

public class FriendProgress
{
    private const string PROFILE_KEY = "profile";
    private const string LEVEL_KEY = "Level";
    private const string SCORE_KEY = "Score";

    public SocialProfile profile;
    public int Level;
    public int Score;

    public JsonObject.JSON ToJsonObject()
    {
        JsonObject.JSON json = new JsonObject.JSON();
        json.fields.Add(LEVEL_KEY, Level);
        json.fields.Add(SCORE_KEY, Score);
        // profile is written only when it is set. ReadFromJson below always builds a new
        // SocialProfile from whatever ToJSON returns for that key.
        if (profile != null)
        {
            json.fields.Add(PROFILE_KEY, profile.ToJsonObject());
        }
        return json;
    }

    public void ReadFromJson(JsonObject.JSON jsonObject)
    {
        Level = jsonObject.ToInt(LEVEL_KEY);
        Score = jsonObject.ToInt(SCORE_KEY);
        // A fresh SocialProfile replaces any earlier one, so profile data from an earlier read
        // does not carry over.
        profile = new SocialProfile();
        profile.ReadFromJson(jsonObject.ToJSON(PROFILE_KEY));
    }
}

public class FriendsLevelScore
{
    private const string SEASON_KEY = "Season";
    private const string LEVEL_KEY = "Level";
    private const string FRIENDS_KEY = "Friends";

    public int Season;
    public int Level;
    public List<FriendProgress> Friends;

    public JsonObject.JSON ToJsonObject()
    {
        JsonObject.JSON json = new JsonObject.JSON();
        json.fields.Add(SEASON_KEY, Season);
        json.fields.Add(LEVEL_KEY, Level);
        // Friends must be non-null here. An empty list writes an empty array under "Friends".
        JsonObject.JSON [] friendsJson = new JsonObject.JSON[Friends.Count];
        for (int i = 0; i < friendsJson.Length; i++)
        {
            friendsJson[i] = Friends[i].ToJsonObject();
        }
        json.fields.Add(FRIENDS_KEY, friendsJson);
        return json;
    }

    public void ReadFromJson(JsonObject.JSON jsonObject)
    {
        Season = jsonObject.ToInt(SEASON_KEY);
        Level = jsonObject.ToInt(LEVEL_KEY);
        JsonObject.JSON[] FriendsArray = jsonObject.ToArray<JsonObject.JSON>(FRIENDS_KEY);
        // Reading replaces the list instead of appending to it, so calling ReadFromJson twice does
        // not duplicate entries.
        Friends = new List<FriendProgress>();
        for (int i = 0; i < FriendsArray.Length; i++)
        {
            FriendProgress newFriend = new FriendProgress();
            newFriend.ReadFromJson(FriendsArray[i]);
            Friends.Add(newFriend);
        }
    }
}
