// The host's scene reader: builds the objects that the engine would load from a scene or prefab, from a plain text layout.
//
// One object a line, children indented by two spaces under their parent (a line "<file" includes Scene/Parts/file there):
//   Name [-] [tag=T] [layer=N] [Component{field=value; field=value}] ...
// "-" makes the object inactive. A component is a type of the game or of the engine stand-in. Values: @Name (an object
// of the same layout, by name; a component of the field's type on it), $path (Resources.Load of the field's type),
// "text", numbers, true/false, enum names, [a, b] for arrays and lists, @Name.Component.Method for a UnityEvent (the
// inspector's listener), {field=value; ...} for a serializable class or plain object. Fields and properties, private ones as well,
// are set before Awake runs, the way the engine's loader sets serialized fields.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;

public static class SceneText
{
    private static readonly Assembly[] assemblies = { typeof(Client).Assembly, typeof(GameObject).Assembly };

    private static readonly List<(Component component, string assignments, Transform root)> pending = new List<(Component, string, Transform)>();

    /// <summary>Builds every top-level object of the layout and returns them in order; ApplyFields then sets the values.</summary>
    public static List<GameObject> Build(string text)
    {
        var roots = new List<GameObject>();
        var stack = new List<Transform>();
        foreach (var raw in Expand(text))
        {
            if (raw.Trim().Length == 0 || raw.TrimStart().StartsWith("#")) continue;
            int depth = (raw.Length - raw.TrimStart().Length) / 2;
            var tokens = Tokens(raw.Trim());
            var go = new GameObject(Unquote(tokens[0]));
            if (depth > 0) go.transform.SetParent(stack[depth - 1], false);
            else roots.Add(go);
            if (stack.Count > depth) stack.RemoveRange(depth, stack.Count - depth);
            stack.Add(go.transform);
            foreach (var token in tokens.Skip(1))
            {
                if (token == "-") go.SetActive(false);
                else if (token.StartsWith("tag=")) go.tag = token.Substring(4);
                else if (token.StartsWith("layer=")) go.layer = int.Parse(token.Substring(6));
                else
                {
                    int brace = token.IndexOf('{');
                    string typeName = brace < 0 ? token : token.Substring(0, brace);
                    var type = FindType(typeName);
                    var component = type == typeof(Transform) ? go.transform : go.AddComponent(type);
                    if (brace >= 0) pending.Add((component, token.Substring(brace + 1, token.Length - brace - 2), stack[0]));
                }
            }
            stack[depth] = go.transform; // a RectTransform component takes the Transform's place
        }
        return roots;
    }

    /// <summary>A line "&lt;file" stands for the layout in Scene/Parts/file, indented to that line's depth.</summary>
    private static IEnumerable<string> Expand(string text)
    {
        foreach (var line in text.Replace("\r", "").Split('\n'))
        {
            if (!line.TrimStart().StartsWith("<"))
            {
                yield return line;
                continue;
            }
            string indent = line.Substring(0, line.Length - line.TrimStart().Length);
            foreach (var part in Expand(File.ReadAllText(Path.Combine(GameHost.SceneFolder, "Parts", line.Trim().Substring(1)))))
                yield return indent + part;
        }
    }

    /// <summary>Sets the fields of everything built since the last call (after all layouts are built, so $paths resolve).</summary>
    public static void ApplyFields()
    {
        foreach (var (component, assignments, root) in pending)
            foreach (var assignment in Split(assignments, ';'))
            {
                int eq = assignment.IndexOf('=');
                Assign(component, assignment.Substring(0, eq).Trim(), assignment.Substring(eq + 1).Trim(), root);
            }
        pending.Clear();
    }

    public static Type FindType(string name) =>
        assemblies.SelectMany(a => a.GetTypes()).FirstOrDefault(t => t.Name == name || t.FullName == name)
        ?? throw new ArgumentException("No component type " + name);

    public static void Assign(object target, string member, string value, Transform root)
    {
        for (var t = target.GetType(); t != null; t = t.BaseType)
        {
            const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
            var field = t.GetField(member, flags);
            if (field != null)
            {
                field.SetValue(target, Parse(value, field.FieldType, root));
                return;
            }
            var property = t.GetProperty(member, flags);
            if (property != null)
            {
                (property.SetMethod ?? throw new ArgumentException(member + " is read-only")).Invoke(target, new[] { Parse(value, property.PropertyType, root) });
                return;
            }
        }
        throw new ArgumentException($"{target.GetType().Name} has no member {member}");
    }

    private static object Parse(string value, Type type, Transform root)
    {
        if (value == "null") return null;
        if (value.StartsWith("["))
        {
            var element = type.IsArray ? type.GetElementType() : type.GetGenericArguments()[0];
            var items = Split(value.Substring(1, value.Length - 2), ',').Select(v => Parse(v.Trim(), element, root)).ToList();
            if (type.IsArray)
            {
                var array = Array.CreateInstance(element, items.Count);
                for (int i = 0; i < items.Count; i++) array.SetValue(items[i], i);
                return array;
            }
            var list = (IList)Activator.CreateInstance(type);
            foreach (var item in items) list.Add(item);
            return list;
        }
        if (value.StartsWith("@") && typeof(UnityEngine.Events.UnityEvent).IsAssignableFrom(type))
        {
            var p = value.Substring(1).Split('.');
            var listener = (UnityEngine.Events.UnityEvent)Activator.CreateInstance(type);
            listener.AddListener((UnityEngine.Events.UnityAction)Delegate.CreateDelegate(typeof(UnityEngine.Events.UnityAction), Find(root, p[0]).GetComponent(FindType(p[1])), p[2]));
            return listener;
        }
        if (value.StartsWith("@"))
        {
            var go = Find(root, value.Substring(1)) ?? throw new ArgumentException("No object " + value);
            return type == typeof(GameObject) ? go : type == typeof(Transform) || type == typeof(RectTransform) ? go.transform : (object)go.GetComponent(type);
        }
        if (value.StartsWith("{"))
        {
            var nested = Activator.CreateInstance(type);
            foreach (var a in Split(value.Substring(1, value.Length - 2), ';').Where(a => a.Contains('=')))
                Assign(nested, a.Substring(0, a.IndexOf('=')).Trim(), a.Substring(a.IndexOf('=') + 1).Trim(), root);
            return nested;
        }
        if (value.StartsWith("$")) return Resources.Load(value.Substring(1), type);
        if (type == typeof(string)) return Unquote(value);
        if (type.IsEnum) return Enum.Parse(type, value);
        if (type == typeof(bool)) return bool.Parse(value);
        if (type == typeof(Vector3))
        {
            var p = value.Split(',').Select(v => float.Parse(v, CultureInfo.InvariantCulture)).ToArray();
            return new Vector3(p[0], p[1], p[2]);
        }
        if (type == typeof(Color))
        {
            var p = value.Split(',').Select(v => float.Parse(v, CultureInfo.InvariantCulture)).ToArray();
            return new Color(p[0], p[1], p[2], p.Length > 3 ? p[3] : 1);
        }
        if (type.GetConstructor(new[] { typeof(string) }) is var ctor && ctor != null) return ctor.Invoke(new object[] { Unquote(value) });
        return Convert.ChangeType(value, type, CultureInfo.InvariantCulture);
    }

    /// <summary>Finds an object by name in a tree, inactive ones included (depth first, the root first).</summary>
    public static GameObject Find(Transform root, string name)
    {
        if (root.gameObject.name == name) return root.gameObject;
        foreach (Transform child in root)
        {
            var found = Find(child, name);
            if (found != null) return found;
        }
        return null;
    }

    private static string Unquote(string s) => s.Length > 1 && s[0] == '"' && s[^1] == '"' ? s.Substring(1, s.Length - 2) : s;

    /// <summary>Splits on a separator outside quotes, brackets and braces.</summary>
    private static List<string> Split(string s, char separator)
    {
        var parts = new List<string>();
        int depth = 0, start = 0;
        bool quoted = false;
        for (int i = 0; i < s.Length; i++)
        {
            char c = s[i];
            if (c == '"') quoted = !quoted;
            else if (!quoted && (c == '[' || c == '{')) depth++;
            else if (!quoted && (c == ']' || c == '}')) depth--;
            else if (!quoted && depth == 0 && c == separator)
            {
                parts.Add(s.Substring(start, i - start));
                start = i + 1;
            }
        }
        if (start < s.Length) parts.Add(s.Substring(start));
        return parts.Where(p => p.Trim().Length > 0).ToList();
    }

    private static List<string> Tokens(string line) => Split(line, ' ').Select(t => t.Trim()).ToList();
}
