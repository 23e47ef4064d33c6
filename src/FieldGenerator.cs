/*
 * Builds a level's playing field from LevelFieldData. The field parents are shifted to centre the
 * level's column and row count, and the per-colour chances become cumulative ranges. RandomFish
 * cells are resolved to enabled colours, three-in-a-row runs left in the layout are broken, and
 * the caller's main and back arrays are filled with pooled fish or freshly instantiated obstacle
 * and jar prefabs. The ranges and _chances set by a builder are shared state that
 * GetRandomizedItem, GetAvailableFishColors and the combination breaker read, so a builder must
 * run before those are used. Chance indexes 0 to 6 stand for the seven fish colours.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// One serialized line of background cell objects. BackgroundLines is read as [j].Item[i], so the
/// first index is the field's second coordinate.
/// </summary>
[System.Serializable]
public class BackgroundCellLine
{
    public GameObject[] Item;
}

public class FieldGenerator : MonoBehaviour
{
    private BaseItem[,] _mainField;
    private BaseItem[,] _backField;

    /// <summary>
    /// Cumulative chance ranges per colour index. Colour i is picked when a roll in [0, _maxRange)
    /// falls in [_rangesMin[i], _rangesMax[i]), and disabled colours keep -1 in both. Example:
    /// chances 2, 0, 3 give [0,2), no range, and [2,5), with _maxRange 5.
    /// </summary>
    private float[] _rangesMax;
    private float[] _rangesMin;
    private float _maxRange;

    /// <summary>
    /// Holds the level's own Chances array reference, not a copy; a positive entry enables that
    /// colour for generation.
    /// </summary>
    private float[] _chances;

    public Transform FieldParent;
    public Transform FieldBackgroundParent;
    public Transform FieldTaskParticlesParent;

    /// <summary>
    /// Source of reusable fish items; obstacles and jars are created from the prefabs below
    /// instead.
    /// </summary>
    public TilePoolController PoolController;
    public FieldController FieldController;

    public BackgroundCellLine[] BackgroundLines;

    public GameObject HolePrefab;
    public GameObject BootPrefab;
    public GameObject JarPrefab;
    public GameObject BottlePrefab;
    public GameObject WheelPrefab;
    public GameObject AnchorPrefab;
    public GameObject TurtlePrefab;
    public GameObject CoralPrefab;

    #region Generating Field
    /// <summary>
    /// Builds the field from the level returned by GetCandyBoomLevel. Only fish and holes are
    /// placed in the main layer and plain jars in the back layer; cells with other types are left
    /// as they are in the caller's arrays.
    /// </summary>
    public LevelFieldData GetNewField(BaseItem[,] mainField, BaseItem[,] backField)
    {
        LevelFieldData fieldData = AppController.GetInstance().GetCandyBoomLevel();
        // X is shifted by half the empty width, and Y by half the empty height, downward. The
        // halving of Y happens when the shift is applied. Example: field size 9, 7 rows and cell
        // size 80 give fieldOffsetY 160 and a shift of -80. The shift is added to the current
        // localPosition, so each builder call moves the parents again.
        int fieldOffsetX = (Constants.FIELD_SIZE - fieldData.Columns) * Constants.CELL_SIZE / 2;
        int fieldOffsetY = (Constants.FIELD_SIZE - fieldData.Rows) * Constants.CELL_SIZE;
        FieldParent.transform.localPosition += new Vector3(fieldOffsetX, -fieldOffsetY / 2, 0);
        FieldTaskParticlesParent.transform.localPosition += new Vector3(fieldOffsetX, -fieldOffsetY / 2, 0);

        // Seven slots, one per colour, so Chances must not have more than seven entries.
        _rangesMax = new float[7];
        _rangesMin = new float[7];
        _maxRange = 0;

        _chances = fieldData.Chances;

        // Ranges are laid end to end in index order. Each colour's width equals its chance, and
        // _maxRange ends as the sum of the positive chances.
        for (int i = 0; i < fieldData.Chances.Length; i++)
        {
            _rangesMax[i] = -1;
            _rangesMin[i] = -1;
            if (fieldData.Chances[i] > 0)
            {
                _rangesMin[i] = _maxRange;
                _rangesMax[i] = _maxRange + fieldData.Chances[i];
                _maxRange = _rangesMax[i];
            }
        }

        // RandomFish placeholders are resolved first, so the combination breaker compares real
        // colours.
        RandomizeField(fieldData);

        BreakDefaultCombinations(fieldData);

        for (int i = 0; i < Constants.FIELD_SIZE; i++)
        {
            for (int j = 0; j < Constants.FIELD_SIZE; j++)
            {
                // Fish are taken from the pool and initialised with their colour; holes are new
                // prefab instances.
                switch (fieldData.MainField[i, j])
                {
                    case ItemType.FishRed:
                    case ItemType.FishGreen:
                    case ItemType.FishBlue:
                    case ItemType.FishYellow:
                    case ItemType.FishPurple:
                    case ItemType.FishOrange:
                    case ItemType.FishWhite:
                        mainField[i, j] = PoolController.GetFreeItem();
                        mainField[i,j].Init(new ItemCoords(i, j), FieldParent, fieldData.MainField[i, j], FieldController);
                        break;
                    case ItemType.Hole:
                        mainField[i, j] = GenerateHole();
                        mainField[i, j].Init(new ItemCoords(i, j), FieldParent, ItemType.Hole, FieldController);
                        break;
                }

                switch (fieldData.BackField[i, j])
                {
                    // SetLevel(false) gives the plain jar; GenerateNormalField gives Jar2 cells
                    // the same prefab with SetLevel(true).
                    case ItemType.Jar:
                        backField[i, j] = GenerateJar();
                        backField[i, j].Init(new ItemCoords(i, j), FieldBackgroundParent, ItemType.Jar, FieldController);
                        (backField[i, j] as Jar).SetLevel(false);
                        break;
                }
            }
        }

        return fieldData;
    }

    /// <summary>
    /// Public entry point for building a level; it delegates to the loaded-level builder.
    /// </summary>
    public LevelFieldData GenerateField(BaseItem[,] mainField, BaseItem[,] backField)
    {
        return GenerateNormalField(mainField, backField);
    }

    /// <summary>
    /// Uses the same centring, range and randomising pipeline as GetNewField, but on
    /// LoadCurrentLevel. It also places boots, bottles, wheels, anchors, turtles and corals,
    /// applies per-cell fish modifiers, hides the background tile under each hole, and tells Jar
    /// and Jar2 apart.
    /// </summary>
    private LevelFieldData GenerateNormalField(BaseItem[,] mainField, BaseItem[,] backField)
    {
        LevelFieldData loadedField = AppController.GetInstance().LoadCurrentLevel();
        int fieldOffsetX = (Constants.FIELD_SIZE - loadedField.Columns) * Constants.CELL_SIZE / 2;
        int fieldOffsetY = (Constants.FIELD_SIZE - loadedField.Rows) * Constants.CELL_SIZE;
        FieldParent.transform.localPosition += new Vector3(fieldOffsetX, -fieldOffsetY/2 , 0);
        FieldTaskParticlesParent.transform.localPosition += new Vector3(fieldOffsetX , -fieldOffsetY/2, 0);

        _rangesMax = new float[7];
        _rangesMin = new float[7];
        _maxRange = 0;

        _chances = loadedField.Chances;

        for (int i = 0; i < loadedField.Chances.Length; i++)
        {
            _rangesMax[i] = -1;
            _rangesMin[i] = -1;
            if (loadedField.Chances[i] > 0)
            {
                _rangesMin[i] = _maxRange;
                _rangesMax[i] = _maxRange + loadedField.Chances[i];
                _maxRange = _rangesMax[i];
            }
        }

        RandomizeField(loadedField);

        BreakDefaultCombinations(loadedField);

        for (int i = 0; i < Constants.FIELD_SIZE; i++)
        {
            for (int j = 0; j < Constants.FIELD_SIZE; j++)
            {
                switch (loadedField.MainField[i, j])
                {
                    case ItemType.FishRed:
                    case ItemType.FishGreen:
                    case ItemType.FishBlue:
                    case ItemType.FishYellow:
                    case ItemType.FishPurple:
                    case ItemType.FishOrange:
                    case ItemType.FishWhite:
                        mainField[i, j] = PoolController.GetFreeItem();
                        mainField[i, j].Init(new ItemCoords(i, j), FieldParent, loadedField.MainField[i, j], FieldController);
                        // The modifiers are checked independently, so one fish can carry several
                        // of them at once. Package, star and oil are flags; aquarium, conch and
                        // echinus apply only above zero and pass their stored level through.
                        Fish fish = mainField[i, j] as Fish;
                        if (loadedField.Package[i, j])
                        {
                            fish.SetPackageState(true);
                        }
                        if (loadedField.Star[i, j])
                        {
                            fish.SetStarState(true);
                        }
                        if (loadedField.Aquarium[i, j] > 0)
                        {
                            fish.SetAquariumState(loadedField.Aquarium[i, j]);
                        }
                        if (loadedField.Conch[i, j] > 0)
                        {
                            fish.SetConchLevel(loadedField.Conch[i, j]);
                        }
                        if (loadedField.Oil[i, j])
                        {
                            fish.SetOilState(true);
                        }
                        if (loadedField.Echinus[i, j] > 0)
                        {
                            fish.SetEchinusState(loadedField.Echinus[i, j]);
                        }
                        break;
                    case ItemType.Hole:
                        mainField[i, j] = GenerateHole();
                        // Background lines are indexed the other way round from the field arrays:
                        // line j, item i.
                        BackgroundLines[j].Item[i].SetActive(false);
                        mainField[i, j].Init(new ItemCoords(i, j), FieldParent, ItemType.Hole, FieldController);
                        break;
                    case ItemType.Boot:
                        mainField[i, j] = GenerateBoot();
                        mainField[i, j].Init(new ItemCoords(i, j), FieldParent, ItemType.Boot, FieldController);
                        break;
                    case ItemType.Bottle:
                        mainField[i, j] = GenerateBottle();
                        mainField[i, j].Init(new ItemCoords(i, j), FieldParent, ItemType.Bottle, FieldController);
                        break;
                    case ItemType.Wheel:
                        mainField[i, j] = GenerateWheel();
                        mainField[i, j].Init(new ItemCoords(i, j), FieldParent, ItemType.Wheel, FieldController);
                        break;
                    case ItemType.Anchor:
                        mainField[i, j] = GenerateAnchor();
                        mainField[i, j].Init(new ItemCoords(i, j), FieldParent, ItemType.Anchor, FieldController);
                        break;
                    case ItemType.Turtle:
                        mainField[i, j] = GenerateTurtle();
                        mainField[i, j].Init(new ItemCoords(i, j), FieldParent, ItemType.Turtle, FieldController);
                        break;
                    case ItemType.Coral:
                        mainField[i, j] = GenerateCoral();
                        mainField[i, j].Init(new ItemCoords(i, j), FieldParent, ItemType.Coral, FieldController);
                        break;
                }

                switch (loadedField.BackField[i, j])
                {
                    case ItemType.Jar:
                        backField[i, j] = GenerateJar();
                        backField[i, j].Init(new ItemCoords(i, j), FieldBackgroundParent, ItemType.Jar, FieldController);
                        (backField[i, j] as Jar).SetLevel(false);
                        break;
                    case ItemType.Jar2:
                        // Jar2 reuses the jar prefab and initialises it as ItemType.Jar; only
                        // SetLevel(true) distinguishes it.
                        backField[i, j] = GenerateJar();
                        backField[i, j].Init(new ItemCoords(i, j), FieldBackgroundParent, ItemType.Jar, FieldController);
                        (backField[i, j] as Jar).SetLevel(true);
                        break;
                }
            }
        }

        return loadedField;
    }

    /// <summary>
    /// Builds a fixed layout in the cells i 5–7, j 5–7 and fills every other cell with a hole. It
    /// overrides the loaded task with a star target of 500 and 8 moves. It does not shift the
    /// parents, resolve RandomFish or break combinations, and its holes are not passed to Init.
    /// </summary>
    private LevelFieldData GenerateFieldForTest(BaseItem[,] mainField, BaseItem[,] backField)
    {
        LevelFieldData loadedField = AppController.GetInstance().LoadCurrentLevel();

        _rangesMax = new float[7];
        _rangesMin = new float[7];
        _maxRange = 0;

        _chances = loadedField.Chances;

        for (int i = 0; i < loadedField.Chances.Length; i++)
        {
            _rangesMax[i] = -1;
            _rangesMin[i] = -1;
            if (loadedField.Chances[i] > 0)
            {
                _rangesMin[i] = _maxRange;
                _rangesMax[i] = _maxRange + loadedField.Chances[i];
                _maxRange = _rangesMax[i];
            }
        }

        // Tasks is read and written like a dictionary. Add is used only when there is no star
        // entry yet, so an existing entry is overwritten instead of added twice.
        if(!loadedField.Task.HasTaskItem(TaskType.star))
        {
            loadedField.Task.Tasks.Add(TaskType.star, 500);
        }
        else
        {
            loadedField.Task.Tasks[TaskType.star] = 500;
        }

        loadedField.Task.Terms.Moves = 8;

        for (int i = 0; i < Constants.FIELD_SIZE; i++)
        {
            for (int j = 0; j < Constants.FIELD_SIZE; j++)
            {
                if (i == 5 && j == 5)
                {
                    mainField[i, j] = PoolController.GetFreeItem();
                    mainField[i, j].Init(new ItemCoords(i, j), FieldParent, ItemType.FishRed, FieldController);
                }
                else if (i == 6 && j == 5)
                {
                    mainField[i, j] = PoolController.GetFreeItem();
                    mainField[i, j].Init(new ItemCoords(i, j), FieldParent, ItemType.FishBlue, FieldController);
                }
                else if (i == 7 && j == 5)
                {
                    mainField[i, j] = PoolController.GetFreeItem();
                    mainField[i, j].Init(new ItemCoords(i, j), FieldParent, ItemType.FishWhite, FieldController);
                }
                else if (i == 5 && j == 6)
                {
                    mainField[i, j] = PoolController.GetFreeItem();
                    mainField[i, j].Init(new ItemCoords(i, j), FieldParent, ItemType.FishBlue, FieldController);
                }
                else if (i == 6 && j == 6)
                {
                    mainField[i, j] = PoolController.GetFreeItem();
                    mainField[i, j].Init(new ItemCoords(i, j), FieldParent, ItemType.FishRed, FieldController);
                }
                else if (i == 7 && j == 6)
                {
                    mainField[i, j] = GenerateHole();
                    BackgroundLines[j].Item[i].SetActive(false);
                }
                else if (i == 5 && j == 7)
                {
                    mainField[i, j] = PoolController.GetFreeItem();
                    mainField[i, j].Init(new ItemCoords(i, j), FieldParent, ItemType.FishPurple, FieldController);
                }
                else if (i == 6 && j == 7)
                {
                    // The cells (6,7) and (7,7) get vertical special types, placed side by side.
                    mainField[i, j] = PoolController.GetFreeItem();
                    mainField[i, j].Init(new ItemCoords(i, j), FieldParent, ItemType.FishYellow, FieldController);
                    (mainField[i, j] as Fish).ChangeSuperType(FigureType.LongVertical);
                }
                else if (i == 7 && j == 7)
                {
                    mainField[i, j] = PoolController.GetFreeItem();
                    mainField[i, j].Init(new ItemCoords(i, j), FieldParent, ItemType.FishGreen, FieldController);
                    (mainField[i, j] as Fish).ChangeSuperType(FigureType.LongVertical);
                }
                else
                {
                    mainField[i, j] = GenerateHole();
                    BackgroundLines[j].Item[i].SetActive(false);
                }
            }
        }

        return loadedField;
    }

    /// <summary>
    /// Draws the colour of a new fish from the chance-weighted ranges set by the last field
    /// builder.
    /// </summary>
    public ItemType GetRandomizedItem()
    {
        return GenerateNormalRandomizedItem();
    }

    private ItemType GenerateNormalRandomizedItem()
    {
        // The float overload of Range includes its maximum. A roll exactly equal to _maxRange, or
        // any roll when all chances are zero, matches no half-open range and falls through to
        // FishBlue. Example: with ranges [0,2) and [2,5), a roll of 1.2 gives FishRed and a roll
        // of 3.7 gives FishBlue.
        float result = UnityEngine.Random.Range(0, _maxRange);
        for (int i = 0; i < _chances.Length; i++)
        {
            if (_rangesMax[i] >= 0 && _rangesMin[i] >= 0)
            {
                if (result >= _rangesMin[i] && result < _rangesMax[i])
                {
                    return GetItemTypeFromIndex(i);
                }
            }
        }
        return ItemType.FishBlue;
    }

    /// <summary>
    /// Every colour with a nonzero chance is equally likely. Example: chances 0, 5, 5 give the
    /// second or third colour, never the first.
    /// </summary>
    private ItemType GetEqualRandomizedItem()
    {
        // The integer overload of Range excludes its maximum, so each enabled index is equally
        // likely. When no colour is enabled, index 0 (FishRed) is returned.
        int[] enabled = Enumerable.Range(0, _chances.Length).Where(x => _chances[x] > 0).ToArray();
        int value = enabled.Length;
        return GetItemTypeFromIndex(value > 0 ? enabled[UnityEngine.Random.Range(0, value)] : 0);
    }

    /// <summary>
    /// Drives GenerateTestRandomizedItem's scripted sequence: three whites, then green, yellow and
    /// white, then weighted random draws. The counter is never reset.
    /// </summary>
    private int _newItemCounter = 0;
    private ItemType GenerateTestRandomizedItem()
    {
        if(_newItemCounter < 3)
        {
            _newItemCounter++;
            return ItemType.FishWhite;
        }
        else
        {
            _newItemCounter++;
            switch (_newItemCounter)
            {
                case 4:
                    return ItemType.FishGreen;
                case 5:
                    return ItemType.FishYellow;
                case 6:
                    return ItemType.FishWhite;
                default:
                    return GenerateNormalRandomizedItem();
            }
        }

    }

    /// <summary>
    /// Lists the enabled colours in index order from red to white, leaving out zero chances; with
    /// no enabled colours the list is empty.
    /// </summary>
    public List<ItemType> GetAvailableFishColors()
	{
		List<ItemType> itemsList = new List<ItemType> ();
		for (int i = 0; i < _chances.Length; i++)
		{
			if(_chances[i] > 0)
			{
				itemsList.Add(GetItemTypeFromIndex(i));
			}
		}
		return itemsList;
	}

    /// <summary>
    /// Maps chance index 0–6 to a fish colour; any other index gives FishRed.
    /// </summary>
    private ItemType GetItemTypeFromIndex(int i)
    {
        switch (i)
        {
            case 0:
                return ItemType.FishRed;
            case 1:
                return ItemType.FishGreen;
            case 2:
                return ItemType.FishBlue;
            case 3:
                return ItemType.FishYellow;
            case 4:
                return ItemType.FishPurple;
            case 5:
                return ItemType.FishOrange;
            case 6:
                return ItemType.FishWhite;
        }
        return ItemType.FishRed;
    }

    //check if item can be generated on field
    private bool IsCanGenerateItem(ItemType type)
    {
        // Reverse of GetItemTypeFromIndex. A non-fish type keeps index 0, so it reports red's
        // chance.
        int index = 0;
        switch (type)
        {
            case ItemType.FishRed:
                index = 0;
                break;
            case ItemType.FishGreen:
                index = 1;
                break;
            case ItemType.FishBlue:
                index = 2;
                break;
            case ItemType.FishYellow:
                index = 3;
                break;
            case ItemType.FishPurple:
                index = 4;
                break;
            case ItemType.FishOrange:
                index = 5;
                break;
            case ItemType.FishWhite:
                index = 6;
                break;
        }
        if (_chances[index] > 0)
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Replaces RandomFish placeholders in place in the level data. Each is replaced with an
    /// equally likely enabled colour, so the weights are ignored here.
    /// </summary>
    private void RandomizeField(LevelFieldData loadedField)
    {
        for (int i = 0; i < Constants.FIELD_SIZE; i++)
        {
            for (int j = 0; j < Constants.FIELD_SIZE; j++)
            {
                if (loadedField.MainField[i, j] == ItemType.RandomFish)
                {
                    loadedField.MainField[i, j] = GetEqualRandomizedItem();
                }
            }
        }
    }

    /// <summary>
    /// Scans i and j in increasing order, so each cell is checked only against the two cells before
    /// it on each axis, which are already settled. Cells with a conch or with oil are never
    /// recoloured, so a run that ends on one can remain.
    /// </summary>
    private void BreakDefaultCombinations(LevelFieldData loadedField)
    {
        for (int i = 0; i < Constants.FIELD_SIZE; i++)
        {
            for (int j = 0; j < Constants.FIELD_SIZE; j++)
            {
                if (loadedField.Conch[i, j] <= 0 && loadedField.Oil[i,j] == false)
                {
                    if (CheckFieldGeneration(i, j, loadedField.MainField[i, j], loadedField.MainField))
                    {
                        loadedField.MainField[i, j] = GetTypeOtherThanNeighbours(i, j, loadedField.MainField[i, j],
                            loadedField.MainField);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Each factory instantiates a new prefab copy and returns its component, which the caller then
    /// initialises; these items are not pooled.
    /// </summary>
    public Hole GenerateHole()
    {
        GameObject go = (GameObject)Instantiate(HolePrefab);
        return go.GetComponent<Hole>();
    }
    public Boot GenerateBoot()
    {
        GameObject go = (GameObject)Instantiate(BootPrefab);
        return go.GetComponent<Boot>();
    }
    public Turtle GenerateTurtle()
    {
        GameObject go = (GameObject)Instantiate(TurtlePrefab);
        return go.GetComponent<Turtle>();
    }
    public Coral GenerateCoral()
    {
        GameObject go = (GameObject)Instantiate(CoralPrefab);
        return go.GetComponent<Coral>();
    }
    public Bottle GenerateBottle()
    {
        GameObject go = (GameObject)Instantiate(BottlePrefab);
        return go.GetComponent<Bottle>();
    }
    public Wheel GenerateWheel()
    {
        GameObject go = (GameObject)Instantiate(WheelPrefab);
        return go.GetComponent<Wheel>();
    }
    public FieldAnchor GenerateAnchor()
    {
        GameObject go = (GameObject)Instantiate(AnchorPrefab);
        return go.GetComponent<FieldAnchor>();
    }
    public Jar GenerateJar()
    {
        GameObject go = (GameObject)Instantiate(JarPrefab);
        return go.GetComponent<Jar>();
    }

    //check if item generated in correct position
    private bool CheckFieldGeneration(int i, int j, ItemType type, ItemType[,] arr)
    {
        // Looks back from (i, j) over itself and the two previous cells on each axis. A count of 3
        // means all three match, so (i, j) completes a run. Example: red at (i-2, j), (i-1, j) and
        // (i, j) gives sameIs 3 and true. Only the list counts matter, not the stored positions.
        if (type == ItemType.NONE)
            return false;
        if (!FieldController.IsFish(type))
            return false;
        List<Vector2> sameJs = new List<Vector2>();
        List<Vector2> sameIs = new List<Vector2>();
        for (int index = 0; index < 3; index++)
        {
            if (i - index >= 0 && arr[i - index, j] == type)
                sameIs.Add(new Vector2(j, i - index));
            if (j - index >= 0 && arr[i, j - index] == type)
                sameJs.Add(new Vector2(j - index, i));
            if (sameJs.Count == 3 || sameIs.Count == 3)
                return true;
        }
        return false;
    }

    //get type which different neighbours in same range
    private ItemType GetTypeOtherThanNeighbours(int i, int j, ItemType type, ItemType[,] arr)
    {
        // Collects the fish colours of the four orthogonal neighbours, including cells that the
        // scan in BreakDefaultCombinations has not reached yet.
        List<ItemType> foundTypes = new List<ItemType>();
        if (i - 1 >= 0 && FieldController.IsFish(arr[i - 1, j]))
            foundTypes.Add(arr[i - 1, j]);
        if (i + 1 <= Constants.FIELD_SIZE - 1 && FieldController.IsFish(arr[i + 1, j]))
            foundTypes.Add(arr[i + 1, j]);
        if (j - 1 >= 0 && FieldController.IsFish(arr[i, j - 1]))
            foundTypes.Add(arr[i, j - 1]);
        if (j + 1 <= Constants.FIELD_SIZE - 1 && FieldController.IsFish(arr[i, j + 1]))
            foundTypes.Add(arr[i, j + 1]);

        // The weighted random colour is only a fallback. The loop casts 1 to 6 to ItemType and
        // takes the first value that no neighbour has and whose chance is enabled, so the result
        // is fixed whenever such a value exists. The choice depends on the enum's numeric order,
        // and value 0 is never tried.
        ItemType result = GetRandomizedItem();
        for (int index = 1; index < 7; index++)
        {
            if (!foundTypes.Contains((ItemType)index) && IsCanGenerateItem((ItemType)index))
            {
                result = (ItemType)index;
                break;
            }
        }
        return result;
    }

    #endregion
}
