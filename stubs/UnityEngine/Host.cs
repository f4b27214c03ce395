// Stand-in for the Unity engine: the host loop that does the engine's work each frame, Time and Debug.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public static class Host
    {
        public static string Server = Environment.GetEnvironmentVariable("UNITY_SERVER") ?? "";
        public static RuntimePlatform Platform =
            Enum.TryParse(Environment.GetEnvironmentVariable("UNITY_PLATFORM"), true, out RuntimePlatform p) ? p : RuntimePlatform.LinuxPlayer;
        static NetworkReachability? reachability;
        public static NetworkReachability Reachability
        {
            get => reachability ?? (string.IsNullOrEmpty(Server) ? NetworkReachability.NotReachable : NetworkReachability.ReachableViaLocalAreaNetwork);
            set => reachability = value;
        }
        public static Action<string> Log = Console.WriteLine;

        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        internal static readonly List<Coroutine> routines = new List<Coroutine>();
        internal static readonly List<Object> doomed = new List<Object>();
        static readonly Dictionary<string, Action> scenes = new Dictionary<string, Action>();
        static readonly Dictionary<(Type, string), MethodInfo> messages = new Dictionary<(Type, string), MethodInfo>();
        internal static string activeScene = "", pendingScene;
        internal static int frame, deferring;

        public static void RegisterScene(string name, Action build) => scenes[name] = build;

        // Everything but DontDestroyOnLoad goes, the builder runs, then Awake for active objects.
        public static void LoadScene(string name)
        {
            if (!scenes.TryGetValue(name, out Action build))
            {
                Log("[error] Scene '" + name + "' couldn't be loaded because it has not been registered");
                return;
            }
            // Scripts keep files under MyDocuments, which .NET (unlike Unity's runtime) leaves empty without ~/Documents.
            System.IO.Directory.CreateDirectory(System.IO.Path.Combine(Environment.GetEnvironmentVariable("HOME") ?? "", "Documents"));
            foreach (var go in objects.ToArray())
                if (!go.transform.root.gameObject.keepOnLoad) Kill(go);
            Sweep();
            activeScene = name;
            deferring++;
            try { build(); }
            catch (Exception e) { LogException(e); }
            finally { deferring--; }
            foreach (var go in objects.ToArray())
                if (!go.destroyed && go.activeInHierarchy) AwakeComponents(go);
        }

        /// <summary>
        /// Only Start, Update and LateUpdate are sent, with coroutines run after Update and again
        /// after LateUpdate; unlike Unity's loop, no FixedUpdate, OnEnable or OnDisable is sent and
        /// no physics or rendering step runs.
        /// </summary>
        public static void Frame()
        {
            Input.NextFrame();
            frame++;
            Time.Advance();
            foreach (var mb in behaviours.ToArray())
                if (!mb.started && Live(mb)) { mb.started = true; Send(mb, "Start"); }
            foreach (var mb in behaviours.ToArray())
                if (mb.started && Live(mb)) Send(mb, "Update");
            RunRoutines(false);
            foreach (var mb in behaviours.ToArray())
                if (mb.started && Live(mb)) Send(mb, "LateUpdate");
            RunRoutines(true);
            for (int i = 0; i < doomed.Count; i++) Kill(doomed[i]);
            doomed.Clear();
            Sweep();
            if (pendingScene != null)
            {
                string name = pendingScene;
                pendingScene = null;
                LoadScene(name);
            }
        }

        public static void Run(float seconds)
        {
            for (int n = (int)Math.Ceiling(seconds * 60 - 1e-3); n > 0; n--) Frame();
        }

        // As Unity's mouse events, it reaches only an object whose collider is on.
        public static void Click(GameObject go)
        {
            var collider = go ? go.GetComponent<Collider>() : null;
            if (!go || !go.activeInHierarchy || collider == null || !collider.enabled) return;
            foreach (var c in go.components.ToArray())
                if (c is MonoBehaviour mb && !mb.destroyed) Send(mb, "OnMouseDown");
        }

        public static void Quit()
        {
            foreach (var mb in behaviours.ToArray())
                if (!mb.destroyed) Send(mb, "OnApplicationQuit");
            PlayerPrefs.Save();
        }

        public static List<GameObject> Objects() => objects.FindAll(go => !go.destroyed);

        public static void Reset()
        {
            foreach (var go in objects.ToArray()) Kill(go);
            foreach (var co in routines) co.done = true;
            Sweep();
            doomed.Clear();
            pendingScene = null;
            activeScene = "";
            frame = deferring = 0;
            HostInput.Clear();
            Time.Reset();
            PlayerPrefs.Unload();
        }

        static bool Live(MonoBehaviour mb) => !mb.destroyed && mb.awoken && mb.enabled && mb.gameObject.activeInHierarchy;

        internal static void Awake(MonoBehaviour mb)
        {
            if (deferring > 0 || mb.awoken) return;
            mb.awoken = true;
            Send(mb, "Awake");
        }

        static void AwakeComponents(GameObject go)
        {
            foreach (var c in go.components.ToArray())
                if (c is MonoBehaviour mb && !mb.destroyed && go.activeInHierarchy) Awake(mb);
        }

        // Awake for the object and its active descendants, unless a scene builder is running.
        internal static void Awaken(GameObject go)
        {
            if (deferring > 0 || !go.activeInHierarchy) return;
            AwakeComponents(go);
            foreach (Transform child in go.transform) Awaken(child.gameObject);
        }

        internal static Coroutine StartRoutine(MonoBehaviour owner, IEnumerator routine)
        {
            if (routine == null) throw new ArgumentNullException(nameof(routine));
            if (!owner.gameObject.activeInHierarchy)
            {
                Log("[error] Coroutine couldn't be started because the game object '" + owner.name + "' is inactive!");
                return null;
            }
            var co = new Coroutine(owner, routine);
            routines.Add(co);
            co.Step();
            return co;
        }

        // Coroutines end when their object is deactivated, as in Unity.
        internal static void StopInactiveRoutines()
        {
            foreach (var co in routines)
                if (!co.owner.gameObject.activeInHierarchy) co.done = true;
        }

        static void RunRoutines(bool endOfFrame)
        {
            foreach (var co in routines.ToArray())
                if (!co.owner.destroyed && co.Ready(endOfFrame)) co.Step();
        }

        static void Kill(Object o)
        {
            if (!o || o is Transform) return;
            if (o is GameObject go)
            {
                foreach (Transform child in go.transform) Kill(child.gameObject);
                go.transform.Detach();
                foreach (var c in go.components) c.destroyed = true;
            }
            else if (o is Component c) c.gameObject.components.Remove(c);
            o.destroyed = true;
        }

        static void Sweep()
        {
            objects.RemoveAll(go => go.destroyed);
            behaviours.RemoveAll(mb => mb.destroyed);
            foreach (var co in routines) if (co.owner.destroyed) co.done = true;
            routines.RemoveAll(co => co.done);
        }

        // Calls a message method of any access level; an exception is logged and ends only this call.
        static void Send(MonoBehaviour mb, string message)
        {
            Type type = mb.GetType();
            if (!messages.TryGetValue((type, message), out MethodInfo method))
            {
                const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
                for (Type t = type; method == null && t != typeof(MonoBehaviour); t = t.BaseType)
                    method = t.GetMethod(message, flags, null, Type.EmptyTypes, null);
                messages[(type, message)] = method;
            }
            if (method == null) return;
            object result;
            try { result = method.Invoke(mb, null); }
            catch (TargetInvocationException e) { LogException(e.InnerException); return; }
            if (result is IEnumerator routine) StartRoutine(mb, routine);
        }

        // Type, message and the game's part of the stack (not the reflection call into it).
        internal static void LogException(Exception e)
        {
            var frames = (e.StackTrace ?? "").Split('\n').TakeWhile(l => !l.Contains("System.Reflection.") && !l.Contains("InvokeStub_"));
            Log("[exception] " + e.GetType().Name + ": " + e.Message + string.Concat(frames.Select(l => "\n" + l.TrimEnd())));
        }
    }

    public static class Time
    {
        static double elapsed;
        public static float time { get; private set; }
        public static float deltaTime { get; private set; }
        public static float smoothDeltaTime { get; private set; }
        public static float timeScale { get; set; } = 1f;
        public static int frameCount => Host.frame;

        /// <summary>
        /// Every frame lasts a fixed 1/60 s times timeScale, so deltaTime and smoothDeltaTime are
        /// equal and never follow real time, unlike Unity, which measures each frame and smooths
        /// smoothDeltaTime.
        /// </summary>
        internal static void Advance()
        {
            deltaTime = smoothDeltaTime = timeScale / 60f;
            elapsed += deltaTime;
            time = (float)elapsed;
        }

        internal static void Reset() { elapsed = 0; time = deltaTime = smoothDeltaTime = 0; timeScale = 1f; }
    }

    public static class Debug
    {
        public static void Log(object message) => Host.Log("[log] " + Text(message));
        public static void LogError(object message) => Host.Log("[error] " + Text(message));
        static string Text(object message) => message?.ToString() ?? "Null";
    }
}
