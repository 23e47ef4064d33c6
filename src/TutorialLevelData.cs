/// <summary>
/// Converts a 1-based level number into zero-based season and in-season indices; with a season size
/// of 10, level 23 becomes season 2, index 2. IsHaveTutorial needs season, index and sublevel all
/// to match. IsBelowLevel ignores sublevel and is true when this tutorial's position is at or
/// before the given one.
/// </summary>
public class TutorialLevelData {
    private int _season;
    private int _level;
    private LevelType _sublevel;

    private FieldTutorialType _type;

    public TutorialLevelData(int readableLevelNumber, FieldTutorialType type, LevelType typeLevel = LevelType.Normal) {
        _season = (readableLevelNumber - 1) / Constants.MAX_LEVEL_IN_SEASON;
        _level = (readableLevelNumber - 1) % Constants.MAX_LEVEL_IN_SEASON;
        _sublevel = typeLevel;
        _type = type;
    }

    public bool IsHaveTutorial(int season, int level, LevelType sublevel) {
        if (_season == season && _level == level && _sublevel == sublevel) {
            return true;
        }

        return false;
    }

    public bool IsBelowLevel(int season, int level) {
        if (_season < season) {
            return true;
        }

        if (_season > season) {
            return false;
        }

        if (_level <= level) {
            return true;
        }

        return false;
    }

    public FieldTutorialType GetTutorialType() {
        return _type;
    }
}
