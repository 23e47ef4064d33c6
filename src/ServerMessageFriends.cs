/*
 * Builds the request for friends' results on one level. FriendsServerMessage sets the method name,
 * takes the base fields and adds FriendMessageParams, which carries the level and season, before
 * serializing.
 */
using UnityEngine;

public class FriendsServerMessage : BaseServerMessage
{
    public FriendMessageParams @params;
    /// <summary>
    /// requestId is not set here, so it stays at its default of 0 unless a caller assigns it.
    /// </summary>
    public FriendsServerMessage()
    {
        method = "friends/get_best_friends";
        @params = new FriendMessageParams();
    }


    public string ToJsonString()
    {
        JsonObject.JSON json = ToJsonObject();
        json.fields.Add(PARAMS_KEY, @params.ToJsonObject());
        return json.serialized;
    }
}

public class FriendMessageParams
{
    private const string LEVEL_KEY = "level";
    private const string SEASON_KEY = "season";
    public int level;
    public int season;

    public JsonObject.JSON ToJsonObject()
    {
        JsonObject.JSON json = new JsonObject.JSON();
        json.fields.Add(LEVEL_KEY, level);
        json.fields.Add(SEASON_KEY, season);

        return json;
    }
}
