/*
 * Player settings (language, sound and music) with a JSON round trip under fixed keys. By default
 * sound and music are on and the language is chosen from the system language. ReadFromJson
 * overwrites all three values.
 */
using UnityEngine;

public class UserOptions {
    private const string LANGUAGE_KEY = "Language";
    private const string SOUND_KEY = "Sound";
    private const string MUSIC_KEY = "Music";

    public LangType Language;
    public bool Sound;
    public bool Music;

    public UserOptions() {
        Sound = true;
        Music = true;
        Language = LangManager.ChooseDefaultLanguage(Application.systemLanguage);
    }

    public void ReadFromJson(JsonObject.JSON jsonObject) {
        Language = (LangType)jsonObject.ToInt(LANGUAGE_KEY);
        Sound = jsonObject.ToBoolean(SOUND_KEY);
        Music = jsonObject.ToBoolean(MUSIC_KEY);
    }

    public string ToJsonString() {
        JsonObject.JSON json = new JsonObject.JSON();
        // Language is written as its enum's integer value, which ReadFromJson casts back with
        // ToInt.
        json.fields.Add(LANGUAGE_KEY, (int)Language);
        json.fields.Add(SOUND_KEY, Sound);
        json.fields.Add(MUSIC_KEY, Music);
        return json.serialized;
    }
}
