// Plain stand-in for the Unity engine: the life cycle and frame loop, Time, Application (scenes) and Resources.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    internal static class Engine
    {
        internal class Timer { public MonoBehaviour owner; public string method; public float due, rate; }

        internal static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        internal static readonly List<Component> bodies = new List<Component>();
        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
        internal static readonly List<Timer> invokes = new List<Timer>();
        internal static readonly List<(Object obj, float due)> doomed = new List<(Object, float)>();
        static readonly Dictionary<(Type, string), MethodInfo> messages = new Dictionary<(Type, string), MethodInfo>();
        static int hold;
        static bool inFrame;
        static int pendingLevel = -1;
        static AsyncOperation pendingOp;

        // A message method by name, on the most-derived type first, public or not.
        internal static MethodInfo Find(Type type, string name)
        {
            if (messages.TryGetValue((type, name), out MethodInfo m)) return m;
            for (Type k = type; m == null && k != null && k != typeof(MonoBehaviour); k = k.BaseType)
                m = k.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .FirstOrDefault(x => x.Name == name);
            return messages[(type, name)] = m;
        }

        // Like Unity, an exception in a script is logged and the game goes on.
        internal static object Call(MonoBehaviour b, MethodInfo m, object arg = null)
        {
            if (m == null) return null;
            try { return m.Invoke(b, m.GetParameters().Length == 0 ? null : new[] { arg }); }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException); return null; }
        }
        internal static bool Send(MonoBehaviour b, string name, object arg = null)
        {
            MethodInfo m = Find(b.GetType(), name);
            Call(b, m, arg);
            return m != null;
        }

        internal static IEnumerable<Component> ActiveComponents() =>
            GameObject.all.Where(g => !g.destroyed && g.activeInHierarchy && !g.IsAsset).SelectMany(g => g.comps);

        // Sends Awake/OnEnable/OnDisable so that each behaviour matches its object's state (held back during a build).
        internal static void Refresh(GameObject g)
        {
            if (hold > 0 || g.destroyed) return;
            Walk(g, g.IsAsset);
        }
        static void Walk(GameObject g, bool asset)
        {
            foreach (Component c in g.comps.ToArray())
            {
                if (!(c is MonoBehaviour b) || b.destroyed) continue;
                if (!asset && g.activeInHierarchy && !b.awoken) { b.awoken = true; Send(b, "Awake"); }
                bool on = !asset && g.activeInHierarchy && b.enabledSelf && !b.destroyed;
                if (on && !b.running) { b.running = true; Send(b, "OnEnable"); }
                else if (!on && b.running)
                {
                    b.running = false;
                    Send(b, "OnDisable");
                    if (!g.activeInHierarchy) StopRoutines(b);
                }
            }
            foreach (Transform t in g.transform.kids.ToArray()) Walk(t.gameObject, asset);
        }

        internal static void Build(Action build)
        {
            hold++;
            try { build(); }
            finally { hold--; }
            if (hold == 0)
                foreach (GameObject g in GameObject.all.ToArray())
                    if (g.transform.parent == null) Refresh(g);
        }

        internal static void Kill(Object o)
        {
            if (!o) return;
            if (o is GameObject g)
            {
                GameObject[] tree = g.Tree(true).ToArray();
                var bs = tree.SelectMany(x => x.comps).OfType<MonoBehaviour>().ToArray();
                foreach (MonoBehaviour b in bs) if (b.running) { b.running = false; Send(b, "OnDisable"); }
                foreach (MonoBehaviour b in bs) if (b.awoken && !b.destroyed) Send(b, "OnDestroy");
                foreach (GameObject x in tree) { x.destroyed = true; x.comps.ForEach(c => c.destroyed = true); }
                g.transform.parent?.kids.Remove(g.transform);
            }
            else if (o is Component c && !(c is Transform))
            {
                if (c is MonoBehaviour b)
                {
                    if (b.running) { b.running = false; Send(b, "OnDisable"); }
                    if (b.awoken) Send(b, "OnDestroy");
                }
                c.go.comps.Remove(c);
                c.destroyed = true;
            }
            else if (!(o is Component)) o.destroyed = true;
        }
        static void Sweep()
        {
            GameObject.all.RemoveAll(g => g.destroyed);
            behaviours.RemoveAll(b => b.destroyed);
            bodies.RemoveAll(b => b.destroyed);
        }

        internal static Coroutine StartRoutine(MonoBehaviour owner, IEnumerator routine)
        {
            if (!owner.gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the game object '" + owner.name + "' is inactive!");
                return null;
            }
            var c = new Coroutine { owner = owner };
            c.stack.Push(routine);
            coroutines.Add(c);
            Step(c);
            return c;
        }
        internal static void StopRoutines(MonoBehaviour owner)
        {
            foreach (Coroutine c in coroutines) if (c.owner == (object)owner) c.done = true;
        }

        // Runs the coroutine to its next yield; a yielded IEnumerator runs nested, at once.
        static void Step(Coroutine c)
        {
            c.frame = Time.frameCount;
            while (!c.done)
            {
                IEnumerator top = c.stack.Peek();
                bool more;
                try { more = top.MoveNext(); }
                catch (Exception e) { Debug.LogException(e); c.done = true; break; }
                if (!more)
                {
                    c.stack.Pop();
                    if (c.stack.Count > 0) continue;
                    // Like Unity, a coroutine waiting on this one goes on at once.
                    c.done = true;
                    foreach (Coroutine k in coroutines.ToArray()) if (k.wait == c && !k.done) Step(k);
                    break;
                }
                object y = top.Current;
                if (y is IEnumerator nested) { c.stack.Push(nested); continue; }
                c.wait = y;
                if (y is WaitForSeconds w) c.until = Time.time + w.seconds;
                return;
            }
        }
        static void Resume(Func<Coroutine, bool> ready)
        {
            foreach (Coroutine c in coroutines.ToArray())
            {
                if (c.owner.destroyed) c.done = true;
                if (!c.done && ready(c)) Step(c);
            }
            coroutines.RemoveAll(c => c.done);
        }
        static bool ReadyAfterUpdate(Coroutine c)
        {
            switch (c.wait)
            {
                case WaitForFixedUpdate _: return false;
                case WaitForSeconds _: return Time.time >= c.until;
                case AsyncOperation op: return op.isDone;
                case Coroutine other: return other.done;
                default: return c.frame < Time.frameCount;
            }
        }

        static void Starts()
        {
            foreach (MonoBehaviour b in behaviours.ToArray())
                if (b.running && !b.started)
                {
                    b.started = true;
                    if (Call(b, Find(b.GetType(), "Start")) is IEnumerator e) b.StartCoroutine(e);
                }
        }
        static void Phase(string name)
        {
            foreach (MonoBehaviour b in behaviours.ToArray())
                if (b.running && b.started) Call(b, Find(b.GetType(), name));
        }
        static void RunInvokes()
        {
            foreach (Timer t in invokes.ToArray())
            {
                if (t.owner.destroyed) invokes.Remove(t);
                if (Time.time < t.due || !invokes.Contains(t)) continue;
                if (t.rate < 0f) invokes.Remove(t);
                else t.due += t.rate;
                Send(t.owner, t.method);
            }
        }

        internal static void Frame()
        {
            inFrame = true;
            try
            {
                while (Host.queue.TryDequeue(out Action a))
                    try { a(); } catch (Exception e) { Debug.LogException(e); }
                Time.Advance(Host.FrameTime);
                Starts();
                while (Time.fixedNow + Time.fixedDeltaTime <= Time.now + 1e-7)
                {
                    Time.fixedNow += Time.fixedDeltaTime;
                    Time.inFixed = true;
                    Phase("FixedUpdate");
                    Physics2D.Step();
                    Resume(c => c.wait is WaitForFixedUpdate);
                    Time.inFixed = false;
                }
                Starts();
                Phase("Update");
                RunInvokes();
                Resume(ReadyAfterUpdate);
                Phase("LateUpdate");
                Input.EndFrame();
                foreach (var d in doomed.ToArray())
                    if (d.due <= Time.time) { doomed.Remove(d); Kill(d.obj); }
                Sweep();
            }
            finally { Time.inFixed = false; inFrame = false; }
            if (pendingLevel >= 0)
            {
                int level = pendingLevel;
                pendingLevel = -1;
                Load(level);
            }
        }

        // Application.LoadLevel: at the end of the frame when called inside one, at once otherwise.
        internal static AsyncOperation RequestLoad(int index)
        {
            var op = new AsyncOperation();
            if (index < 0 || index >= Host.sceneNames.Count) { Debug.LogError("Level " + index + " couldn't be loaded"); return op; }
            if (pendingOp != null) pendingOp.isDone = true;
            pendingOp = op;
            if (inFrame) pendingLevel = index;
            else Load(index);
            return op;
        }
        static void Load(int index)
        {
            foreach (GameObject g in GameObject.all.ToArray())
                if (!g.destroyed && g.transform.parent == null && !g.asset && !g.keep) Kill(g);
            Sweep();
            Application.loadedLevel = index;
            Application.loadedLevelName = Host.sceneNames[index];
            Build(Host.builders[index]);
            foreach (MonoBehaviour b in behaviours.ToArray())
                if (b.running) Send(b, "OnLevelWasLoaded", index);
            pendingOp.isDone = true;
            pendingOp = null;
        }

        internal static void Reset()
        {
            foreach (GameObject g in GameObject.all.ToArray())
                if (!g.destroyed && g.transform.parent == null && !g.asset) Kill(g);
            Sweep();
            coroutines.Clear();
            invokes.Clear();
            doomed.Clear();
            pendingLevel = -1;
            pendingOp = null;
            while (Host.queue.TryDequeue(out _)) { }
            Physics2D.touching.Clear();
            Time.Reset();
            Application.loadedLevel = 0;
            Application.loadedLevelName = "";
            PlayerPrefs.Clear();
        }
    }

    public static class Time
    {
        internal static double now, fixedNow, real;
        internal static bool inFixed;
        static float dt;

        public static float time => (float)(inFixed ? fixedNow : now);
        public static float deltaTime => inFixed ? fixedDeltaTime : dt;
        public static float fixedDeltaTime { get; set; } = 0.02f;
        public static float timeScale { get; set; } = 1f;
        public static float maximumDeltaTime { get; set; } = 1f / 3f;
        /// <summary>
        /// Unlike Unity, which reads the real clock, this grows only by each frame's
        /// Host.FrameTime, so time spent between frames is never counted.
        /// </summary>
        public static float realtimeSinceStartup => (float)real;
        public static float unscaledDeltaTime { get; private set; }
        public static int frameCount { get; private set; }

        internal static void Advance(float frameTime)
        {
            frameCount++;
            unscaledDeltaTime = frameTime;
            real += frameTime;
            dt = Math.Min(frameTime, maximumDeltaTime) * timeScale;
            now += dt;
        }
        internal static void Reset()
        {
            now = fixedNow = real = dt = unscaledDeltaTime = 0;
            frameCount = 0;
            timeScale = 1f;
            fixedDeltaTime = 0.02f;
            maximumDeltaTime = 1f / 3f;
        }
    }

    public enum NetworkReachability { NotReachable, ReachableViaCarrierDataNetwork, ReachableViaLocalAreaNetwork }

    public static class Application
    {
        public static string loadedLevelName { get; internal set; } = "";
        public static int loadedLevel { get; internal set; }
        public static bool isMobilePlatform => Host.IsMobilePlatform;
        public static bool isPlaying => true;
        /// <summary>
        /// Only stored here: a frame passes whenever the host calls Host.Frame, and each one
        /// advances by Host.FrameTime, while Unity paces its frames by this rate.
        /// </summary>
        public static int targetFrameRate { get; set; } = -1;
        // Settable here so that a run can be taken offline.
        public static NetworkReachability internetReachability { get; set; } = NetworkReachability.ReachableViaLocalAreaNetwork;

        public static void LoadLevel(string name) => LoadLevelAsync(name);
        public static void LoadLevel(int index) => Engine.RequestLoad(index);
        public static AsyncOperation LoadLevelAsync(string name) => Engine.RequestLoad(Host.sceneNames.IndexOf(name));
        /// <summary>
        /// Only logs the call, while Unity calls a JavaScript function of the web page hosting the
        /// player.
        /// </summary>
        public static void ExternalCall(string functionName, params object[] args) =>
            Debug.Log("ExternalCall " + functionName + "(" + string.Join(", ", args) + ")");
    }

    public static class Resources
    {
        internal static readonly Dictionary<string, Object> prefabs = new Dictionary<string, Object>();
        static readonly Dictionary<(string, Type), Object> blanks = new Dictionary<(string, Type), Object>();
        static readonly Type[] art = { typeof(Mesh), typeof(Material), typeof(Texture2D), typeof(AudioClip), typeof(Shader) };

        public static Object Load(string path) => Load(path, typeof(Object));
        public static T Load<T>(string path) where T : Object => Load(path, typeof(T)) as T;
        /// <summary>
        /// Looks at prefabs registered through Host.RegisterPrefab first, then at text files in a
        /// Resources folder beside the program; unlike Unity, which hands back its already loaded
        /// asset, each call reads the file again into a new TextAsset.
        /// </summary>
        public static Object Load(string path, Type type)
        {
            if (prefabs.TryGetValue(path, out Object p))
            {
                if (type.IsInstanceOfType(p)) return p;
                if (p is GameObject g && typeof(Component).IsAssignableFrom(type)) return g.GetComponent(type);
            }
            if (type.IsAssignableFrom(typeof(TextAsset)))
                foreach (string ext in new[] { ".json", ".txt", ".bytes" })
                {
                    string file = Path.Combine(AppContext.BaseDirectory, "Resources", path + ext);
                    if (File.Exists(file)) return new TextAsset { name = Path.GetFileName(path), text = File.ReadAllText(file) };
                }
            // Unlike Unity, which returns null for a path with no asset, a request for a Mesh,
            // Material, Texture2D, AudioClip or Shader gives a blank instance named after the
            // path's last part, kept and returned again for the same path and type.
            if (Array.IndexOf(art, type) < 0) return null;
            if (!blanks.TryGetValue((path, type), out Object blank))
            {
                blank = (Object)Activator.CreateInstance(type);
                blank.name = Path.GetFileName(path);
                blanks[(path, type)] = blank;
            }
            return blank;
        }
    }
}
