/*
 * Keeps a stack of open popup windows. Awake reads a JSON resource that maps each WindowType to a
 * prefab path and creates the list, so it must run before any ShowWindow call. ShowWindow
 * instantiates the prefab, hides the current top window and pushes the new one. OnWindowClose
 * removes a window and shows whichever is then last. A shared shadow object stays visible while at
 * least one window is open, and new windows are placed at the point last given to SetWindowPoint.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using JsonObject;

public class WindowsController : MonoBehaviour {
    public Transform LoadingParent;
    public AudioSource MainAudioSoure;
    public GameObject Shadow;
    public AudioClip WindowCloseClip;
    public AudioClip WindowOpenClip;

    const string PATH = "Windows/";
    const string INFO_PATH = "windows";

    List<BaseWindow> _activeWindows;
    Vector3 _windowPosition;
    WindowInfo[] _windowsInfo;

    public void Awake() {
        TextAsset textAsset = Resources.Load(INFO_PATH) as TextAsset;
        JsonObject.JSON json = new JsonObject.JSON(textAsset.text);
        // The resource and its array share the key "windows". Each entry needs "path" and a "type"
        // spelled exactly as a WindowType name, or Enum.Parse throws.
        JsonObject.JSON[] infos = json.ToArray<JsonObject.JSON>(INFO_PATH);

        _windowsInfo = new WindowInfo[infos.Length];
        for (int i = 0; i < infos.Length; i++) {
            _windowsInfo[i] = new WindowInfo();
            _windowsInfo[i].Path = infos[i].ToString("path");
            _windowsInfo[i].Type = (WindowType)Enum.Parse(typeof(WindowType), infos[i].ToString("type"));
        }

        _activeWindows = new List<BaseWindow>();
    }

    public void SetWindowPoint(Vector3 pos) {
        _windowPosition = pos;
        Shadow.transform.position = pos;
        LoadingParent.transform.position = new Vector3(pos.x, pos.y, LoadingParent.transform.position.z);
    }

    public BaseWindow ShowWindow(WindowType type) {
        var obj = Instantiate(Resources.Load(PATH + GetWindowPath(type))) as GameObject;
        var window = obj.GetComponent<BaseWindow>();
        window.Type = type;
        window.SetController(this);
        var windowTransform = window.transform;
        // The window sits one unit lower on z than the window point, where the shadow is placed.
        windowTransform.position = _windowPosition - new Vector3(0f, 0f, 1f);

        if (_activeWindows.Count == 0)
            EnableShadow(true);

        if (_activeWindows.Count > 0) {
            _activeWindows[_activeWindows.Count - 1].gameObject.SetActive(false);
        }

        _activeWindows.Add(window);

        PlaySound(true);

        return window;
    }

    public void OnWindowClose(BaseWindow window) {
        // Remove accepts any open window, not just the top one. The window that is last afterwards
        // is reactivated.
        _activeWindows.Remove(window);
        
        if (_activeWindows.Count > 0) {
            _activeWindows[_activeWindows.Count - 1].gameObject.SetActive(true);
        }
        else {
            EnableShadow(false);
        }

        PlaySound(false);

        Resources.UnloadUnusedAssets();
    }

    public void EnableShadow(bool enable) {
        Shadow.SetActive(enable);
    }

    string GetWindowPath(WindowType type) {
        foreach (var windowInfo in _windowsInfo) {
            if (windowInfo.Type == type)
                return windowInfo.Path;
        }

        // The first matching entry wins; an unknown type yields an empty string.
        return string.Empty;
    }

	public int WindowsCount() {
		if (_activeWindows != null) 
			return _activeWindows.Count;

		return 0;
	}

    public void OnSceneChanged() {
        // Looks up an AudioSource again because the previous one may have belonged to the old
        // scene.
        MainAudioSoure = FindObjectOfType(typeof(AudioSource)) as AudioSource;
    
        foreach (var window in _activeWindows) {
            Destroy(window);
        }
    
        _activeWindows.Clear();

        EnableShadow(false);
    }

    void PlaySound(bool open) {
        if (MainAudioSoure != null && UserDataHolder.Options.Sound) {
            if (open)
                MainAudioSoure.PlayOneShot(WindowOpenClip);
            else
                MainAudioSoure.PlayOneShot(WindowCloseClip);
        }
    }
}
