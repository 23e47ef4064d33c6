/*
 * Requests a device identifier from an Android Java object, which replies by messaging
 * GetIDCallback on this GameObject, and falls back to SystemInfo.deviceUniqueIdentifier when the
 * call fails or the reply is empty.
 */
using System;
using UnityEngine;

public class DeviceIdBridge : MonoBehaviour {
	private AndroidJavaObject _javaObject;
	private Action<string> _callback;
	public DeviceIdBridge() {}

	public void Init() {
		try {
			_javaObject = new AndroidJavaObject("com.brileren.plugins.UnityIdBridge");
			// Init must run first, because if it throws then _javaObject stays null and later
			// calls take their fallbacks.
			_javaObject.Call("InitNewField", gameObject.name, "GetIDCallback");
		} catch {
		}
	}

	public void Getidfv_gadid(Action<string> callback) {
		try {
			_callback = callback;
			_javaObject.Call("TakeId");
		} catch {
			if (callback != null)
				callback(SystemInfo.deviceUniqueIdentifier);
		}
	}

	public void GetIDCallback(string id) {
		if (_callback != null) {
			if (!string.IsNullOrEmpty(id)) {
				_callback(id);
			} else {
				_callback(SystemInfo.deviceUniqueIdentifier);
			}
		}
	}

	public void Dispose() {
		if (_javaObject != null)
			_javaObject.Dispose();
	}

	public string GetAndroidID() {
		try {
			return _javaObject.Call<string>("GetAndroidID");
		} catch {
			// An empty string signals any failure, including a null _javaObject.
			return string.Empty;
		}
	}
}
