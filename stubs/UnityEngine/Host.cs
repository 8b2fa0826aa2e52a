// Stand-in for the Unity player itself: what the engine's host does around the game's scripts. The start
// program and the tests register scenes, prefabs and resources here, give input and step the frame loop.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace UnityStandIn
{
    public static class Host
    {
        public static readonly List<string> Log = new List<string>();
        public static readonly List<Exception> Exceptions = new List<Exception>();
        public static bool Echo = true;
        /// <summary>Raised by Reset so that other stand-ins clear their state too.</summary>
        public static event Action Resetting;

        public static bool QuitRequested { get { return Application.s_Quit; } }
        public static IList<string> OpenedUrls { get { return Application.s_OpenedUrls; } }

        /// <summary>Forgets every object, scene, resource, input and log; PlayerPrefs are read from prefsPath (null: the user's home).</summary>
        public static void Reset(string prefsPath)
        {
            foreach (var go in GameObject.s_All.ToList()) go.m_Destroyed = true;
            GameObject.s_All.Clear();
            Lifecycle.Reset();
            Coroutines.Reset();
            SceneManager.Reset();
            Resources.s_Assets.Clear();
            Input.Reset();
            Time.s_Delta = Time.s_Time = Time.s_Unscaled = Time.s_UnscaledTime = Time.s_LevelStart = Time.s_FixedTime = 0f;
            Time.s_Frame = 0;
            Time.timeScale = 1f;
            Application.s_Quit = false;
            Application.s_Editor = false;
            Application.s_OpenedUrls.Clear();
            Log.Clear();
            Exceptions.Clear();
            PlayerPrefs.Reload(prefsPath);
            OutsidePackages.Reset();
            Resetting?.Invoke();
        }

        /// <summary>Adds a scene to the build settings; build makes the objects the scene holds.</summary>
        public static void AddScene(string name, Action build)
        {
            SceneManager.s_BuildSettings.Add((name, build));
        }

        /// <summary>Makes a prefab: an asset that gets no messages and is found by no look-up until instantiated.</summary>
        public static GameObject Prefab(string resourcePath, Action<GameObject> build)
        {
            Lifecycle.s_AssetMode++;
            try
            {
                var go = new GameObject(resourcePath.Split('/').Last());
                build?.Invoke(go);
                if (resourcePath != null) Resources.s_Assets[resourcePath] = go;
                return go;
            }
            finally
            {
                Lifecycle.s_AssetMode--;
            }
        }

        public static void AddResource(string path, UnityEngine.Object asset) { Resources.s_Assets[path] = asset; }

        /// <summary>Loads a scene as the player does at start, and runs its first frame.</summary>
        public static void Start(string sceneName)
        {
            SceneManager.LoadScene(sceneName);
            Step();
        }

        public static void Step(float deltaTime = 1f / 60f) { Lifecycle.Frame(deltaTime); }

        /// <summary>Steps frames for the given time, or until the game quits.</summary>
        public static void Run(float seconds, float deltaTime = 1f / 60f)
        {
            for (float t = 0f; t < seconds && !QuitRequested; t += deltaTime) Step(deltaTime);
        }

        public static void Press(KeyCode key)
        {
            Input.s_Held.Add(key);
            Input.s_Down.Add(key);
        }

        public static void Release(KeyCode key)
        {
            Input.s_Held.Remove(key);
            Input.s_Up.Add(key);
        }

        public static void SetAxis(string axis, float value) { Input.s_Axes[axis] = value; }

        public static void SetMousePosition(Vector3 position) { Input.mousePosition = position; }
    }
}
