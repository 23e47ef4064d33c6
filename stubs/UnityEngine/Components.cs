// Stand-in for Unity's rendering, audio, physics, device and GUI classes: they keep the values they are given.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public enum TextureFormat { ARGB32 = 5, RGBA32 = 4 }
    public enum TextAnchor { UpperLeft, UpperCenter, UpperRight, MiddleLeft, MiddleCenter, MiddleRight, LowerLeft, LowerCenter, LowerRight }

    public static class Screen
    {
        public static int width { get; set; } = 640;
        public static int height { get; set; } = 960;
        public static int sleepTimeout { get; set; }
    }

    public static class SleepTimeout { public const int NeverSleep = -1; public const int SystemSetting = -2; }

    public static class SystemInfo
    {
        /// <summary>
        /// Fixed values, unlike Unity, which reports the device's memory, model and system.
        /// </summary>
        public static int systemMemorySize { get { return 2048; } }
        public static string deviceModel { get { return "Stand-in device"; } }
        public static string operatingSystem { get { return "Android OS (stand-in)"; } }
        public static string deviceUniqueIdentifier { get { return Environment.MachineName.GetHashCode().ToString("x8") + "0000000000000000"; } }
    }

    public class AudioClip : Object { }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public bool isPlaying { get; private set; }
        /// <summary>
        /// isPlaying stays true until Stop, unlike Unity, where it turns false when the clip ends;
        /// PlayOneShot does nothing.
        /// </summary>
        public void Play() { isPlaying = true; }
        public void Stop() { isPlaying = false; }
        public void PlayOneShot(AudioClip clip) { }
    }

    public class Animator : Behaviour
    {
        readonly Dictionary<string, object> parameters = new Dictionary<string, object>();

        /// <summary>
        /// The animation events of the clips a trigger starts: after the given seconds the method of that name is
        /// called on this object, as Unity's clips do. The scene sets them; with none, a trigger only records.
        /// </summary>
        public readonly Dictionary<string, List<KeyValuePair<float, string>>> Events = new Dictionary<string, List<KeyValuePair<float, string>>>();
        public bool GetBool(string name) { return parameters.TryGetValue(name, out object v) && (bool)v; }
        public void SetBool(string name, bool value) { parameters[name] = value; }
        public void SetInteger(string name, int value) { parameters[name] = value; }
        public void SetTrigger(string name)
        {
            // The trigger stays set, unlike Unity, which resets a trigger once a transition
            // consumes it.
            parameters[name] = true;
            if (Events.TryGetValue(name, out List<KeyValuePair<float, string>> events))
                foreach (KeyValuePair<float, string> e in events) Engine.After(e.Key, () => { if (this) gameObject.SendMessage(e.Value); });
        }
    }

    public class ParticleSystem : Component
    {
        public struct Particle
        {
            public Vector3 position { get; set; }
            public Vector3 velocity { get; set; }
            public float size { get; set; }
            public float rotation { get; set; }
            public float lifetime { get; set; }
            public float startLifetime { get; set; }
            public Color32 color { get; set; }
        }

        public Color startColor { get; set; } = Color.white;
        public float startLifetime { get; set; } = 1f;
        public float startRotation { get; set; }
        public float startSize { get; set; } = 1f;
        public float startSpeed { get; set; } = 1f;
        /// <summary>
        /// Both overloads emit nothing, unlike Unity, which adds particles to the system.
        /// </summary>
        public void Emit(int count) { }
        public void Emit(Particle particle) { }
    }

    public class Texture : Object
    {
        public int width { get; protected set; }
        public int height { get; protected set; }
    }

    public class Texture2D : Texture
    {
        byte[] data = new byte[0];
        Color[] pixels;

        public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, false) { }

        public Texture2D(int width, int height, TextureFormat format, bool mipmap)
        {
            this.width = width;
            this.height = height;
            pixels = new Color[width * height];
        }

        /// <summary>Keeps the image bytes; a PNG's size is read from its header.</summary>
        public bool LoadImage(byte[] bytes)
        {
            // The bytes are not decoded: the pixels are left blank and any non-empty input counts
            // as loaded, unlike Unity, which decodes PNG or JPG and returns false for data it
            // cannot read.
            data = bytes ?? new byte[0];
            if (data.Length > 24 && data[1] == 'P' && data[2] == 'N' && data[3] == 'G')
            {
                width = data[16] << 24 | data[17] << 16 | data[18] << 8 | data[19];
                height = data[20] << 24 | data[21] << 16 | data[22] << 8 | data[23];
            }
            pixels = new Color[width * height];
            return data.Length > 0;
        }

        /// <summary>
        /// Gives back the loaded bytes, ignoring SetPixel and SetPixels, unlike Unity, which
        /// encodes the current pixels.
        /// </summary>
        public byte[] EncodeToPNG() { return data; }
        public Color GetPixel(int x, int y) { return pixels[Math.Clamp(y, 0, height - 1) * width + Math.Clamp(x, 0, width - 1)]; }
        public void SetPixel(int x, int y, Color color) { pixels[y * width + x] = color; }
        public Color GetPixelBilinear(float u, float v) { return GetPixel((int)(u * width), (int)(v * height)); }
        public Color[] GetPixels(int miplevel) { return (Color[])pixels.Clone(); }
        public void SetPixels(Color[] colors, int miplevel) { pixels = (Color[])colors.Clone(); }
        public void Apply() { }
    }

    public class Material : Object
    {
        public Texture mainTexture { get; set; }
        /// <summary>
        /// Ignores nameID and always gives the main texture, unlike Unity, which looks up the named
        /// property.
        /// </summary>
        public Texture GetTexture(int nameID) { return mainTexture; }
    }

    public class Renderer : Component
    {
        public bool enabled { get; set; } = true;
        public Material material { get; set; } = new Material();
        public Bounds bounds { get; set; }
    }

    public class MeshRenderer : Renderer { }

    public class Mesh : Object
    {
        public Vector3[] vertices { get; set; }
        public Vector2[] uv { get; set; }
        public int[] triangles { get; set; }
        public Color[] colors { get; set; }
        public void RecalculateNormals() { }
    }

    [RequireComponent(typeof(MeshRenderer))]
    public class MeshFilter : Component { public Mesh mesh { get; set; } = new Mesh(); }

    [RequireComponent(typeof(MeshRenderer))]
    public class TextMesh : Component
    {
        public string text { get; set; } = "";
        public Color color { get; set; } = Color.white;
    }

    public class Collider : Component { public bool enabled { get; set; } = true; }
    public class BoxCollider : Collider { }

    public class Camera : Behaviour
    {
        public static Camera main { get { GameObject go = GameObject.FindGameObjectWithTag("MainCamera"); return go ? go.GetComponent<Camera>() : null; } }
    }

    [Serializable]
    public class AnimationCurve
    {
        /// <summary>A curve with no keys set in the inspector: a straight ramp from 0 to 1.</summary>
        public float Evaluate(float time) { return Mathf.Clamp01(time); }
    }

    public class GUIStyleState
    {
        public Texture2D background { get; set; }
        public Color textColor { get; set; }
    }

    public class GUIStyle
    {
        public TextAnchor alignment { get; set; }
        public int fontSize { get; set; }
        public GUIStyleState normal { get; set; } = new GUIStyleState();
        public GUIStyleState onNormal { get; set; } = new GUIStyleState();
        public GUIStyleState onHover { get; set; } = new GUIStyleState();
        public GUIStyleState onActive { get; set; } = new GUIStyleState();
        public GUIStyleState onFocused { get; set; } = new GUIStyleState();
    }

    /// <summary>Immediate-mode GUI: nothing is drawn here and no button is pressed.</summary>
    public static class GUI
    {
        public static bool Button(Rect position, string text) { return false; }
        public static bool Button(Rect position, string text, GUIStyle style) { return false; }
        public static string TextArea(Rect position, string text) { return text; }
        public static void Label(Rect position, string text) { }
    }

    public class AndroidJavaException : Exception { public AndroidJavaException(string message) : base(message) { } }

    /// <summary>
    /// A Java object of an Android plug-in. Plug-ins that this machine stands in for are C# classes registered under
    /// their Java name; any other class fails as on a device without the plug-in.
    /// </summary>
    public class AndroidJavaObject : IDisposable
    {
        public static readonly Dictionary<string, Type> Plugins = new Dictionary<string, Type> { { "com.brileren.customwebview.WebViewLauncher", typeof(WebViewLauncher) } };
        readonly object instance;

        public AndroidJavaObject(string className, params object[] args)
        {
            if (!Plugins.TryGetValue(className, out Type type))
                throw new AndroidJavaException("java.lang.ClassNotFoundException: " + className);
            instance = Activator.CreateInstance(type, args);
        }

        public void Call(string methodName, params object[] args) { Invoke(methodName, args); }
        public T Call<T>(string methodName, params object[] args) { return (T)Invoke(methodName, args); }

        object Invoke(string methodName, object[] args)
        {
            MethodInfo m = instance.GetType().GetMethod(methodName)
                ?? throw new AndroidJavaException("java.lang.NoSuchMethodError: " + methodName);
            return m.Invoke(instance, args);
        }

        public void Dispose() { }
    }
}
