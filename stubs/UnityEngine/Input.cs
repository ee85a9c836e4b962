// Plain stand-in for the Unity engine: Input, fed by the host's key presses (Host.Press/Release, Host.MousePosition).
using System.Collections.Generic;

namespace UnityEngine
{
    public static class Input
    {
        static readonly HashSet<KeyCode> held = new HashSet<KeyCode>(), down = new HashSet<KeyCode>(),
            up = new HashSet<KeyCode>(), lateRelease = new HashSet<KeyCode>();

        public static bool GetKey(KeyCode k) => held.Contains(k);
        public static bool GetKeyDown(KeyCode k) => down.Contains(k);
        public static bool GetKeyUp(KeyCode k) => up.Contains(k);
        public static bool GetMouseButtonDown(int b) => GetKeyDown(KeyCode.Mouse0 + b);
        public static bool GetMouseButtonUp(int b) => GetKeyUp(KeyCode.Mouse0 + b);
        public static Vector3 mousePosition => Host.MousePosition;

        // Unity's default input axis: Jump is the space bar.
        public static bool GetButtonDown(string button) =>
            button == "Jump" ? GetKeyDown(KeyCode.Space) : throw new System.ArgumentException("Input Button " + button + " is not setup.");

        // Host: a key pressed between frames reads as held and down on the next frame.
        internal static void HostPress(KeyCode k)
        {
            if (held.Add(k)) down.Add(k);
            lateRelease.Remove(k);
        }

        // Host: released between frames; a key pressed in the same gap still shows its Down first, then the Up a frame later.
        internal static void HostRelease(KeyCode k)
        {
            if (down.Contains(k)) lateRelease.Add(k);
            else if (held.Remove(k)) up.Add(k);
        }

        // Called by the frame loop after LateUpdate.
        internal static void EndFrame()
        {
            down.Clear();
            up.Clear();
            foreach (KeyCode k in lateRelease) if (held.Remove(k)) up.Add(k);
            lateRelease.Clear();
        }
    }
}
