/// <summary>
/// Something an analytics worker can send: it writes itself as JSON.
/// </summary>
public interface IAnalycicsObject {
	string ToJsonString();
}
