/*
 * Runs one WWW request on its own object, and Init must be called before the first Update. The
 * callback gets true when the request finishes within TIMEOUT seconds and false otherwise, and the
 * object is destroyed in both cases.
 */
using UnityEngine;

/// <summary>
/// Www requset.
/// </summary>
public class WWWRequset : MonoBehaviour {

	const float TIMEOUT = 15f;

	WWW www;
	System.Action<bool, WWW> _callback;
	float _timer;

	public void Init (string Url, WWWForm form, System.Action<bool, WWW> callback) {
		if (form == null) {
			www = new WWW (Url);
		}
		else {
			www = new WWW (Url, form);
		}
		
		_callback = callback;
	}

	void Start () {
		
	}
	
	// Update is called once per frame
	void Update () {
		
		_timer += Time.deltaTime;
		
		// The timeout is checked before completion, so a request that finishes after 15 seconds is
		// still reported as failed.
		if (_timer < TIMEOUT) {
			if (www.isDone) {
				Destroy (gameObject);
				if (_callback != null) {
					_callback.Invoke (true, www);
				}
			}
		}
		else {
			if (_callback != null) {
				_callback.Invoke (false, www);
			}

			Destroy (gameObject);

			Debug.LogWarning ("www timeout: " + www.url);
		}
	}
}
