using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The texts of the game in the current language, from the table in Resources/lang. A language without a table,
/// or a text missing from it, falls back to English; an element with no text at all shows its name.
/// </summary>
public static class LangManager {
	private const string TABLE_PATH = "lang";

	private static JsonObject.JSON _table = new JsonObject.JSON();
	private static LangType _currentLanguage = LangType.EN;

	public static LangType CurrentLanguage {
		get { return _currentLanguage; }
	}

	public static void LoadData() {
		TextAsset asset = Resources.Load(TABLE_PATH) as TextAsset;
		_table = new JsonObject.JSON(asset.text);
	}

	public static void ChangeLanguage(LangType lang) {
		_currentLanguage = lang;
	}

	public static string GetText(LangElement element) {
		string key = element.ToString();
		string text = _table.ToJSON(_currentLanguage.ToString()).ToString(key);
		if (string.IsNullOrEmpty(text)) {
			text = _table.ToJSON(LangType.EN.ToString()).ToString(key);
		}
		return string.IsNullOrEmpty(text) ? key : text;
	}

	public static LangType ChooseDefaultLanguage(SystemLanguage systemLanguage) {
		switch (systemLanguage) {
			case SystemLanguage.Russian: return LangType.RU;
			case SystemLanguage.Chinese: return LangType.CN;
			case SystemLanguage.French: return LangType.FR;
			case SystemLanguage.German: return LangType.DE;
			case SystemLanguage.Portuguese: return LangType.PT;
			case SystemLanguage.Italian: return LangType.IT;
			case SystemLanguage.Spanish: return LangType.ES;
			case SystemLanguage.Turkish: return LangType.TR;
			case SystemLanguage.Korean: return LangType.KR;
			case SystemLanguage.Japanese: return LangType.JP;
			default: return LangType.EN;
		}
	}
}
