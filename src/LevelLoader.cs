using System;
using UnityEngine;
using JsonObject;

/// <summary>
/// Reads level files from Resources/Levels. Each load gives a fresh LevelFieldData, since the board generator
/// writes into it. A file holds the board as rows of letters, the top row first: "." a random fish,
/// r g b y p o w a fish of that colour, H a hole; the back field: J a jar, 2 a two-level jar. Goals are keyed by
/// TaskType name.
/// </summary>
public class LevelLoader {
	private const string PATH = "Levels/";
	private const string CANDY_BOOM_LEVEL = "candyboom";
	private const string FISH_LETTERS = "rgbypow";

	public LevelFieldData GetCandyBoomLevel() {
		return Read(CANDY_BOOM_LEVEL);
	}

	public LevelFieldData GetLevel(int seasonIndex, int levelIndex, LevelType type) {
		return Read(string.Format("{0}_{1}_{2}", seasonIndex + 1, levelIndex + 1, type));
	}

	private LevelFieldData Read(string name) {
		TextAsset asset = Resources.Load(PATH + name) as TextAsset;
		JSON json = new JSON(asset.text);
		LevelFieldData data = new LevelFieldData();
		data.Columns = json.ToInt("columns");
		data.Rows = json.ToInt("rows");
		data.MaxTurtles = json.ToInt("max_turtles");
		data.Chances = json.ToArray<float>("chances");

		string[] field = json.ToArray<string>("field");
		string[] back = json.ToArray<string>("back");
		for (int j = 0; j < Constants.FIELD_SIZE; j++) {
			for (int i = 0; i < Constants.FIELD_SIZE; i++) {
				data.MainField[i, j] = ReadItem(field[j][i]);
				data.BackField[i, j] = back[j][i] == 'J' ? ItemType.Jar : back[j][i] == '2' ? ItemType.Jar2 : ItemType.NONE;
				data.Echinus[i, j] = -1;
			}
		}

		JSON tasks = json.ToJSON("tasks");
		foreach (string key in tasks.fields.Keys) {
			data.Task.Tasks.Add((TaskType)Enum.Parse(typeof(TaskType), key), tasks.ToInt(key));
		}
		data.Task.Terms.Moves = json.ToInt("moves");
		data.Task.Terms.Time = json.ToInt("time");
		data.Task.Terms.IsHasMoves = data.Task.Terms.Time == 0;
		data.Task.Terms.Bronze = json.ToInt("bronze");
		data.Task.Terms.Silver = json.ToInt("silver");
		data.Task.Terms.Gold = json.ToInt("gold");
		return data;
	}

	private ItemType ReadItem(char cell) {
		if (cell == 'H') {
			return ItemType.Hole;
		}
		int colour = FISH_LETTERS.IndexOf(cell);
		return colour < 0 ? ItemType.RandomFish : ItemType.FishRed + colour;
	}
}
