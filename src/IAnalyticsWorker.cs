/// <summary>
/// A backend that analytics events are sent to.
/// </summary>
public interface IAnalyticsWorker {
	void SendObject(IAnalycicsObject obj);
}
