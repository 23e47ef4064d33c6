// Stand-in for the 2D Toolkit (tk2d): sprites, camera, anchors and UI controls keep their values;
// a UI item is pressed through Press, which raises OnClickUIItem as a tap on the device does.
using System;
using UnityEngine;

public class tk2dSpriteCollectionData : UnityEngine.Object { }

[RequireComponent(typeof(MeshRenderer))]
public class tk2dBaseSprite : MonoBehaviour
{
    public string spriteName;
    public int spriteId;
    public tk2dSpriteCollectionData Collection;
    public Color color = Color.white;
    public Vector3 scale = Vector3.one;

    public void SetSprite(string spriteName) { this.spriteName = spriteName; }
    public void SetSprite(tk2dSpriteCollectionData newCollection, int spriteId) { Collection = newCollection; this.spriteId = spriteId; }
}

public class tk2dSprite : tk2dBaseSprite { }
public class tk2dSlicedSprite : tk2dBaseSprite { public Vector2 dimensions = new Vector2(50, 50); }
public class tk2dClippedSprite : tk2dBaseSprite { public Rect ClipRect = new Rect(0, 0, 1, 1); }

public class tk2dSpriteAnimator : MonoBehaviour
{
    public string playing;
    public void Play(string name) { playing = name; }
}

public class tk2dCamera : MonoBehaviour
{
    public float ZoomFactor = 1f;
    public Rect ScreenExtents { get { return new Rect(-Screen.width / 2f, -Screen.height / 2f, Screen.width, Screen.height); } }
}

public class tk2dCameraAnchor : MonoBehaviour { public Camera AnchorCamera; }

public static class tk2dSystem
{
    public static string CurrentPlatform { get; set; }

    /// <summary>Sprite collections are art, which this machine does not have: there is nothing to load.</summary>
    public static T LoadResourceByName<T>(string name) where T : UnityEngine.Object { return null; }
}

public class tk2dUIAudioManager : MonoBehaviour
{
    static tk2dUIAudioManager instance;

    public static tk2dUIAudioManager Instance
    {
        get
        {
            if (!instance) instance = new GameObject("tk2dUIAudioManager").AddComponent<tk2dUIAudioManager>();
            return instance;
        }
    }

    public void Play(AudioClip clip) { }
}

public class tk2dUIItem : MonoBehaviour
{
    public event Action<tk2dUIItem> OnClickUIItem;

    /// <summary>A tap on the item: raises OnClickUIItem.</summary>
    public void Press() { if (OnClickUIItem != null) Engine.Guarded(() => OnClickUIItem(this)); }

    /// <summary>Whether anything listens to the item's taps.</summary>
    public bool HasListeners { get { return OnClickUIItem != null; } }
}

public class tk2dUIScrollableArea : MonoBehaviour { public float ContentLength; }

public class tk2dUITextInput : MonoBehaviour
{
    string text = "";
    public event Action<tk2dUITextInput> OnTextChange;

    public string Text
    {
        get { return text; }
        set { text = value ?? ""; if (OnTextChange != null) OnTextChange(this); }
    }
}

public class tk2dUIToggleButton : MonoBehaviour
{
    bool isOn;
    public event Action<tk2dUIToggleButton> OnToggle;

    public bool IsOn
    {
        get { return isOn; }
        set { if (isOn == value) return; isOn = value; if (OnToggle != null) OnToggle(this); }
    }
}

public class tk2dUIToggleControl : tk2dUIToggleButton { }
