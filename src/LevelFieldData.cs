/// <summary>
/// One level's board, 8 by 8, indexed [column, row] with row 7 at the bottom: the items and the back field
/// (jars), the cell modifiers, the fish colour chances and the goals.
/// </summary>
public class LevelFieldData {
	public int Columns = Constants.FIELD_SIZE;
	public int Rows = Constants.FIELD_SIZE;
	public int MaxTurtles;
	public float[] Chances = new float[7];
	public ItemType[,] MainField = new ItemType[Constants.FIELD_SIZE, Constants.FIELD_SIZE];
	public ItemType[,] BackField = new ItemType[Constants.FIELD_SIZE, Constants.FIELD_SIZE];
	public bool[,] Package = new bool[Constants.FIELD_SIZE, Constants.FIELD_SIZE];
	public bool[,] Star = new bool[Constants.FIELD_SIZE, Constants.FIELD_SIZE];
	public bool[,] Oil = new bool[Constants.FIELD_SIZE, Constants.FIELD_SIZE];
	public int[,] Aquarium = new int[Constants.FIELD_SIZE, Constants.FIELD_SIZE];
	public int[,] Conch = new int[Constants.FIELD_SIZE, Constants.FIELD_SIZE];
	public int[,] Echinus = new int[Constants.FIELD_SIZE, Constants.FIELD_SIZE];
	public TaskData Task = new TaskData();
}
