/// <summary>
/// Declares a type with no members besides a parameterless constructor.
/// </summary>
public class SeafriendType
{
	public SeafriendType ()
	{
	}
}
