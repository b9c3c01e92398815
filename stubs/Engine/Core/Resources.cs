// Stand-in for Unity's Resources: objects the host registered under a path (prefabs it built), ScriptableObjects and
// TextAssets read from data files under Resources/ beside the program, and blank placeholders for art that isn't there.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.Json;

namespace UnityEngine
{
    public static class Resources
    {
        private static readonly Dictionary<string, Object> registered = new Dictionary<string, Object>();
        private static readonly Dictionary<string, Object> loaded = new Dictionary<string, Object>();
        private static readonly string[] artTypes = { "Sprite", "Texture", "Texture2D", "AudioClip", "Material", "Mesh", "RuntimeAnimatorController", "AnimationClip", "Shader" };

        public static string Folder { get; set; } = Path.Combine(AppContext.BaseDirectory, "Resources");

        public static void Register(string path, Object obj) => registered[path] = obj;

        public static T Load<T>(string path) where T : Object => (T)Load(path, typeof(T));

        /// <summary>
        /// For an art type the result is a blank new instance whether or not a file is at the path,
        /// so a missing sprite or clip never gives null; Unity's Resources.Load loads the file's
        /// content and gives null for a path with nothing there.
        /// </summary>
        public static Object Load(string path, Type type)
        {
            if (registered.TryGetValue(path, out var obj)) return Convert(obj, type);
            if (loaded.TryGetValue(path + "|" + type.Name, out obj)) return obj;
            string file = FindFile(path);
            if (file != null && typeof(ScriptableObject).IsAssignableFrom(type))
            {
                // Kept before its fields are read, so assets that refer to each other (or to themselves) get the one copy.
                obj = loaded[path + "|" + type.Name] = (Object)Activator.CreateInstance(type, true);
                obj.name = Path.GetFileName(path);
                using var doc = JsonDocument.Parse(File.ReadAllText(file));
                Fill(obj, doc.RootElement);
            }
            else if (file != null && type.IsAssignableFrom(typeof(TextAsset)))
                obj = new TextAsset(File.ReadAllText(file));
            else if (artTypes.Contains(type.Name)) // an image loaded as a Texture is a Texture2D, as the engine's is
                obj = (Object)Activator.CreateInstance(type == typeof(Texture) ? typeof(Texture2D) : type, true);
            if (obj != null)
            {
                obj.name = Path.GetFileName(path);
                loaded[path + "|" + type.Name] = obj;
            }
            return obj;
        }

        public static T[] LoadAll<T>(string path) where T : Object
        {
            string prefix = path.TrimEnd('/');
            var result = registered.Where(p => p.Key.StartsWith(prefix)).Select(p => Convert(p.Value, typeof(T))).OfType<T>().ToList();
            string dir = Path.Combine(Folder, prefix);
            if (Directory.Exists(dir))
                foreach (var file in Directory.GetFiles(dir).OrderBy(f => f, StringComparer.Ordinal))
                    if (Load(Path.Combine(prefix, Path.GetFileNameWithoutExtension(file)).Replace('\\', '/'), typeof(T)) is T t && !result.Contains(t))
                        result.Add(t);
            return result.ToArray();
        }

        private static Object Convert(Object obj, Type type)
        {
            if (type.IsInstanceOfType(obj)) return obj;
            if (obj is GameObject go && typeof(Component).IsAssignableFrom(type)) return go.GetComponent(type);
            return null;
        }

        private static string FindFile(string path)
        {
            string dir = Path.GetDirectoryName(Path.Combine(Folder, path));
            if (!Directory.Exists(dir)) return null;
            return Directory.GetFiles(dir, Path.GetFileName(path) + ".*").FirstOrDefault();
        }

        /// <summary>
        /// Sets every instance field whose name the JSON holds, private fields without
        /// SerializeField and NonSerialized fields included, whereas Unity fills only the fields it
        /// serializes.
        /// </summary>
        private static void Fill(object target, JsonElement json)
        {
            for (var t = target.GetType(); t != null && t != typeof(Object) && t != typeof(object); t = t.BaseType)
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (json.TryGetProperty(f.Name, out var value))
                        f.SetValue(target, Read(value, f.FieldType));
        }

        private static object Read(JsonElement json, Type type)
        {
            if (json.ValueKind == JsonValueKind.Null) return null;
            if (type == typeof(string)) return json.GetString();
            if (type == typeof(bool)) return json.GetBoolean();
            if (type.IsEnum) return json.ValueKind == JsonValueKind.String ? Enum.Parse(type, json.GetString()) : Enum.ToObject(type, json.GetInt64());
            if (type.IsPrimitive) return System.Convert.ChangeType(json.GetDouble(), type, CultureInfo.InvariantCulture);
            if (typeof(Object).IsAssignableFrom(type)) return Load(json.GetString(), type);
            if (type.IsArray)
            {
                var items = json.EnumerateArray().Select(e => Read(e, type.GetElementType())).ToArray();
                var array = Array.CreateInstance(type.GetElementType(), items.Length);
                Array.Copy(items, array, items.Length);
                return array;
            }
            if (typeof(IList).IsAssignableFrom(type))
            {
                var list = (IList)Activator.CreateInstance(type);
                foreach (var e in json.EnumerateArray()) list.Add(Read(e, type.GetGenericArguments()[0]));
                return list;
            }
            object value = Activator.CreateInstance(type, true);
            Fill(value, json);
            return value;
        }
    }
}
