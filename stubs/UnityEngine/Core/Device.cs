// Stand-in for Unity's device side: Input (touches and mouse set by EngineHost), Screen, Application,
// PlayerPrefs (in memory, optionally kept in a JSON file) and SceneManager.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace UnityEngine
{
    /// <summary>
    /// Host calls only store raw finger and mouse state. Each Input.Step turns that state into the
    /// frame's touches, button edges and OnMouseDown/OnMouseUp, so values read between steps stay
    /// fixed.
    /// </summary>
    public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

    public struct Touch
    {
        public int fingerId;
        public Vector2 position, deltaPosition;
        public TouchPhase phase;
    }

    public static class Input
    {
        class Finger { public int id; public Vector2 pos, prev; public bool fresh, lifted, ended; }
        static List<Finger> fingers = new List<Finger>();
        static Touch[] current = new Touch[0];
        static Vector2 hostMouse;
        static bool hostDown, button, buttonDown, buttonUp;
        static Vector3 mouse;
        static GameObject pressed;
        internal static float scroll;
        static float scrollNow;

        public static int touchCount => current.Length;
        public static Touch GetTouch(int index) => current[index];
        public static Touch[] touches => (Touch[])current.Clone();
        public static Vector3 mousePosition => mouse;
        /// <summary>
        /// Only button 0 is tracked here, so other buttons always give false, unlike Unity.
        /// </summary>
        public static bool GetMouseButtonDown(int b) => b == 0 && buttonDown;
        public static bool GetMouseButton(int b) => b == 0 && button;
        /// <summary>
        /// Any other axis gives 0 here, where Unity reads configured axes and throws on unknown
        /// names.
        /// </summary>
        public static float GetAxis(string axis) => axis == "Mouse ScrollWheel" ? scrollNow : 0;

        internal static void Reset()
        {
            fingers.Clear();
            current = new Touch[0];
            hostMouse = Vector2.zero;
            mouse = Vector3.zero;
            hostDown = button = buttonDown = buttonUp = false;
            pressed = null;
            scroll = scrollNow = 0;
        }

        internal static void HostTouch(int id, Vector2 pos)
        {
            Finger f = fingers.Find(x => x.id == id && !x.lifted);
            if (f == null) fingers.Add(new Finger { id = id, pos = pos, prev = pos, fresh = true });
            else f.pos = pos;
        }
        internal static void HostLift(int id)
        {
            Finger f = fingers.Find(x => x.id == id && !x.lifted);
            if (f != null) f.lifted = true;
        }
        internal static void HostMouse(Vector2 pos, bool down)
        {
            hostMouse = pos;
            hostDown = down;
        }

        // The frame's input step: touch phases, the simulated mouse, OnMouseDown/OnMouseUp.
        internal static void Step()
        {
            fingers.RemoveAll(f => f.ended);
            current = fingers.Select(f =>
            {
                var t = new Touch { fingerId = f.id, position = f.pos, deltaPosition = f.pos - f.prev };
                if (f.fresh) { t.phase = TouchPhase.Began; f.fresh = false; }
                else if (f.lifted) { t.phase = TouchPhase.Ended; f.ended = true; }
                else t.phase = t.deltaPosition == Vector2.zero ? TouchPhase.Stationary : TouchPhase.Moved;
                f.prev = f.pos;
                return t;
            }).ToArray();
            bool was = button;
            if (current.Length > 0)
            {
                mouse = current[0].position;
                button = current[0].phase != TouchPhase.Ended;
            }
            else
            {
                mouse = hostMouse;
                button = hostDown;
            }
            buttonDown = button && !was;
            buttonUp = !button && was;
            scrollNow = scroll;
            scroll = 0;
            if (buttonDown)
            {
                pressed = Pick();
                if (pressed) SendMouse(pressed, "OnMouseDown");
            }
            if (buttonUp)
            {
                if (pressed) SendMouse(pressed, "OnMouseUp");
                pressed = null;
            }
        }

        // The object whose enabled collider lies under the mouse, nearest the main camera.
        static GameObject Pick()
        {
            Camera cam = Camera.main;
            if (cam == null) return null;
            Vector3 world = cam.ScreenToWorldPoint(mouse);
            float z = cam.transform.position.z;
            // Only 2D colliders are hit here, and only OnMouseDown and OnMouseUp are sent; Unity's
            // mouse events also hit 3D colliders and include OnMouseDrag, OnMouseEnter and
            // OnMouseUpAsButton.
            return Engine.SceneObjects().Where(g => g.activeInHierarchy).SelectMany(g => g.components).OfType<Collider2D>()
                .Where(c => c.enabled && c.OverlapPoint(world))
                .OrderBy(c => Math.Abs(c.transform.position.z - z)).FirstOrDefault()?.gameObject;
        }

        static void SendMouse(GameObject g, string message)
        {
            if (!g.activeInHierarchy) return;
            foreach (Behaviour b in g.components.OfType<Behaviour>().ToArray())
                if (!b.destroyed) Engine.Send(b, message);
        }
    }

    public static class Screen
    {
        /// <summary>
        /// These and the Application values below are read-only in Unity; here they can be set.
        /// </summary>
        public static int width { get; set; } = 1920;
        public static int height { get; set; } = 1080;
    }

    public enum SystemLanguage
    {
        Afrikaans, Arabic, Basque, Belarusian, Bulgarian, Catalan, Chinese, Czech, Danish, Dutch, English, Estonian,
        Faroese, Finnish, French, German, Greek, Hebrew, Hungarian, Icelandic, Indonesian, Italian, Japanese, Korean,
        Latvian, Lithuanian, Norwegian, Polish, Portuguese, Romanian, Russian, SerboCroatian, Slovak, Slovenian,
        Spanish, Swedish, Thai, Turkish, Ukrainian, Vietnamese, ChineseSimplified, ChineseTraditional, Unknown
    }

    public static class Application
    {
        public static string version { get; set; } = "1.0";
        public static string companyName { get; set; } = "DefaultCompany";
        public static string productName { get; set; } = "Game";
        public static SystemLanguage systemLanguage { get; set; } = SystemLanguage.English;

        internal static void Reset()
        {
            version = "1.0";
            companyName = "DefaultCompany";
            productName = "Game";
            systemLanguage = SystemLanguage.English;
        }
        public static void OpenURL(string url)
        {
            // Records and logs the link instead of opening it.
            EngineHost.OpenedUrls.Add(url);
            Debug.Log("Application.OpenURL: " + url);
        }
        public static void Quit()
        {
            EngineHost.QuitRequested = true;
            Debug.Log("Application.Quit");
        }
    }

    public static class PlayerPrefs
    {
        static Dictionary<string, object> data = new Dictionary<string, object>();
        internal static string file;

        internal static void Reset()
        {
            data.Clear();
            file = null;
        }
        internal static void Open(string path)
        {
            file = path;
            data.Clear();
            if (path == null || !File.Exists(path)) return;
            foreach (JProperty p in JObject.Parse(File.ReadAllText(path)).Properties())
                data[p.Name] = p.Value.Type == JTokenType.Integer ? (int)p.Value : p.Value.Type == JTokenType.Float ? (float)p.Value : (object)(string)p.Value;
        }

        public static string GetString(string key, string defaultValue = "") => data.TryGetValue(key, out object v) && v is string s ? s : defaultValue;
        public static int GetInt(string key, int defaultValue = 0) => data.TryGetValue(key, out object v) && v is int i ? i : defaultValue;
        public static void SetString(string key, string value) => Set(key, value);
        public static void SetInt(string key, int value) => Set(key, value);
        public static bool HasKey(string key) => data.ContainsKey(key);
        public static void DeleteAll() { data.Clear(); Save(); }
        public static void Save()
        {
            if (file != null) File.WriteAllText(file, JsonConvert.SerializeObject(data, Formatting.Indented));
        }
        /// <summary>
        /// Each Set writes the file at once, while Unity keeps changes in memory until Save or
        /// quit.
        /// </summary>
        static void Set(string key, object value)
        {
            data[key] = value;
            Save();
        }
    }
}

namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        public static void LoadScene(string sceneName) => Engine.pendingScene = sceneName;
    }
}
