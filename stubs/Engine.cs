// Stand-in for Unity: time, input, application, screen, player prefs, logging, cameras, colliders,
// animators and the attributes the scripts carry.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public static class Time
    {
        /// <summary>One fixed frame of game time.</summary>
        public const float frameTime = 1f / 60;
        public static float deltaTime => frameTime;
        public static float unscaledDeltaTime => frameTime;
        public static float time { get; internal set; }
        public static int frameCount { get; internal set; }
    }

    public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

    public struct Touch
    {
        public int fingerId;
        public Vector2 position, deltaPosition;
        public TouchPhase phase;
    }

    public static class Input
    {
        public static Vector3 mousePosition { get; internal set; }
        public static Vector2 mouseScrollDelta { get; internal set; }
        internal static bool mouseButton;
        public static Touch[] touches { get; internal set; } = new Touch[0];
        public static int touchCount => touches.Length;
        public static bool GetMouseButton(int button) => button == 0 && mouseButton;
        public static Touch GetTouch(int index) => touches[index];
    }

    public enum SystemLanguage { English = 10, German = 15, Unknown = 43 }

    public static class Application
    {
        internal static bool quitting;
        public static string version => Assembly.GetEntryAssembly()?.GetName().Version?.ToString(3) ?? "0.0.0";
        public static void Quit() => quitting = true;
        public static string streamingAssetsPath => Path.Combine(AppContext.BaseDirectory, "StreamingAssets");
        public static SystemLanguage systemLanguage =>
            Enum.TryParse(CultureInfo.CurrentCulture.EnglishName.Split(' ')[0], out SystemLanguage l) && Enum.IsDefined(l) ? l : SystemLanguage.Unknown;
    }

    public enum ScreenOrientation { Portrait = 1, LandscapeLeft = 3 }

    public static class Screen
    {
        public static ScreenOrientation orientation { get; set; }
        public static bool autorotateToPortrait { get; set; }
        public static bool autorotateToPortraitUpsideDown { get; set; }
    }

    /// <summary>Kept in a file under $HOME/.config/unity3d/, so values survive a restart.</summary>
    public static class PlayerPrefs
    {
        static string File => Path.Combine(Environment.GetEnvironmentVariable("HOME") ?? ".", ".config", "unity3d", "prefs");
        static Dictionary<string, string> values;
        static Dictionary<string, string> Values => values ??= System.IO.File.Exists(File)
            ? System.IO.File.ReadAllLines(File).Select(l => l.Split('=', 2)).Where(p => p.Length == 2).ToDictionary(p => p[0], p => p[1])
            : new Dictionary<string, string>();

        static void Save()
        {
            Directory.CreateDirectory(Path.GetDirectoryName(File));
            System.IO.File.WriteAllLines(File, Values.Select(p => p.Key + "=" + p.Value));
        }
        public static bool HasKey(string key) => Values.ContainsKey(key);
        public static string GetString(string key, string defaultValue = "") => Values.TryGetValue(key, out var v) ? v : defaultValue;
        public static void SetString(string key, string value) { Values[key] = value; Save(); }
        public static void DeleteKey(string key) { Values.Remove(key); Save(); }
    }

    public static class Debug
    {
        public static void Log(object message) => Console.Error.WriteLine(message);
        public static void LogWarning(object message) => Console.Error.WriteLine("Warning: " + message);
        public static void LogError(object message) => Console.Error.WriteLine("Error: " + message);
        public static void LogException(Exception e) => Console.Error.WriteLine("Exception: " + e);
    }

    public class Camera : Behaviour
    {
        public static Camera main => Object.live.OfType<Camera>().FirstOrDefault(c => !c.destroyed && c.tag == "MainCamera" && c.gameObject.activeInHierarchy);
    }

    public class Collider : Component
    {
        [SerializeField] bool m_Enabled = true, m_IsTrigger;
        public bool enabled { get => m_Enabled; set => m_Enabled = value; }
        public bool isTrigger { get => m_IsTrigger; set => m_IsTrigger = value; }
    }

    /// <summary>World position of its transform; rotation and scale are ignored.</summary>
    public class BoxCollider : Collider
    {
        [SerializeField] Vector3 m_Center, m_Size = new Vector3(1, 1, 1);
        public Vector3 center { get => m_Center; set => m_Center = value; }
        public Vector3 size { get => m_Size; set => m_Size = value; }

        internal bool Overlaps(BoxCollider o)
        {
            Vector3 a = transform.position + center, b = o.transform.position + o.center;
            return Math.Abs(a.x - b.x) * 2 < size.x + o.size.x - 1e-4f && Math.Abs(a.y - b.y) * 2 < size.y + o.size.y - 1e-4f
                && Math.Abs(a.z - b.z) * 2 < size.z + o.size.z - 1e-4f;
        }
    }

    /// <summary>Keeps bool parameters, triggers and the last CrossFade state.</summary>
    public class Animator : Behaviour
    {
        internal readonly Dictionary<string, bool> bools = new Dictionary<string, bool>();
        internal string lastTrigger, state;
        public void SetBool(string name, bool value) => bools[name] = value;
        public bool GetBool(string name) => bools.TryGetValue(name, out var v) && v;
        public void SetTrigger(string name) => lastTrigger = name;
        public void CrossFade(string stateName, float normalizedTransitionDuration) => state = stateName;
    }

    [AttributeUsage(AttributeTargets.Field)] public class SerializeField : Attribute { }
    public class PropertyAttribute : Attribute { }
    public class HeaderAttribute : PropertyAttribute { public HeaderAttribute(string header) { } }
    public class TooltipAttribute : PropertyAttribute { public TooltipAttribute(string tooltip) { } }
    public class TextAreaAttribute : PropertyAttribute { public TextAreaAttribute(int minLines, int maxLines) { } }
    public class ExecuteInEditMode : Attribute { }
    public class DisallowMultipleComponent : Attribute { }
    public class AddComponentMenu : Attribute { public AddComponentMenu(string menuName) { } }
    public class CreateAssetMenuAttribute : Attribute { public string menuName { get; set; } }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public class RequireComponent : Attribute
    {
        public Type m_Type;
        public RequireComponent(Type type) { m_Type = type; }
    }
}
