// A plain stand-in for the Unity engine's rendering, logging, data and UI types, written from what
// the game's scripts call. Drawing keeps what is drawn so that a run can count it.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text.Json;
using System.Text.Json.Serialization.Metadata;

namespace UnityEngine
{
    public class SpriteRenderer : Component
    {
        public Color color = Color.white;
    }

    public class RectTransform : Component
    {
        public Vector2 sizeDelta;
    }

    public class Material : Object
    {
        /// <summary>
        /// Always returns true in this stub and sets up no shader, unlike Unity, which returns
        /// false when the pass cannot be used and then nothing should be drawn.
        /// </summary>
        public bool SetPass(int pass) => true;
    }

    public class Camera : Behaviour
    {
        public float orthographicSize = 5;

        /// <summary>Pixels of an orthographic camera on the screen.</summary>
        public Vector3 WorldToScreenPoint(Vector3 p)
        {
            var pixels = Screen.height / (2 * orthographicSize);
            var c = transform.position;
            return new Vector3((p.x - c.x) * pixels + Screen.width / 2f, (p.y - c.y) * pixels + Screen.height / 2f, p.z - c.z);
        }
    }

    public static class GL
    {
        public const int LINES = 1;
        /// <summary>The vertices drawn this frame.</summary>
        public static readonly List<Vector3> vertices = new List<Vector3>();
        /// <summary>
        /// LoadOrtho, Begin and End do nothing in this stub, so no projection is set and no mode is
        /// checked, unlike Unity, which sets a 0 to 1 orthographic projection and draws what is
        /// given between Begin and End; here Vertex only collects points in the list above.
        /// </summary>
        public static void LoadOrtho() { }
        public static void Begin(int mode) { }
        public static void Vertex(Vector3 v) => vertices.Add(v);
        public static void End() { }
    }

    public static class Gizmos
    {
        /// <summary>The segments drawn this frame, two vertices each.</summary>
        public static readonly List<Vector3> vertices = new List<Vector3>();

        public static void DrawRay(Vector3 from, Vector3 direction)
        {
            vertices.Add(from);
            vertices.Add(from + direction);
        }
    }

    public enum LogType { Error, Assert, Warning, Log, Exception }

    public static class Debug
    {
        public static void Log(object message) => Write(message, LogType.Log);
        public static void LogError(object message) => Write(message, LogType.Error);

        private static void Write(object message, LogType type)
        {
            Console.WriteLine(message);
            Application.Raise(message.ToString(), new System.Diagnostics.StackTrace(2, true).ToString(), type);
        }
    }

    public static class Application
    {
        public delegate void LogCallback(string condition, string stackTrace, LogType type);
        public static event LogCallback logMessageReceived;
        /// <summary>The current directory's Assets folder.</summary>
        public static string dataPath => Path.Combine(Directory.GetCurrentDirectory(), "Assets");
        internal static void Raise(string condition, string stackTrace, LogType type) => logMessageReceived?.Invoke(condition, stackTrace, type);
    }

    /// <summary>Hands on to System.Text.Json with the engine's rules: public fields only, and objects with no
    /// constructor without parameters are filled without calling one.</summary>
    public static class JsonUtility
    {
        private static readonly JsonSerializerOptions options = new JsonSerializerOptions
        {
            IncludeFields = true,
            Encoder = System.Text.Encodings.Web.JavaScriptEncoder.UnsafeRelaxedJsonEscaping,
            TypeInfoResolver = new DefaultJsonTypeInfoResolver
            {
                Modifiers =
                {
                    info =>
                    {
                        if (info.Kind != JsonTypeInfoKind.Object) return;
                        foreach (var p in info.Properties.Where(p => p.AttributeProvider is PropertyInfo).ToList()) info.Properties.Remove(p);
                        info.CreateObject ??= () => RuntimeHelpers.GetUninitializedObject(info.Type);
                    }
                }
            }
        };

        public static string ToJson(object obj) => JsonSerializer.Serialize(obj, obj.GetType(), options);
        public static T FromJson<T>(string json) => JsonSerializer.Deserialize<T>(json, options);
    }
}

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);

    public class UnityEvent<T0>
    {
        private readonly List<UnityAction<T0>> listeners = new List<UnityAction<T0>>();
        public void AddListener(UnityAction<T0> call) => listeners.Add(call);
        public void RemoveAllListeners() => listeners.Clear();
        public void Invoke(T0 arg0) => listeners.ToList().ForEach(l => l(arg0));
    }
}

namespace UnityEngine.UI
{
    public class Text : Behaviour { }
    public class InputField : Behaviour { }
    public class Toggle : Behaviour { }

    public class Image : Behaviour
    {
        public Color color = Color.white;
    }
}
