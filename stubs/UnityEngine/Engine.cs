// Stand-in for the engine (UnityEngine): time, input, log, application, screen, camera, immediate
// GUI, 2D bodies and colliders (no physics engine: the host sends the collision messages), and
// JsonUtility (parsed with LitJson).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using LitJson;

namespace UnityEngine
{
    public static class Time
    {
        public static float deltaTime { get; internal set; }
        public static float time { get; internal set; }
        public static int frameCount { get; internal set; }
        public static float timeScale = 1f;
        /// <summary>
        /// timeScale scales nothing here: deltaTime is the host's step as given and
        /// realtimeSinceStartup is the frame clock, unlike the engine, which scales deltaTime and
        /// reads real time.
        /// </summary>
        public static float unscaledDeltaTime { get { return deltaTime; } }
        public static float realtimeSinceStartup { get { return time; } }
    }

    public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }
    public struct Touch
    {
        public int fingerId;
        public Vector2 position;
        public Vector2 deltaPosition;
        public TouchPhase phase;
    }

    /// <summary>The host sets what the player does; mouse buttons held stay held until released.</summary>
    public static class Input
    {
        public static Vector3 mousePosition;
        public static readonly bool[] mouseButtons = new bool[3];
        public static readonly List<Touch> touches = new List<Touch>();
        public static readonly Dictionary<string, float> axes = new Dictionary<string, float>();
        public static int touchCount { get { return touches.Count; } }
        public static Touch GetTouch(int index) { return touches[index]; }
        public static bool GetMouseButton(int button) { return mouseButtons[button]; }
        /// <summary>
        /// An axis that was never set reads 0 here, while the engine throws an ArgumentException
        /// for an axis that is not set up.
        /// </summary>
        public static float GetAxis(string axisName) { return axes.TryGetValue(axisName, out float v) ? v : 0f; }
        internal static void EndFrame() { axes.Remove("Mouse ScrollWheel"); }
        internal static void Clear() { mousePosition = Vector3.zero; Array.Clear(mouseButtons, 0, 3); touches.Clear(); axes.Clear(); }
    }

    public static class Debug
    {
        /// <summary>Every line logged, for the host to read.</summary>
        public static readonly List<string> lines = new List<string>();
        static void Write(string kind, object message)
        {
            string line = kind + message;
            lock (lines) lines.Add(line);
            Console.WriteLine(line);
        }
        public static void Log(object message) { Write("", message); }
        public static void LogWarning(object message) { Write("Warning: ", message); }
        public static void LogError(object message) { Write("Error: ", message); }
        public static void LogException(Exception e) { Write("Exception: ", e); }
    }

    public static class Application
    {
        public static bool runInBackground;
        public static string persistentDataPath { get { return Host.DataFolder + "/persistent"; } }
        public static string streamingAssetsPath { get { return Host.DataFolder + "/StreamingAssets"; } }
        public static readonly List<string> openedUrls = new List<string>();
        /// <summary>No browser here: the host reads the URLs opened.</summary>
        public static void OpenURL(string url) { openedUrls.Add(url); Debug.Log("OpenURL " + url); }
    }

    public static class Screen
    {
        public static int width = 1280;
        public static int height = 720;
    }

    /// <summary>Screen and world coordinates coincide here.</summary>
    public class Camera : Behaviour
    {
        /// <summary>
        /// A plain field that stays null until something assigns it, and again after Host.Reset,
        /// whereas the engine finds the first enabled camera tagged MainCamera.
        /// </summary>
        public static Camera main;
        public static Camera[] allCameras { get { return Host.AllObjects().Where(g => g.activeInHierarchy).Select(g => g.GetComponent<Camera>()).Where(c => c != null && c.enabled).ToArray(); } }
        public Vector3 ScreenToWorldPoint(Vector3 p) { return p; }
        public Vector3 WorldToScreenPoint(Vector3 p) { return p; }
    }

    /// <summary>The host clicks at a point (Host.GUIClick); a Button drawn there returns true in the next OnGUI.</summary>
    public static class GUI
    {
        static Vector2? click, pending;
        public static readonly List<string> labels = new List<string>();
        public static void Click(Vector2 position) { pending = position; }
        internal static void BeginFrame() { labels.Clear(); click = pending; pending = null; }
        internal static void EndFrame() { click = null; }
        public static bool Button(Rect position, string text) { return click.HasValue && position.Contains(click.Value); }
        public static void Label(Rect position, string text) { labels.Add(text); }
    }

    /// <summary>
    /// systemCopyBuffer is only a static string here, not the operating system clipboard that the
    /// engine reads and writes.
    /// </summary>
    public static class GUIUtility
    {
        /// <summary>The system copy buffer.</summary>
        public static string systemCopyBuffer = "";
    }

    public enum ForceMode2D { Force, Impulse }
    /// <summary>AddForce changes the velocity (as an impulse over one fixed step of 0.02 s for a unit mass); each frame moves the body.</summary>
    public class Rigidbody2D : Behaviour
    {
        public Vector2 velocity;
        public float mass = 1f;
        public void AddForce(Vector2 force, ForceMode2D mode = ForceMode2D.Force)
        {
            velocity += force / mass * (mode == ForceMode2D.Force ? 0.02f : 1f);
        }
        public void Sleep() { velocity = Vector2.zero; }
        /// <summary>
        /// The body only drifts at its velocity each frame, with no gravity, drag or collisions,
        /// unlike the engine's 2D physics.
        /// </summary>
        void Update() { transform.position += (Vector3)(velocity * Time.deltaTime); }
    }
    public class Collider2D : Behaviour
    {
        public bool isTrigger;
    }
    public class CircleCollider2D : Collider2D
    {
        public float radius = 0.5f;
    }
    public class BoxCollider2D : Collider2D
    {
        public Vector2 size = Vector2.one;
    }
    public class Collision2D
    {
        public Collider2D collider;
        public GameObject gameObject { get { return collider.gameObject; } }
        public Transform transform { get { return collider.transform; } }
        public Collision2D(Collider2D other) { collider = other; }
    }

    public interface ISerializationCallbackReceiver
    {
        void OnBeforeSerialize();
        void OnAfterDeserialize();
    }

    /// <summary>Public and [SerializeField] fields of serializable classes, lists and arrays.</summary>
    public static class JsonUtility
    {
        const BindingFlags Fields = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
        static IEnumerable<FieldInfo> Serialized(Type t)
        {
            return t.GetFields(Fields).Where(f => !f.IsNotSerialized && (f.IsPublic || f.GetCustomAttribute<SerializeField>() != null));
        }

        public static T FromJson<T>(string json) { return (T)Read(JsonMapper.ToObject(json), typeof(T)); }

        static object Read(JsonData d, Type t)
        {
            if (d == null) return t.IsValueType ? Activator.CreateInstance(t) : null;
            if (t == typeof(string)) return d.IsString ? (string)d : d.ToJson();
            if (t.IsEnum) return Enum.ToObject(t, Convert.ToInt32(Scalar(d)));
            if (t.IsPrimitive) return Convert.ChangeType(Scalar(d), t, System.Globalization.CultureInfo.InvariantCulture);
            if (t.IsArray)
            {
                Array a = Array.CreateInstance(t.GetElementType(), d.Count);
                for (int i = 0; i < d.Count; i++) a.SetValue(Read(d[i], t.GetElementType()), i);
                return a;
            }
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            {
                IList list = (IList)Activator.CreateInstance(t);
                for (int i = 0; i < d.Count; i++) list.Add(Read(d[i], t.GetGenericArguments()[0]));
                return list;
            }
            object o = System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(t);
            foreach (FieldInfo f in Serialized(t))
                f.SetValue(o, d.ContainsKey(f.Name) ? Read(d[f.Name], f.FieldType) : Read(null, f.FieldType));
            (o as ISerializationCallbackReceiver)?.OnAfterDeserialize();
            return o;
        }
        static object Scalar(JsonData d)
        {
            if (d.IsInt) return (int)d;
            if (d.IsLong) return (long)d;
            if (d.IsDouble) return (double)d;
            if (d.IsBoolean) return (bool)d;
            return (string)d;
        }

        public static string ToJson(object obj) { return Write(obj).ToJson(); }
        static JsonData Write(object o)
        {
            if (o == null) return null;
            // Other numeric types such as byte, short or uint fall through to the object branch
            // and come out as an object, not as the number the engine writes.
            if (o is string || o is bool || o is int || o is long || o is double) return new JsonData(o);
            if (o is float f) return new JsonData((double)f);
            if (o is Enum) return new JsonData(Convert.ToInt32(o));
            JsonData d = new JsonData();
            if (o is IList list)
            {
                d.SetJsonType(JsonType.Array);
                foreach (object item in list) d.Add(Write(item));
                return d;
            }
            (o as ISerializationCallbackReceiver)?.OnBeforeSerialize();
            d.SetJsonType(JsonType.Object);
            foreach (FieldInfo fi in Serialized(o.GetType())) d[fi.Name] = Write(fi.GetValue(o));
            return d;
        }
    }
}
