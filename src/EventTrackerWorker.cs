using UnityEngine;

/// <summary>
/// Posts each event's JSON, with the tracker's app id, to the event tracker's address.
/// </summary>
public class EventTrackerWorker : IAnalyticsWorker {
	private readonly string _url;
	private readonly string _app;

	public EventTrackerWorker(string url, string app) {
		_url = url;
		_app = app;
	}

	public void SendObject(IAnalycicsObject obj) {
		WWWForm form = new WWWForm();
		form.AddField("app", _app);
		form.AddField("event", obj.ToJsonString());
		new WWW(_url, form);
	}
}
