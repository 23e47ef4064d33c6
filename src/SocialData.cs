/*
 * Holds the social network the user logged in with, the user id, the access token and the previous
 * network. It converts them to and from JSON, writing the enum values as integers.
 */
using UnityEngine;

public class SocialData  {

    private const string KEY_TYPE = "Type";
    private const string KEY_USER_ID = "UserId";
    private const string KEY_ACCESS_TOKEN = "AccessToken";
    private const string KEY_PREV_TYPE = "PrevType";

    public SocialNetworkType Type;

    public string UserId;

    public string AccessToken;

    public SocialNetworkType PrevType;

    public void ReadFromJson(JsonObject.JSON json)
    {
        // A cast from int does not check the value, so an unknown number still yields a
        // SocialNetworkType without error.
        Type = (SocialNetworkType)json.ToInt(KEY_TYPE);
        UserId = json.ToString(KEY_USER_ID);
        AccessToken = json.ToString(KEY_ACCESS_TOKEN);
        PrevType = (SocialNetworkType)json.ToInt(KEY_PREV_TYPE);
    }

    public string ToJsonString()
    {
        JsonObject.JSON json = new JsonObject.JSON();
        json.fields.Add(KEY_TYPE, (int)Type);
        json.fields.Add(KEY_USER_ID, UserId);
        json.fields.Add(KEY_ACCESS_TOKEN, AccessToken);
        json.fields.Add(KEY_PREV_TYPE, (int)PrevType);
        return json.serialized;
    }
}
