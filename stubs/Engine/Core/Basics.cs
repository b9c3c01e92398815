// Stand-in for Unity's Time, Debug, PlayerPrefs, Application, ScriptableObject, SerializeField, the yield instructions and Scene.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    public static class Time
    {
        public static float time { get; private set; }
        public static float unscaledTime { get; private set; }
        public static float deltaTime { get; private set; }
        public static float unscaledDeltaTime { get; private set; }
        public static float fixedDeltaTime { get; set; } = 0.02f;
        public static float timeScale { get; set; } = 1f;
        public static int frameCount { get; private set; }
        /// <summary>
        /// This follows unscaledTime, so it moves only when the host advances a frame; Unity's
        /// realtimeSinceStartup reads the real clock and also moves within a frame.
        /// </summary>
        public static float realtimeSinceStartup => unscaledTime;

        internal static void Advance(float dt)
        {
            frameCount++;
            unscaledDeltaTime = dt;
            unscaledTime += dt;
            deltaTime = dt * timeScale;
            time += deltaTime;
        }

        internal static void Reset()
        {
            time = unscaledTime = deltaTime = unscaledDeltaTime = 0;
            timeScale = 1f;
        }
    }

    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine(message);
        /// <summary>
        /// The context object is ignored here; Unity uses it to link the console entry to that
        /// object.
        /// </summary>
        public static void Log(object message, Object context) => Console.WriteLine(message);
        public static void LogWarning(object message) => Console.WriteLine("Warning: " + message);
        public static void LogError(object message) => Console.WriteLine("Error: " + message);
        public static void LogError(object message, Object context) => Console.WriteLine("Error: " + message);
        public static void LogException(Exception exception) =>
            Console.WriteLine($"Exception: {exception.GetType().Name}: {exception.Message} {exception.StackTrace?.Split('\n')[0].Trim()}");
        public static void ClearDeveloperConsole() { }
    }

    /// <summary>Kept in memory; when FilePath is set (the host sets it), also kept in that file across starts.</summary>
    public static class PlayerPrefs
    {
        private static readonly Dictionary<string, object> values = new Dictionary<string, object>();
        private static string filePath;

        public static string FilePath
        {
            get => filePath;
            set
            {
                filePath = value;
                values.Clear();
                if (value == null || !File.Exists(value)) return;
                foreach (var line in File.ReadAllLines(value))
                {
                    var parts = line.Split('\t');
                    if (parts.Length != 3) continue;
                    var text = Uri.UnescapeDataString(parts[2]);
                    values[Uri.UnescapeDataString(parts[0])] = parts[1] == "i" ? int.Parse(text)
                        : parts[1] == "f" ? float.Parse(text, System.Globalization.CultureInfo.InvariantCulture) : (object)text;
                }
            }
        }

        public static bool HasKey(string key) => values.ContainsKey(key);
        public static int GetInt(string key, int defaultValue = 0) => values.TryGetValue(key, out var v) && v is int i ? i : defaultValue;
        public static float GetFloat(string key, float defaultValue = 0f) => values.TryGetValue(key, out var v) && v is float f ? f : defaultValue;
        public static string GetString(string key, string defaultValue = "") => values.TryGetValue(key, out var v) && v is string s ? s : defaultValue;
        public static void SetInt(string key, int value) => Set(key, value);
        public static void SetFloat(string key, float value) => Set(key, value);
        public static void SetString(string key, string value) => Set(key, value);

        public static void DeleteKey(string key)
        {
            values.Remove(key);
            Save();
        }

        public static void DeleteAll()
        {
            values.Clear();
            Save();
        }

        /// <summary>
        /// Every set rewrites the whole file at once when FilePath is set, whereas Unity writes
        /// preferences to disk on quit or on Save.
        /// </summary>
        private static void Set(string key, object value)
        {
            values[key] = value;
            Save();
        }

        public static void Save()
        {
            if (filePath == null) return;
            File.WriteAllLines(filePath, values.Select(p =>
                $"{Uri.EscapeDataString(p.Key)}\t{(p.Value is int ? "i" : p.Value is float ? "f" : "s")}\t" +
                Uri.EscapeDataString(Convert.ToString(p.Value, System.Globalization.CultureInfo.InvariantCulture))));
        }
    }

    public static class Application
    {
        public static string version { get; set; } = "1.0";
        public static bool isPlaying => true;
        public static int targetFrameRate { get; set; } = -1;
        public static bool IsQuitting { get; private set; }
        public static readonly List<string> OpenedURLs = new List<string>();

        /// <summary>
        /// The address is only recorded and printed, whereas Unity opens it.
        /// </summary>
        public static void OpenURL(string url)
        {
            OpenedURLs.Add(url);
            Console.WriteLine("OpenURL: " + url);
        }

        /// <summary>
        /// This only sets IsQuitting and prints, and execution goes on; a Unity player exits.
        /// </summary>
        public static void Quit()
        {
            IsQuitting = true;
            Console.WriteLine("Application.Quit");
        }
    }

    public class ScriptableObject : Object
    {
        public static T CreateInstance<T>() where T : ScriptableObject => (T)Activator.CreateInstance(typeof(T), true);
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class SerializeField : Attribute { }

    public class YieldInstruction { }

    public abstract class CustomYieldInstruction : YieldInstruction
    {
        public abstract bool keepWaiting { get; }
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) => this.seconds = seconds;
    }

    public sealed class WaitUntil : YieldInstruction
    {
        internal readonly Func<bool> predicate;
        public WaitUntil(Func<bool> predicate) => this.predicate = predicate;
    }

    public class AsyncOperation : YieldInstruction
    {
        public bool isDone { get; protected internal set; }
    }
}

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        internal static string ActiveName = "Game";

        public Scene(string name, bool isLoaded)
        {
            this.name = name;
            this.isLoaded = isLoaded;
        }

        public string name { get; }
        public bool isLoaded { get; }
    }
}
