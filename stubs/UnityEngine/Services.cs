// Stand-in for Unity's UnityEngine API (time, input, player prefs, resources, scenes, debug):
// a plain engine stand-in, not Unity.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static class Time
    {
        static float frameDelta;
        static bool fixedPhase;

        public static float time { get; private set; }
        public static float unscaledTime { get; private set; }
        public static float deltaTime { get { return fixedPhase ? fixedDeltaTime : frameDelta; } }
        public static float fixedDeltaTime { get; set; } = 0.02f;
        public static float timeScale { get; set; } = 1f;
        public static float realtimeSinceStartup { get; private set; }
        public static float timeSinceLevelLoad { get; private set; }
        public static int frameCount { get; private set; }

        internal static void BeginFrame(float realDelta)
        {
            frameDelta = realDelta * timeScale;
            time += frameDelta;
            unscaledTime += realDelta;
            realtimeSinceStartup += realDelta;
            timeSinceLevelLoad += frameDelta;
            frameCount++;
        }

        internal static void SetFixed(bool on) { fixedPhase = on; }
        internal static void LevelLoaded() { timeSinceLevelLoad = 0f; }

        internal static void ResetAll()
        {
            time = unscaledTime = frameDelta = realtimeSinceStartup = timeSinceLevelLoad = 0f;
            frameCount = 0;
            fixedDeltaTime = 0.02f;
            timeScale = 1f;
            fixedPhase = false;
        }
    }

    public enum KeyCode
    {
        None = 0, Backspace = 8, Tab = 9, Return = 13, Escape = 27, Space = 32,
        Alpha0 = 48, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
        A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
        Delete = 127, KeypadEnter = 271, UpArrow = 273, DownArrow, RightArrow, LeftArrow,
        F1 = 282, F2, F3, F4, F5, F6, F7, F8, F9, F10, F11, F12,
        RightShift = 303, LeftShift, RightControl, LeftControl, RightAlt, LeftAlt,
        Mouse0 = 323, Mouse1, Mouse2, Mouse3, Mouse4, Mouse5, Mouse6,
        JoystickButton0 = 330, JoystickButton1, JoystickButton2, JoystickButton3
    }

    public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

    public struct Touch
    {
        public TouchPhase phase { get; set; }
        public Vector2 position { get; set; }
    }

    /// <summary>Input as Unity's input manager gives it; the host sets keys, buttons and axes.</summary>
    public static class Input
    {
        static readonly HashSet<string> held = new HashSet<string>();
        static readonly HashSet<string> down = new HashSet<string>();
        static readonly HashSet<string> up = new HashSet<string>();
        static readonly Dictionary<string, float> axes = new Dictionary<string, float>();

        // Unity's default input manager: the keys each virtual button and axis reads.
        static readonly Dictionary<string, KeyCode[]> buttonKeys = new Dictionary<string, KeyCode[]>
        {
            { "Fire1", new[] { KeyCode.Mouse0, KeyCode.LeftControl } },
            { "Fire2", new[] { KeyCode.Mouse1, KeyCode.LeftAlt } },
            { "Fire3", new[] { KeyCode.Mouse2, KeyCode.LeftShift } },
            { "Jump", new[] { KeyCode.Space } },
            { "Submit", new[] { KeyCode.Return, KeyCode.KeypadEnter, KeyCode.Space } },
            { "Cancel", new[] { KeyCode.Escape } },
        };

        static readonly Dictionary<string, KeyCode[]> axisKeys = new Dictionary<string, KeyCode[]>
        {
            { "Horizontal", new[] { KeyCode.A, KeyCode.LeftArrow, KeyCode.D, KeyCode.RightArrow } },
            { "Vertical", new[] { KeyCode.S, KeyCode.DownArrow, KeyCode.W, KeyCode.UpArrow } },
        };

        public static Vector3 mousePosition { get; set; }
        internal static Touch[] touchList = new Touch[0];
        public static Touch[] touches { get { return (Touch[])touchList.Clone(); } }

        static string KeyName(KeyCode k) { return "key:" + k; }
        static string ButtonName(string b) { return "button:" + b; }

        internal static void Set(string id, bool pressed)
        {
            if (pressed && held.Add(id))
                down.Add(id);
            else if (!pressed && held.Remove(id))
                up.Add(id);
        }

        internal static void SetKey(KeyCode k, bool pressed) { Set(KeyName(k), pressed); }
        internal static void SetButton(string b, bool pressed) { Set(ButtonName(b), pressed); }
        internal static void SetAxis(string a, float value) { axes[a] = value; }

        internal static void EndFrame()
        {
            down.Clear();
            up.Clear();
        }

        internal static void ResetAll()
        {
            held.Clear();
            EndFrame();
            axes.Clear();
            mousePosition = Vector3.zero;
            joysticks = new string[0];
            touchList = new Touch[0];
        }

        static KeyCode ParseKey(string name)
        {
            switch (name.ToLowerInvariant())
            {
                case "space": return KeyCode.Space;
                case "return": case "enter": return KeyCode.Return;
                case "escape": return KeyCode.Escape;
                case "up": return KeyCode.UpArrow;
                case "down": return KeyCode.DownArrow;
                case "left": return KeyCode.LeftArrow;
                case "right": return KeyCode.RightArrow;
                case "left shift": return KeyCode.LeftShift;
                case "right shift": return KeyCode.RightShift;
                case "left ctrl": return KeyCode.LeftControl;
                case "right ctrl": return KeyCode.RightControl;
                case "tab": return KeyCode.Tab;
            }
            if (name.Length == 1 && char.IsDigit(name[0]))
                return KeyCode.Alpha0 + (name[0] - '0');
            if (Enum.TryParse(name, true, out KeyCode k))
                return k;
            throw new ArgumentException("Input Key named: " + name + " is unknown");
        }

        static bool AnyKey(string button, HashSet<string> set)
        {
            return buttonKeys.TryGetValue(button, out KeyCode[] keys) && keys.Any(k => set.Contains(KeyName(k)));
        }

        public static bool GetKey(KeyCode key) { return held.Contains(KeyName(key)); }
        public static bool GetKeyDown(KeyCode key) { return down.Contains(KeyName(key)); }
        public static bool GetKey(string name) { return GetKey(ParseKey(name)); }

        /// <summary>
        /// A button name the input manager does not define gives false here, while Unity throws an
        /// ArgumentException for it.
        /// </summary>
        public static bool GetButton(string name) { return held.Contains(ButtonName(name)) || AnyKey(name, held); }
        public static bool GetButtonDown(string name) { return down.Contains(ButtonName(name)) || AnyKey(name, down); }
        public static bool GetButtonUp(string name) { return up.Contains(ButtonName(name)) || AnyKey(name, up); }

        public static bool GetMouseButton(int button) { return GetKey(KeyCode.Mouse0 + button); }
        public static bool GetMouseButtonDown(int button) { return GetKeyDown(KeyCode.Mouse0 + button); }

        /// <summary>
        /// No smoothing is applied: GetAxis returns exactly what GetAxisRaw returns, unlike Unity,
        /// where GetAxis eases toward the target value using the axis sensitivity and gravity.
        /// </summary>
        public static float GetAxis(string name) { return GetAxisRaw(name); }

        public static float GetAxisRaw(string name)
        {
            if (axes.TryGetValue(name, out float v) && v != 0f)
                return v;
            if (axisKeys.TryGetValue(name, out KeyCode[] keys))
            {
                float value = 0f;
                if (GetKey(keys[0]) || GetKey(keys[1]))
                    value -= 1f;
                if (GetKey(keys[2]) || GetKey(keys[3]))
                    value += 1f;
                return value;
            }
            // An axis that is neither set by the host nor listed in axisKeys reads 0 here, while
            // Unity throws an ArgumentException for an axis that is not set up.
            return 0f;
        }

        internal static string[] joysticks = new string[0];

        public static string[] GetJoystickNames() { return joysticks; }
        /// <summary>
        /// Unlike Unity, which zeroes axes and buttons for one frame, this clears every held key
        /// and button until the host sets them again, and it also resets mousePosition, the
        /// joystick names and the touches.
        /// </summary>
        public static void ResetInputAxes() { ResetAll(); }
    }

    /// <summary>A real key-value store, saved to the file the host names.</summary>
    public static class PlayerPrefs
    {
        static readonly Dictionary<string, object> values = new Dictionary<string, object>();
        static string file;

        internal static string File
        {
            get { return file; }
            set
            {
                file = value;
                values.Clear();
                if (file == null || !System.IO.File.Exists(file))
                    return;
                foreach (string line in System.IO.File.ReadAllLines(file))
                {
                    string[] parts = line.Split(new[] { '\t' }, 3);
                    if (parts.Length < 3)
                        continue;
                    string key = Uri.UnescapeDataString(parts[1]);
                    string raw = Uri.UnescapeDataString(parts[2]);
                    if (parts[0] == "i")
                        values[key] = int.Parse(raw, CultureInfo.InvariantCulture);
                    else if (parts[0] == "f")
                        values[key] = float.Parse(raw, CultureInfo.InvariantCulture);
                    else
                        values[key] = raw;
                }
            }
        }

        public static void SetInt(string key, int value) { values[key] = value; }
        public static void SetFloat(string key, float value) { values[key] = value; }
        public static void SetString(string key, string value) { values[key] = value ?? ""; }

        public static int GetInt(string key) { return GetInt(key, 0); }
        public static int GetInt(string key, int defaultValue) { return values.TryGetValue(key, out object v) && v is int i ? i : defaultValue; }
        public static float GetFloat(string key) { return GetFloat(key, 0f); }
        public static float GetFloat(string key, float defaultValue) { return values.TryGetValue(key, out object v) && v is float f ? f : defaultValue; }
        public static string GetString(string key) { return GetString(key, ""); }
        public static string GetString(string key, string defaultValue) { return values.TryGetValue(key, out object v) && v is string s ? s : defaultValue; }

        public static bool HasKey(string key) { return values.ContainsKey(key); }
        public static void DeleteAll() { values.Clear(); }

        public static void Save()
        {
            // PlayerPrefs are saved only to the file the host names; with no file set, Save writes
            // nothing and the values live only in memory.
            if (file == null)
                return;
            var lines = values.Select(kv => (kv.Value is int ? "i" : kv.Value is float ? "f" : "s") + "\t" + Uri.EscapeDataString(kv.Key) + "\t"
                + Uri.EscapeDataString(Convert.ToString(kv.Value, CultureInfo.InvariantCulture)));
            System.IO.File.WriteAllLines(file, lines);
        }
    }

    /// <summary>Returns the prefabs the host registered under a path (null when none, as Unity).</summary>
    public static class Resources
    {
        internal static readonly Dictionary<string, Object> assets = new Dictionary<string, Object>();

        public static Object Load(string path) { return assets.TryGetValue(path, out Object o) ? o : null; }
        public static T Load<T>(string path) where T : Object { return Load(path) as T; }

        public static Object[] LoadAll(string path, Type type)
        {
            string prefix = path.TrimEnd('/') + "/";
            List<Object> found = assets.Where(kv => (kv.Key.StartsWith(prefix) || kv.Key == path) && type.IsInstanceOfType(kv.Value))
                .Select(kv => kv.Value).ToList();
            Array arr = Array.CreateInstance(type, found.Count);
            for (int i = 0; i < found.Count; i++)
                arr.SetValue(found[i], i);
            return (Object[])arr;
        }

        public static T[] LoadAll<T>(string path) where T : Object { return (T[])LoadAll(path, typeof(T)); }
    }

    public static class Application
    {
        /// <summary>
        /// This is always true here, while Unity gives false in the editor outside play mode.
        /// </summary>
        public static bool isPlaying { get { return true; } }

        /// <summary>Set once the game asked to quit; the host reads it.</summary>
        internal static bool quitRequested;

        /// <summary>
        /// Only a flag is set for the host to read, and the process keeps running; a second call
        /// returns at once, so OnApplicationQuit and the save each happen only once.
        /// </summary>
        public static void Quit()
        {
            if (quitRequested)
                return;
            quitRequested = true;
            World.SendToAll("OnApplicationQuit");
            PlayerPrefs.Save();
        }

        public static int loadedLevel { get { return SceneLoader.ActiveIndex; } }
        public static string loadedLevelName { get { return SceneLoader.ActiveName; } }

        public static void LoadLevel(string name) { SceneLoader.Queue(SceneLoader.IndexOf(name), LoadSceneMode.Single, null); }
        public static void LoadLevel(int index) { SceneLoader.Queue(index, LoadSceneMode.Single, null); }
        public static AsyncOperation LoadLevelAsync(string name) { return SceneLoader.QueueAsync(SceneLoader.IndexOf(name), LoadSceneMode.Single); }
        public static AsyncOperation LoadLevelAsync(int index) { return SceneLoader.QueueAsync(index, LoadSceneMode.Single); }
    }

    public class AsyncOperation : YieldInstruction
    {
        public bool isDone { get; internal set; }
        public float progress { get; internal set; }
        public bool allowSceneActivation { get; set; } = true;
    }

    /// <summary>The scenes the host registered (registration order is the build index) and their loading.</summary>
    internal static class SceneLoader
    {
        sealed class Load
        {
            public int index;
            public LoadSceneMode mode;
            public AsyncOperation op;
        }

        static readonly List<KeyValuePair<string, Action>> scenes = new List<KeyValuePair<string, Action>>();
        static readonly List<Load> queue = new List<Load>();
        internal static readonly List<int> loaded = new List<int>();
        public static int ActiveIndex = -1;

        public static string ActiveName { get { return ActiveIndex >= 0 && ActiveIndex < scenes.Count ? scenes[ActiveIndex].Key : ""; } }

        public static void Register(string name, Action build)
        {
            int i = IndexOf(name);
            if (i >= 0)
                scenes[i] = new KeyValuePair<string, Action>(name, build);
            else
                scenes.Add(new KeyValuePair<string, Action>(name, build));
        }

        public static int IndexOf(string name) { return scenes.FindIndex(s => s.Key == name); }

        public static void ResetAll()
        {
            scenes.Clear();
            queue.Clear();
            loaded.Clear();
            ActiveIndex = -1;
        }

        static void Check(int index)
        {
            if (index < 0 || index >= scenes.Count)
                throw new ArgumentException("Scene couldn't be loaded because it has not been added to the build settings.");
        }

        public static void Queue(int index, LoadSceneMode mode, AsyncOperation op)
        {
            Check(index);
            queue.Add(new Load { index = index, mode = mode, op = op });
        }

        public static AsyncOperation QueueAsync(int index, LoadSceneMode mode)
        {
            var op = new AsyncOperation();
            Queue(index, mode, op);
            return op;
        }

        /// <summary>Loads a scene now: a single load destroys what is not kept, then builds the scene.</summary>
        public static void LoadNow(int index, LoadSceneMode mode)
        {
            Check(index);
            if (mode == LoadSceneMode.Single)
            {
                World.DestroyScene();
                loaded.Clear();
                ActiveIndex = index;
                Time.LevelLoaded();
            }
            loaded.Add(index);
            World.Building(() => { scenes[index].Value(); return 0; }, null);
            // What the scene's Awakes destroyed is gone before the next frame's Start and Update.
            World.RunDestroys();
        }

        public static void EndOfFrame()
        {
            foreach (Load load in queue.ToArray())
            {
                if (load.op != null)
                {
                    // Each end of frame advances an async load by a fixed 0.3 instead of by real
                    // loading work: starting from 0 it reads 0.3, 0.6 and then 0.9, so the scene
                    // loads on the third EndOfFrame unless allowSceneActivation is false, which
                    // holds it at 0.9.
                    load.op.progress = Mathf.Min(0.9f, load.op.progress + 0.3f);
                    if (load.op.progress < 0.9f || !load.op.allowSceneActivation)
                        continue;
                }
                queue.Remove(load);
                LoadNow(load.index, load.mode);
                if (load.op != null)
                {
                    load.op.progress = 1f;
                    load.op.isDone = true;
                }
            }
        }
    }

    public static class Debug
    {
        /// <summary>Every line logged, for the host.</summary>
        internal static readonly List<string> lines = new List<string>();

        static void Write(string kind, object message)
        {
            // Lines are collected for the host instead of going to a console; a null message
            // becomes an empty string through Convert.ToString, while Unity prints "Null".
            string line = kind + Convert.ToString(message, CultureInfo.InvariantCulture);
            lines.Add(line);
        }

        public static void Log(object message) { Write("", message); }
        public static void LogWarning(object message) { Write("Warning: ", message); }
        public static void LogError(object message) { Write("Error: ", message); }

        public static void LogException(Exception e)
        {
            EngineHost.exceptions.Add(e);
            Write("Exception: ", e);
        }

        /// <summary>
        /// The body is empty, so nothing is drawn, unlike Unity, which draws the ray in the Scene
        /// view.
        /// </summary>
        public static void DrawRay(Vector3 start, Vector3 dir, Color color) { }
    }
}

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single = 0, Additive = 1 }

    public static class SceneManager
    {
        public static void LoadScene(string name) { LoadScene(name, LoadSceneMode.Single); }
        public static void LoadScene(string name, LoadSceneMode mode) { SceneLoader.Queue(SceneLoader.IndexOf(name), mode, null); }
        public static AsyncOperation LoadSceneAsync(string name, LoadSceneMode mode) { return SceneLoader.QueueAsync(SceneLoader.IndexOf(name), mode); }
    }
}
