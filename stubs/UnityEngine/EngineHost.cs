// Stand-in only: the host's side of the Unity engine stand-in (what the Unity editor and player do
// for a game: build scenes, register prefabs, run frames, feed input). Not part of Unity's API and
// holds none of the game's logic.
using System;
using System.Collections.Generic;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static class EngineHost
    {
        internal static readonly List<Exception> exceptions = new List<Exception>();

        /// <summary>Length of one frame in real seconds.</summary>
        public static float FrameTime = 1f / 60f;

        /// <summary>Exceptions thrown by the game's messages (Unity logs them and goes on).</summary>
        public static IReadOnlyList<Exception> Exceptions { get { return exceptions; } }

        /// <summary>Everything Debug.Log* wrote.</summary>
        public static IReadOnlyList<string> Log { get { return Debug.lines; } }

        /// <summary>Clears the world: objects, scenes, prefabs, time, input and the in-memory player prefs.</summary>
        public static void Reset()
        {
            World.ResetAll();
            SceneLoader.ResetAll();
            Resources.assets.Clear();
            Time.ResetAll();
            Input.ResetAll();
            PlayerPrefs.File = null;
            Application.quitRequested = false;
            Random.InitState(0);
            exceptions.Clear();
            Debug.lines.Clear();
        }

        /// <summary>The file the player prefs load from now and save to.</summary>
        public static string PlayerPrefsFile { get { return PlayerPrefs.File; } set { PlayerPrefs.File = value; } }

        /// <summary>True once the game called Application.Quit.</summary>
        public static bool QuitRequested { get { return Application.quitRequested; } }

        /// <summary>Objects made inside get Awake/OnEnable once the whole build exists, as a loaded scene's do.</summary>
        public static void Build(Action build) { World.Building(() => { build(); return 0; }, null); }

        public static T Build<T>(Func<T> build) { return World.Building(build, null); }

        /// <summary>Makes the object a prefab (an asset outside the scene); with a path, Resources.Load finds it.</summary>
        public static GameObject Prefab(GameObject go, string resourcesPath = null)
        {
            World.MakePrefab(go);
            if (resourcesPath != null)
                Resources.assets[resourcesPath] = go;
            return go;
        }

        /// <summary>Registers a scene builder; registration order is the build index.</summary>
        public static void Scene(string name, Action build) { SceneLoader.Register(name, build); }

        /// <summary>Loads a scene at once, as the player does at start.</summary>
        public static void LoadScene(string name) { SceneLoader.LoadNow(SceneLoader.IndexOf(name), LoadSceneMode.Single); }

        public static string ActiveScene { get { return Application.loadedLevelName; } }

        public static void Frame() { World.Step(FrameTime); }

        public static void Frames(int count)
        {
            for (int i = 0; i < count; i++)
                Frame();
        }

        /// <summary>Runs frames for this many real seconds.</summary>
        public static void Run(float seconds) { Frames(Mathf.CeilToInt(seconds / FrameTime - 1e-4f)); }

        /// <summary>Runs frames until the condition holds; false when it did not within the seconds given.</summary>
        public static bool RunUntil(Func<bool> condition, float maxSeconds)
        {
            for (float t = 0f; t < maxSeconds; t += FrameTime)
            {
                if (condition())
                    return true;
                Frame();
            }
            return condition();
        }

        public static void Key(KeyCode key, bool held) { Input.SetKey(key, held); }
        public static void Button(string name, bool held) { Input.SetButton(name, held); }
        public static void Axis(string name, float value) { Input.SetAxis(name, value); }
        public static void Mouse(Vector3 position) { Input.mousePosition = position; }

        /// <summary>Names of the joysticks plugged in (what Input.GetJoystickNames returns).</summary>
        public static void Joysticks(params string[] names) { Input.joysticks = names; }

        /// <summary>The fingers on the screen now (what Input.touches returns) until the next call.</summary>
        public static void Touches(params Touch[] touches) { Input.touchList = touches; }

        /// <summary>Presses a virtual button for one frame, then releases it.</summary>
        public static void Tap(string button)
        {
            Input.SetButton(button, true);
            Frame();
            Input.SetButton(button, false);
        }

        /// <summary>Presses a key for one frame, then releases it.</summary>
        public static void Tap(KeyCode key)
        {
            Input.SetKey(key, true);
            Frame();
            Input.SetKey(key, false);
        }

        /// <summary>Clicks the IMGUI button with this text: GUI.Button returns true in the next frame.</summary>
        public static void Click(string text) { GUIRecord.Clicks.Add(text); }

        /// <summary>Texts drawn by OnGUI in the last frame (labels, boxes, buttons).</summary>
        public static IReadOnlyList<string> Drawn { get { return GUIRecord.Drawn; } }
    }
}
