// Stand-in for Unity's Input: the host sets the pointer and the keys for the coming frames.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum KeyCode { None = 0, Escape = 27, Space = 32 }

    public static class Input
    {
        static readonly Queue<KeyCode> tapped = new Queue<KeyCode>();
        static KeyCode down = KeyCode.None, up = KeyCode.None;
        static bool mouse, mouseWas;

        public static Vector3 mousePosition { get; set; }

        /// <summary>Presses a key: it is down during the next frame and released in the one after.</summary>
        public static void TapKey(KeyCode key) { tapped.Enqueue(key); if (down == KeyCode.None && up == KeyCode.None) Shift(); }

        /// <summary>Holds or releases the left mouse button from the next frame on.</summary>
        public static void SetMouseButton(bool pressed) { mouse = pressed; }

        public static bool GetKeyDown(KeyCode key) { return down == key; }
        public static bool GetKeyUp(KeyCode key) { return up == key; }
        public static bool GetMouseButton(int button) { return button == 0 && mouse; }
        public static bool GetMouseButtonDown(int button) { return button == 0 && mouse && !mouseWas; }
        public static bool GetMouseButtonUp(int button) { return button == 0 && !mouse && mouseWas; }

        /// <summary>Sends the pointer messages that Unity sends to the object under the pointer.</summary>
        public static void Touch(GameObject target, string message)
        {
            foreach (Component c in target.components.ToList()) Engine.Send(c, message);
        }

        static void Shift()
        {
            up = down;
            down = tapped.Count > 0 && up == KeyCode.None ? tapped.Dequeue() : KeyCode.None;
        }

        internal static void EndFrame() { mouseWas = mouse; Shift(); }
        internal static void Clear() { tapped.Clear(); down = up = KeyCode.None; mouse = mouseWas = false; }
    }
}
