// Stand-in for Unity's art asset types: UnityEngine.Shader, Material, Texture, Texture2D, Sprite and TextAsset (plain objects
// that keep what the game's scripts set; nothing is drawn). Each has a public parameterless constructor for blank placeholders.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Shader : Object
    {
        private static readonly Dictionary<string, int> ids = new Dictionary<string, int>();
        private static readonly Dictionary<int, Vector4> globalVectors = new Dictionary<int, Vector4>();

        /// <summary>A stable id per property name (the same name always gives the same id).</summary>
        public static int PropertyToID(string name)
        {
            name ??= "";
            if (!ids.TryGetValue(name, out int id))
            {
                id = ids.Count + 1;
                ids[name] = id;
            }
            return id;
        }

        public static void SetGlobalVector(string name, Vector4 value) => SetGlobalVector(PropertyToID(name), value);

        public static void SetGlobalVector(int nameID, Vector4 value) => globalVectors[nameID] = value;

        public static Vector4 GetGlobalVector(string name) => GetGlobalVector(PropertyToID(name));

        public static Vector4 GetGlobalVector(int nameID) => globalVectors.TryGetValue(nameID, out var v) ? v : default;
    }

    public class Material : Object
    {
        /// <summary>
        /// color and mainTexture always use "_Color" and "_MainTex" here, while the engine first
        /// takes a property the shader marks [MainColor] or [MainTexture] and only then falls back
        /// to these names.
        /// </summary>
        private static readonly int ColorId = Shader.PropertyToID("_Color");
        private static readonly int MainTexId = Shader.PropertyToID("_MainTex");

        private readonly Dictionary<int, object> properties = new Dictionary<int, object>();

        public Material() { }

        public Material(Shader shader)
        {
            this.shader = shader;
            name = shader != null ? shader.name : "";
        }

        /// <summary>A copy of another material, with its own property values.</summary>
        public Material(Material source)
        {
            if (source is null) return;
            name = source.name;
            shader = source.shader;
            foreach (var p in source.properties) properties[p.Key] = p.Value;
            mainTextureOffset = source.mainTextureOffset;
            mainTextureScale = source.mainTextureScale;
        }

        public Shader shader { get; set; }
        public Vector2 mainTextureOffset { get; set; }
        public Vector2 mainTextureScale { get; set; } = new Vector2(1f, 1f);

        public Color color
        {
            get => GetColor(ColorId);
            set => SetColor(ColorId, value);
        }

        public Texture mainTexture
        {
            get => GetTexture(MainTexId);
            set => SetTexture(MainTexId, value);
        }

        public void SetColor(string name, Color value) => SetColor(Shader.PropertyToID(name), value);
        public void SetColor(int nameID, Color value) => properties[nameID] = value;
        public Color GetColor(string name) => GetColor(Shader.PropertyToID(name));
        public Color GetColor(int nameID) => properties.TryGetValue(nameID, out var v) && v is Color c ? c : Color.white;

        public void SetFloat(string name, float value) => SetFloat(Shader.PropertyToID(name), value);
        public void SetFloat(int nameID, float value) => properties[nameID] = value;
        public float GetFloat(string name) => GetFloat(Shader.PropertyToID(name));
        public float GetFloat(int nameID) => properties.TryGetValue(nameID, out var v) && v is float f ? f : 0f;

        public void SetTexture(string name, Texture value) => SetTexture(Shader.PropertyToID(name), value);
        public void SetTexture(int nameID, Texture value) => properties[nameID] = value;
        public Texture GetTexture(string name) => GetTexture(Shader.PropertyToID(name));
        public Texture GetTexture(int nameID) => properties.TryGetValue(nameID, out var v) ? v as Texture : null;
    }

    public class Texture : Object
    {
        /// <summary>
        /// Sizes start at 64 by 64 unless set; the engine's textures report the size of their pixel
        /// data.
        /// </summary>
        public virtual int width { get; set; } = 64;
        public virtual int height { get; set; } = 64;
    }

    public class Texture2D : Texture
    {
        public Texture2D() { }

        public Texture2D(int width, int height)
        {
            this.width = width;
            this.height = height;
        }
    }

    public class Sprite : Object
    {
        public Texture2D texture { get; private set; }
        public Rect rect { get; private set; }
        /// <summary>Pivot in pixels from the rect's corner, as the engine reports it.</summary>
        public Vector2 pivot { get; private set; }
        public float pixelsPerUnit { get; private set; } = 100f;

        /// <summary>A sprite over part of a texture; pivot is given as a fraction of the rect (0..1).</summary>
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) => Create(texture, rect, pivot, 100f);

        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit) => new Sprite
        {
            name = texture != null ? texture.name : "",
            texture = texture,
            rect = rect,
            pivot = new Vector2(pivot.x * rect.width, pivot.y * rect.height),
            pixelsPerUnit = pixelsPerUnit
        };
    }

    public class TextAsset : Object
    {
        private readonly string m_Text = "";

        public TextAsset() { }

        public TextAsset(string text)
        {
            m_Text = text ?? "";
        }

        public string text => m_Text;

        public override string ToString() => m_Text;
    }
}
