// Stand-in for Unity's player loop, Time and Debug: the Engine sends the script messages by reflection,
// runs coroutines, deferred destroys and scene loads; EngineHost is the host program's handle on it.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public static class Time
    {
        public static float deltaTime { get; internal set; }
        public static float unscaledDeltaTime { get; internal set; }
        public static float time { get; internal set; }
        public static float timeScale { get; set; } = 1;
        public static float fixedDeltaTime { get; set; } = 0.02f;
        public static int frameCount { get; internal set; }
    }

    public static class Debug
    {
        public static void Log(object message) => Console.Out.WriteLine(message ?? "Null");
        public static void LogWarning(object message) => Console.Out.WriteLine("Warning: " + (message ?? "Null"));
        public static void LogError(object message) => Console.Out.WriteLine("Error: " + (message ?? "Null"));
        internal static void LogCaught(Exception e)
        {
            string at = e.StackTrace?.Split('\n').FirstOrDefault()?.Trim();
            LogError($"{e.GetType().Name}: {e.Message} {at}");
        }
        /// <summary>
        /// Both DrawLine and DrawRay have empty bodies, so this stub draws nothing; Unity shows the
        /// line or ray in the Scene view while the game runs.
        /// </summary>
        public static void DrawLine(Vector3 start, Vector3 end, Color color) { }
        public static void DrawRay(Vector3 start, Vector3 dir, Color color) { }
    }

    public static class EngineHost
    {
        public static void Reset()
        {
            foreach (GameObject g in Engine.objects)
            {
                g.destroyed = true;
                foreach (Component c in g.components) c.destroyed = true;
            }
            Engine.objects.Clear();
            Engine.scenes.Clear();
            Engine.batch.Clear();
            Engine.coroutines.Clear();
            Engine.toDestroy.Clear();
            Engine.pendingScene = null;
            Engine.fixedClock = 0;
            Time.time = Time.deltaTime = Time.unscaledDeltaTime = 0;
            Time.timeScale = 1;
            Time.fixedDeltaTime = 0.02f;
            Time.frameCount = 0;
            Input.Reset();
            Physics2D.Reset();
            Screen.width = 1920;
            Screen.height = 1080;
            Application.Reset();
            OpenedUrls.Clear();
            QuitRequested = false;
            PlayerPrefs.Reset();
            Firebase.Database.FirebaseDatabase.ResetAll();
        }

        public static void RegisterScene(string name, Action build) => Engine.scenes[name] = build;
        public static void LoadScene(string name) => Engine.LoadNow(name);
        public static GameObject Prefab(Func<GameObject> build)
        {
            Engine.buildingAsset++;
            try { return build(); }
            finally { Engine.buildingAsset--; }
        }
        public static void Build(Action build) => Engine.Batch(build);
        public static void Frame(float dt = 1f / 60f) => Engine.Frame(dt);
        public static void Run(float seconds)
        {
            for (int i = (int)Math.Ceiling(seconds * 60 - 1e-4); i > 0; i--) Engine.Frame(1f / 60f);
        }
        public static void Touch(int fingerId, Vector2 screenPos) => Input.HostTouch(fingerId, screenPos);
        public static void Lift(int fingerId) => Input.HostLift(fingerId);
        public static void Scroll(float amount) => Input.scroll = amount;
        public static void Mouse(Vector2 screenPos, bool down) => Input.HostMouse(screenPos, down);
        public static string PlayerPrefsFile { get => PlayerPrefs.file; set => PlayerPrefs.Open(value); }
        public static List<string> OpenedUrls { get; } = new List<string>();
        public static bool QuitRequested { get; internal set; }
    }

    internal static class Engine
    {
        internal static List<GameObject> objects = new List<GameObject>();   // live objects, assets too, in creation order
        internal static Dictionary<string, Action> scenes = new Dictionary<string, Action>();
        internal static List<Behaviour> batch = new List<Behaviour>();
        internal static List<Coroutine> coroutines = new List<Coroutine>();
        internal static List<Object> toDestroy = new List<Object>();
        internal static string pendingScene;
        internal static int buildingAsset, batchDepth;
        internal static float fixedClock;
        static Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();

        internal static void Register(GameObject g) => objects.Add(g);
        internal static GameObject[] SceneObjects() => objects.Where(g => !g.isAsset).ToArray();

        // ---- messages ----

        static MethodInfo Find(Type type, string name)
        {
            if (methods.TryGetValue((type, name), out MethodInfo m)) return m;
            for (Type t = type; m == null && t != null && t != typeof(Behaviour); t = t.BaseType)
                m = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .Where(x => x.Name == name && x.GetParameters().Length <= 1).OrderByDescending(x => x.GetParameters().Length).FirstOrDefault();
            return methods[(type, name)] = m;
        }

        // Sends a message to one behaviour; true when it has such a method. Exceptions are logged, as Unity does.
        internal static bool Send(Behaviour b, string name, object arg = null)
        {
            MethodInfo m = Find(b.GetType(), name);
            if (m == null) return false;
            try
            {
                object r = m.Invoke(b, m.GetParameters().Length == 0 ? null : new[] { arg });
                if (r is IEnumerator e && b is MonoBehaviour mb) StartCoroutine(mb, e);
            }
            catch (Exception e) { Debug.LogCaught(e is TargetInvocationException t ? t.InnerException : e); }
            return true;
        }

        // Brings a subtree's behaviours in line with their active/enabled state: Awake, OnEnable, OnDisable.
        internal static void Refresh(GameObject go)
        {
            if (go.isAsset || go.destroyed) return;
            foreach (Component c in go.components.ToArray())
                if (c is Behaviour b) Sync(b);
            if (!go.activeInHierarchy)
                coroutines.RemoveAll(k => k.owner._go == go && (k.done = true));
            foreach (Transform t in go.transform.children.ToArray()) Refresh(t.gameObject);
        }

        static void Sync(Behaviour b)
        {
            if (b.destroyed || b.pending || b._go.isAsset) return;
            if (!b.awoken && b._go.activeInHierarchy)
            {
                b.awoken = true;
                Send(b, "Awake");
            }
            bool on = b.enabled && !b.destroyed && b._go.activeInHierarchy;
            if (on && !b.live) { b.live = true; Send(b, "OnEnable"); }
            else if (!on && b.live) { b.live = false; Send(b, "OnDisable"); }
        }

        internal static void Added(Component c)
        {
            if (!(c is Behaviour b) || c._go.isAsset) return;
            if (batchDepth > 0) { b.pending = true; batch.Add(b); }
            else Sync(b);
        }

        // Everything created inside gets Awake/OnEnable only once the whole action is done (scene load, Instantiate).
        internal static void Batch(Action build)
        {
            batchDepth++;
            try { build(); }
            finally { batchDepth--; }
            if (batchDepth > 0) return;
            while (batch.Count > 0)
            {
                Behaviour[] list = batch.ToArray();
                batch.Clear();
                foreach (Behaviour b in list) b.pending = false;
                foreach (Behaviour b in list) Sync(b);
            }
        }

        static IEnumerable<Behaviour> Live() =>
            SceneObjects().SelectMany(g => g.components.ToArray()).OfType<Behaviour>().ToArray();

        static void SendLive(string name)
        {
            foreach (Behaviour b in Live())
                if (b.live && b.started && !b.destroyed) Send(b, name);
        }

        static void RunStarts()
        {
            Behaviour[] todo;
            while ((todo = Live().Where(b => b.live && !b.started).ToArray()).Length > 0)
                foreach (Behaviour b in todo)
                    if (b.live && !b.started && !b.destroyed)
                    {
                        b.started = true;
                        Send(b, "Start");
                    }
        }

        // ---- the frame ----

        internal static void Frame(float dt)
        {
            Time.frameCount++;
            Time.unscaledDeltaTime = dt;
            float scaled = dt * Time.timeScale;
            Time.time += scaled;
            RunStarts();
            fixedClock += scaled;
            // The catch-up here has no upper limit, so a long dt runs as many fixed steps as fit
            // into it; Unity caps the time fed to fixed steps in one frame at
            // Time.maximumDeltaTime.
            while (fixedClock >= Time.fixedDeltaTime - 1e-5f)
            {
                fixedClock -= Time.fixedDeltaTime;
                Time.deltaTime = Time.fixedDeltaTime;
                SendLive("FixedUpdate");
                Physics2D.Step(Time.fixedDeltaTime);
            }
            Time.deltaTime = scaled;
            Input.Step();
            RunStarts();
            SendLive("Update");
            RunCoroutines();
            SendLive("LateUpdate");
            EndOfFrame();
        }

        static void EndOfFrame()
        {
            DestroyPending();
            if (pendingScene != null)
            {
                string s = pendingScene;
                pendingScene = null;
                LoadNow(s);
            }
        }

        internal static void LoadNow(string name)
        {
            if (!scenes.TryGetValue(name, out Action build))
            {
                Debug.LogError($"Scene '{name}' couldn't be loaded because it has not been added to the build settings");
                return;
            }
            foreach (GameObject g in SceneObjects())
                if (g.transform.parent is null && !g.keepOnLoad) DestroyNow(g);
            Batch(build);
            DestroyPending();   // what the new scene's Awakes destroyed is gone before the next frame
        }

        static void DestroyPending()
        {
            Object[] due = toDestroy.ToArray();
            toDestroy.Clear();
            foreach (Object o in due) DestroyNow(o);
        }

        // ---- destroy ----

        static void DestroyNow(Object obj)
        {
            if (obj.destroyed) return;
            // Destroying a Transform falls through every branch below, so this stub silently does
            // nothing; Unity also refuses it but logs an error saying to destroy the GameObject
            // instead.
            if (obj is GameObject go)
            {
                var all = new List<GameObject>();
                Collect(go, all);
                Behaviour[] bs = all.SelectMany(g => g.components).OfType<Behaviour>().ToArray();
                foreach (Behaviour b in bs)
                    if (b.live) { b.live = false; Send(b, "OnDisable"); }
                foreach (Behaviour b in bs)
                    if (b.awoken) Send(b, "OnDestroy");
                go.transform._parent?.children.Remove(go.transform);
                foreach (GameObject g in all)
                {
                    g.destroyed = true;
                    foreach (Component c in g.components) c.destroyed = true;
                    objects.Remove(g);
                }
                coroutines.RemoveAll(k => k.owner.destroyed && (k.done = true));
            }
            else if (obj is Component c && !(c is Transform))
            {
                if (c is Behaviour b)
                {
                    if (b.live) { b.live = false; Send(b, "OnDisable"); }
                    if (b.awoken) Send(b, "OnDestroy");
                }
                c._go.components.Remove(c);
                c.destroyed = true;
                coroutines.RemoveAll(k => k.owner == c && (k.done = true));
            }
            else if (!(obj is Component)) obj.destroyed = true;
        }

        static void Collect(GameObject g, List<GameObject> all)
        {
            all.Add(g);
            foreach (Transform t in g.transform.children) Collect(t.gameObject, all);
        }

        // ---- coroutines ----

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            if (!owner._go.activeInHierarchy)
            {
                Debug.LogError($"Coroutine couldn't be started because the the game object '{owner.name}' is inactive!");
                return null;
            }
            var c = new Coroutine { owner = owner, routine = routine };
            coroutines.Add(c);
            Step(c);
            return c;
        }

        internal static void StopCoroutines(MonoBehaviour owner, Func<Coroutine, bool> which)
        {
            coroutines.RemoveAll(c => c.owner == owner && which(c) && (c.done = true));
        }

        static void Step(Coroutine c)
        {
            try
            {
                if (!c.routine.MoveNext())
                {
                    c.done = true;
                    return;
                }
            }
            catch (Exception e)
            {
                Debug.LogCaught(e);
                c.done = true;
                return;
            }
            object y = c.routine.Current;
            c.yieldFrame = Time.frameCount;
            c.wait = y is IEnumerator e2 ? StartCoroutine(c.owner, e2) : y is Coroutine || y is AsyncOperation ? y : null;
            if (y is WaitForSeconds w) c.resumeAt = Time.time + w.seconds;
            else c.resumeAt = float.NegativeInfinity;
        }

        static bool Ready(Coroutine c)
        {
            if (c.wait is Coroutine k) return k.done;
            if (c.wait is AsyncOperation op) return op.isDone;
            return Time.frameCount > c.yieldFrame && Time.time >= c.resumeAt;
        }

        static void RunCoroutines()
        {
            foreach (Coroutine c in coroutines.ToArray())
                if (!c.done && Ready(c)) Step(c);
            coroutines.RemoveAll(c => c.done);
        }
    }
}
