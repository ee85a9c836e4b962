// The host's part of the Unity stand-in (not Unity API): the example and the tests register scenes and prefabs, advance frames and press keys through it.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;

namespace UnityEngine
{
    public static class Host
    {
        internal static readonly List<string> sceneNames = new List<string>();
        internal static readonly List<Action> builders = new List<Action>();
        internal static readonly ConcurrentQueue<Action> queue = new ConcurrentQueue<Action>();

        public static float FrameTime = 1f / 60f;
        public static bool IsMobilePlatform;
        public static Vector3 MousePosition;

        // The registration order gives the scene index.
        public static void RegisterScene(string name, Action build)
        {
            int i = sceneNames.IndexOf(name);
            if (i >= 0) builders[i] = build;
            else { sceneNames.Add(name); builders.Add(build); }
        }
        public static void RegisterPrefab(string path, Object prefab) => Resources.prefabs[path] = prefab;
        // An asset: it and its children never run and are not found; Instantiate gives live copies.
        public static GameObject NewPrefab(string name) => new GameObject(name) { asset = true };
        // Awake/OnEnable of what build creates are sent after it returns.
        public static void Build(Action build) => Engine.Build(build);

        public static void Frame() => Engine.Frame();

        public static void Press(KeyCode k) => Input.HostPress(k);
        public static void Release(KeyCode k) => Input.HostRelease(k);
        // Ends every object (DontDestroyOnLoad ones too), resets Time and clears PlayerPrefs.
        public static void Reset() => Engine.Reset();

        // Runs a on the main thread at the start of the next frame (thread-safe).
        internal static void Dispatch(Action a) => queue.Enqueue(a);
    }
}
