/*
 * Builds the authentication request the client sends to start a session. AuthenticationMessage
 * fixes the method name and a request id of 0. It takes the base fields from
 * BaseServerMessage.ToJsonObject, adds the params object and returns the serialized string.
 * AuthenticationMessageParams turns the player's profile and progress into JSON, writing indexed
 * arrays as objects keyed by index strings.
 */
using System;

public class AuthenticationMessage : BaseServerMessage
{
    public AuthenticationMessageParams @params;
    public AuthenticationMessage()
    {
        this.method = "authentication/start";
        this.requestId = 0;
        this.@params = new AuthenticationMessageParams();
    }

    public string ToJsonString()
    {
        JsonObject.JSON json = ToJsonObject();
        json.fields.Add(PARAMS_KEY, @params.ToJsonObject());
        return json.serialized;
    }
}

public class AuthenticationMessageParams
{
    private const string AGE_KEY = "age";
    private const string APP_VERSION_KEY = "app_version";
    private const string AUTH_KEY_KEY = "auth_key";
    private const string AUTH_PARAMS_KEY = "auth_params";
    private const string FIRST_NAME_KEY = "first_name";
    private const string FRIENDS_KEY = "friends";
    private const string LAST_NAME_KEY = "last_name";
    private const string PPID_KEY = "ppid";
    private const string SESSION_KEY = "session";
    private const string SESSION_REFFERER_KEY = "session_refferer";
    private const string SEX_KEY = "sex";
    private const string TYPE_KEY = "type";
    private const string SEASONS_KEY = "seasons";
    private const string TUTORIALS_COMPLETE_KEY = "tutorials_complete";
    private const string UNLOCKED_LEVELS_KEY = "unlocked_levels";

    
    public int age;
    public int app_version;
    public string auth_key;
    public string auth_params;
    public string first_name;
    public string [] friends;
    public string last_name;
    public string ppid;
    public System.Object session;
    public System.Object session_refferer;
    public int sex;
    public string type;
    public ServerDataModel.Season[] seasons;
    public bool[] tutorials_complete;
    public bool[] unlocked_levels;

    /// <summary>
    /// The arrays start empty instead of null, so ToJsonObject can loop over them without checks.
    /// An empty array still writes an empty object under its key.
    /// </summary>
    public AuthenticationMessageParams()
    {
        this.friends = new string[] { };
        this.seasons = new ServerDataModel.Season[] { };
        this.tutorials_complete = new bool[] { };
        this.unlocked_levels = new bool[] { };
    }

    public JsonObject.JSON ToJsonObject()
    {
        JsonObject.JSON json = new JsonObject.JSON();
        json.fields.Add(AGE_KEY, age);
        json.fields.Add(APP_VERSION_KEY, app_version);
        json.fields.Add(AUTH_KEY_KEY, auth_key);
        json.fields.Add(AUTH_PARAMS_KEY, auth_params);
        json.fields.Add(FIRST_NAME_KEY, first_name);
        json.fields.Add(FRIENDS_KEY, friends);
        json.fields.Add(LAST_NAME_KEY, last_name);
        json.fields.Add(PPID_KEY, ppid);
        json.fields.Add(SESSION_KEY, session);
        json.fields.Add(SESSION_REFFERER_KEY, session_refferer);
        json.fields.Add(SEX_KEY, sex);
        json.fields.Add(TYPE_KEY, type);

        JsonObject.JSON seasonsJson = new JsonObject.JSON();
        // Null season slots are skipped but indices are kept as keys. For example, seasons [s0,
        // null, s2] gives keys "0" and "2".
        for (int i = 0; i < seasons.Length; i++)
        {
            if (seasons[i] != null)
            {
                seasonsJson.fields.Add(i.ToString(), seasons[i].ToJsonObject());
            }
        }
        json.fields.Add(SEASONS_KEY, seasonsJson);

        JsonObject.JSON tutorialsCompleteJson = new JsonObject.JSON();
        // Keys are one-based: tutorials_complete[0] set true writes key "1". False entries are
        // left out rather than written as false.
        for (int i = 0; i < tutorials_complete.Length; i++)
        {
            if (tutorials_complete[i])
            {
                tutorialsCompleteJson.fields.Add((i+1).ToString(), true);
            }
        }
        json.fields.Add(TUTORIALS_COMPLETE_KEY, tutorialsCompleteJson);

        JsonObject.JSON unlockedLevels = new JsonObject.JSON();
        // Writes the layout that Player.ReadFromJsonObject reads back: each unlocked index maps to
        // an object holding key "39" set true. For example, [false, true] gives {"1":{"39":true}}.
        for (int i = 0; i < unlocked_levels.Length; i++)
        {
            if (unlocked_levels[i])
            {
                JsonObject.JSON levelData = new JsonObject.JSON();
                levelData.fields.Add((39).ToString(), true);
                unlockedLevels.fields.Add(i.ToString(), levelData);
            }
        }
        json.fields.Add(UNLOCKED_LEVELS_KEY, unlockedLevels);

        return json;
    }
}
