// Stand-in for UnityEngine's services: Time, Application, Debug, PlayerPrefs (in memory), Input
// (fed by the host), Resources (registered by the host), the yield instructions and the attributes.
// Stand-in calls for the host: Application.quitCalled, Debug.Output, Input.PressKey, PressMouse,
// ReleaseMouse, Resources.Register; PlayerPrefs.DeleteAll clears the prefs.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
    public static class Time
    {
        public static float time { get; internal set; }
        public static float deltaTime { get; internal set; }
        public static float timeScale { get; set; } = 1f;
    }

    public static class Application
    {
        public static int targetFrameRate;

        /// <summary>Stand-in: set by Quit, for the host to read.</summary>
        public static bool quitCalled;

        public static void Quit() { quitCalled = true; }
    }

    public static class Debug
    {
        /// <summary>Stand-in: where the log goes; null means the console.</summary>
        public static TextWriter Output;

        public static void Log(object message) { (Output ?? Console.Out).WriteLine(message); }

        public static void LogError(object message) { (Output ?? Console.Out).WriteLine("Error: " + message); }

        /// <summary>
        /// DrawLine does nothing here, whereas Unity draws the line in the Scene view for the given
        /// duration.
        /// </summary>
        public static void DrawLine(Vector3 start, Vector3 end, Color color, float duration) { }
    }

    public static class PlayerPrefs
    {
        /// <summary>
        /// Values live only in this dictionary for the life of the process, unlike Unity's
        /// PlayerPrefs, which keeps them on disk between runs.
        /// </summary>
        static readonly Dictionary<string, object> s_Values = new Dictionary<string, object>();

        public static bool HasKey(string key) { return s_Values.ContainsKey(key); }
        public static void DeleteAll() { s_Values.Clear(); }
        public static void SetInt(string key, int value) { s_Values[key] = value; }
        public static void SetFloat(string key, float value) { s_Values[key] = value; }
        public static void SetString(string key, string value) { s_Values[key] = value; }
        public static int GetInt(string key, int defaultValue = 0) { return Get(key, defaultValue); }
        public static float GetFloat(string key, float defaultValue = 0f) { return Get(key, defaultValue); }
        public static string GetString(string key, string defaultValue = "") { return Get(key, defaultValue); }

        static T Get<T>(string key, T defaultValue)
        {
            return s_Values.TryGetValue(key, out object value) && value is T found ? found : defaultValue;
        }
    }

    public enum KeyCode { None, Escape }

    /// <summary>What the host feeds is true only in the next frame.</summary>
    public static class Input
    {
        static readonly HashSet<KeyCode> s_Keys = new HashSet<KeyCode>();
        static bool s_Down, s_Up;

        public static Vector3 mousePosition { get; private set; }

        public static bool GetKeyDown(KeyCode key) { return s_Keys.Contains(key); }
        /// <summary>
        /// Only button 0 can ever report a press here, while Unity reports every mouse button.
        /// </summary>
        public static bool GetMouseButtonDown(int button) { return button == 0 && s_Down; }
        public static bool GetMouseButtonUp(int button) { return button == 0 && s_Up; }

        public static void PressKey(KeyCode key) { s_Keys.Add(key); }

        public static void PressMouse(Vector3 screenPosition)
        {
            s_Down = true;
            mousePosition = screenPosition;
        }

        public static void ReleaseMouse(Vector3 screenPosition)
        {
            s_Up = true;
            mousePosition = screenPosition;
        }

        internal static void EndFrame()
        {
            s_Keys.Clear();
            s_Down = s_Up = false;
        }
    }

    public static class Resources
    {
        internal static readonly Dictionary<string, Object> s_Assets = new Dictionary<string, Object>();

        public static void Register(string path, Object asset) { s_Assets[path] = asset; }

        public static T Load<T>(string path) where T : Object
        {
            return s_Assets.TryGetValue(path, out Object asset) ? asset as T : null;
        }
    }

    public class WaitForSeconds
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public class WaitForEndOfFrame { }

    public class AsyncOperation
    {
        public bool isDone { get; internal set; }
        public bool allowSceneActivation { get; set; } = true;
    }

    public class SerializeField : Attribute { }

    public class HideInInspector : Attribute { }

    public class Tooltip : Attribute
    {
        public Tooltip(string tooltip) { }
    }

    public class Header : Attribute
    {
        public Header(string header) { }
    }

    public class Range : Attribute
    {
        /// <summary>
        /// The limits are dropped here, whereas Unity's Range keeps min and max as fields.
        /// </summary>
        public Range(float min, float max) { }
    }

    [AttributeUsage(AttributeTargets.All, AllowMultiple = true)]
    public class RequireComponent : Attribute
    {
        public readonly Type type;
        public RequireComponent(Type type) { this.type = type; }
    }
}
