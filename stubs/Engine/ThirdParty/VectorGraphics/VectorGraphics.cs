// Stand-in for Unity's Vector Graphics package (Unity.VectorGraphics): SVGParser, Scene, VectorUtils and SVGImage (plain, for running the game's scripts outside the engine).
// ImportSVG reads the SVG with System.Xml: its size (width/height/viewBox) and its rect and path elements
// (one Shape each, groups kept as child nodes; transforms, strokes and styles are not read). A path's
// curves and arcs are taken as straight lines to their end points. TessellateScene turns each shape into
// a Geometry (a rect into two triangles, a path into a triangle fan per sub-path), and BuildSprite makes a
// Sprite the size of the geometry's bounds. Nothing is rasterised.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Xml;
using UnityEngine;
using UnityEngine.UI;

namespace Unity.VectorGraphics
{
    public class Shape
    {
        // Closed outlines in SVG coordinates.
        internal readonly List<Vector2[]> contours = new List<Vector2[]>();
    }

    public class SceneNode
    {
        public List<SceneNode> Children { get; set; } = new List<SceneNode>();
        public List<Shape> Shapes { get; set; } = new List<Shape>();
    }

    public class Scene
    {
        public SceneNode Root { get; set; } = new SceneNode();
    }

    public struct SceneInfo
    {
        internal SceneInfo(Scene scene, Rect sceneViewport)
        {
            Scene = scene;
            SceneViewport = sceneViewport;
        }

        public Scene Scene { get; }

        // The viewBox when there is one, otherwise (0, 0, width, height).
        public Rect SceneViewport { get; }
    }

    public static class SVGParser
    {
        public static SceneInfo ImportSVG(TextReader textReader)
        {
            var settings = new XmlReaderSettings { DtdProcessing = DtdProcessing.Ignore, XmlResolver = null };
            var document = new XmlDocument();
            using (var reader = XmlReader.Create(textReader, settings))
                document.Load(reader);
            XmlElement svg = document.DocumentElement;
            if (svg == null || svg.LocalName != "svg")
                throw new FormatException("Document doesn't have a root svg element");

            float width = Number(svg.GetAttribute("width"));
            float height = Number(svg.GetAttribute("height"));
            Rect viewport = new Rect(0, 0, width, height);
            float[] viewBox = Numbers(svg.GetAttribute("viewBox"));
            if (viewBox.Length == 4)
                viewport = new Rect(viewBox[0], viewBox[1], viewBox[2], viewBox[3]);

            var scene = new Scene();
            ReadChildren(svg, scene.Root);
            return new SceneInfo(scene, viewport);
        }

        private static void ReadChildren(XmlElement element, SceneNode node)
        {
            foreach (XmlNode child in element.ChildNodes)
            {
                var e = child as XmlElement;
                if (e == null)
                    continue;
                // Only groups, rect and path elements are read here. Circle, ellipse, line,
                // polyline, polygon and any other element are skipped, while the package turns the
                // basic shapes into shapes too.
                switch (e.LocalName)
                {
                    case "g":
                    case "svg":
                    case "a":
                        var group = new SceneNode();
                        ReadChildren(e, group);
                        node.Children.Add(group);
                        break;
                    case "rect":
                        node.Shapes.Add(ReadRect(e));
                        break;
                    case "path":
                        node.Shapes.Add(ReadPath(e.GetAttribute("d")));
                        break;
                }
            }
        }

        /// <summary>
        /// rx and ry are not read, so a rounded rect comes out with square corners here, unlike the
        /// package, which rounds them.
        /// </summary>
        private static Shape ReadRect(XmlElement e)
        {
            float x = Number(e.GetAttribute("x"));
            float y = Number(e.GetAttribute("y"));
            float w = Number(e.GetAttribute("width"));
            float h = Number(e.GetAttribute("height"));
            var shape = new Shape();
            shape.contours.Add(new[]
            {
                new Vector2(x, y), new Vector2(x + w, y), new Vector2(x + w, y + h), new Vector2(x, y + h)
            });
            return shape;
        }

        private static Shape ReadPath(string d)
        {
            var shape = new Shape();
            var points = new List<Vector2>();
            var start = new Vector2(0, 0);
            var current = new Vector2(0, 0);
            var tokens = new PathTokens(d ?? "");
            char command = 'M';

            void Close()
            {
                if (points.Count >= 3)
                    shape.contours.Add(points.ToArray());
                points.Clear();
            }

            while (tokens.More())
            {
                if (tokens.NextIsCommand())
                    command = tokens.Command();
                bool relative = char.IsLower(command);
                Vector2 origin = relative ? current : new Vector2(0, 0);
                switch (char.ToUpperInvariant(command))
                {
                    case 'M':
                        Close();
                        current = origin + tokens.Point();
                        start = current;
                        points.Add(current);
                        // Further pairs after a moveto are linetos.
                        command = relative ? 'l' : 'L';
                        break;
                    case 'L':
                    case 'T':
                        current = origin + tokens.Point();
                        points.Add(current);
                        break;
                    case 'H':
                        current = new Vector2((relative ? current.x : 0) + tokens.Number(), current.y);
                        points.Add(current);
                        break;
                    case 'V':
                        current = new Vector2(current.x, (relative ? current.y : 0) + tokens.Number());
                        points.Add(current);
                        break;
                    case 'C':
                        tokens.Point();
                        tokens.Point();
                        current = origin + tokens.Point();
                        points.Add(current);
                        break;
                    case 'S':
                    case 'Q':
                        tokens.Point();
                        current = origin + tokens.Point();
                        points.Add(current);
                        break;
                    case 'A':
                        tokens.Number();
                        tokens.Number();
                        tokens.Number();
                        tokens.Number();
                        tokens.Number();
                        current = origin + tokens.Point();
                        points.Add(current);
                        break;
                    case 'Z':
                        Close();
                        current = start;
                        // A new sub-path after Z without M starts at the closed one's start.
                        if (tokens.More() && !tokens.NextIsCommand())
                            throw new FormatException("Numbers after a closepath in path data");
                        break;
                    default:
                        throw new FormatException("Unknown path command '" + command + "'");
                }
            }
            Close();
            return shape;
        }

        // Leading number of an attribute such as "200", "200px" or "12.5"; 0 when absent.
        internal static float Number(string text)
        {
            // Units are dropped rather than converted, so "10mm" or "2in" reads as 10 or 2. The
            // package converts such units to pixels using its dpi setting.
            if (string.IsNullOrEmpty(text))
                return 0f;
            int end = 0;
            while (end < text.Length && (char.IsDigit(text[end]) || text[end] == '.' || text[end] == '-' ||
                                         text[end] == '+' || text[end] == 'e' || text[end] == 'E'))
                end++;
            float value;
            return float.TryParse(text.Substring(0, end), NumberStyles.Float, CultureInfo.InvariantCulture, out value)
                ? value
                : 0f;
        }

        private static float[] Numbers(string text)
        {
            if (string.IsNullOrEmpty(text))
                return new float[0];
            var parts = text.Split(new[] { ' ', ',', '\t', '\n', '\r' }, StringSplitOptions.RemoveEmptyEntries);
            var values = new float[parts.Length];
            for (int i = 0; i < parts.Length; i++)
                values[i] = Number(parts[i]);
            return values;
        }

        private sealed class PathTokens
        {
            private readonly string d;
            private int i;

            internal PathTokens(string d)
            {
                this.d = d;
            }

            private void SkipSeparators()
            {
                while (i < d.Length && (char.IsWhiteSpace(d[i]) || d[i] == ','))
                    i++;
            }

            internal bool More()
            {
                SkipSeparators();
                return i < d.Length;
            }

            internal bool NextIsCommand()
            {
                SkipSeparators();
                return i < d.Length && char.IsLetter(d[i]) && d[i] != 'e' && d[i] != 'E';
            }

            internal char Command()
            {
                SkipSeparators();
                return d[i++];
            }

            internal float Number()
            {
                SkipSeparators();
                int begin = i;
                if (i < d.Length && (d[i] == '-' || d[i] == '+'))
                    i++;
                bool dot = false;
                while (i < d.Length)
                {
                    char c = d[i];
                    if (char.IsDigit(c))
                        i++;
                    else if (c == '.' && !dot)
                    {
                        dot = true;
                        i++;
                    }
                    else if ((c == 'e' || c == 'E') && i + 1 < d.Length)
                    {
                        i++;
                        if (d[i] == '-' || d[i] == '+')
                            i++;
                    }
                    else
                        break;
                }
                float value;
                if (!float.TryParse(d.Substring(begin, i - begin), NumberStyles.Float, CultureInfo.InvariantCulture,
                        out value))
                    throw new FormatException("Bad number in path data at " + begin);
                return value;
            }

            internal Vector2 Point()
            {
                float x = Number();
                float y = Number();
                return new Vector2(x, y);
            }
        }
    }

    public static class VectorUtils
    {
        /// <summary>
        /// Only Center and Custom exist here, while the package's Alignment also has corner,
        /// edge-centre and SVGOrigin values.
        /// </summary>
        public enum Alignment
        {
            Center,
            Custom
        }

        public struct TessellationOptions
        {
            public float StepDistance { get; set; }
            public float SamplingStepSize { get; set; }
            public float MaxCordDeviation { get; set; }
            public float MaxTanAngleDeviation { get; set; }
        }

        public class Geometry
        {
            public Vector2[] Vertices;
            public UInt16[] Indices;
            public Color Color;
        }

        // One Geometry per shape, in document order. The options are accepted; outlines are already straight lines.
        public static List<Geometry> TessellateScene(Scene scene, TessellationOptions tessellationOptions)
        {
            var geometries = new List<Geometry>();
            if (scene != null && scene.Root != null)
                Tessellate(scene.Root, geometries);
            return geometries;
        }

        private static void Tessellate(SceneNode node, List<Geometry> geometries)
        {
            foreach (var shape in node.Shapes)
            {
                var vertices = new List<Vector2>();
                var indices = new List<UInt16>();
                foreach (var contour in shape.contours)
                {
                    int first = vertices.Count;
                    vertices.AddRange(contour);
                    // Each contour becomes a fan from its first point, so a four-point rect gives
                    // indices 0,1,2 and 0,2,3. The package's tessellator instead fills the outline
                    // by the SVG fill rule.
                    for (int k = 1; k + 1 < contour.Length; k++)
                    {
                        indices.Add((UInt16)first);
                        indices.Add((UInt16)(first + k));
                        indices.Add((UInt16)(first + k + 1));
                    }
                }
                // Every geometry is black here, whatever the shape's fill, unlike the package,
                // which colours it from the fill. A shape with no contour of three or more points
                // adds no geometry.
                if (vertices.Count > 0)
                    geometries.Add(new Geometry
                    {
                        Vertices = vertices.ToArray(),
                        Indices = indices.ToArray(),
                        Color = Color.black
                    });
            }
            foreach (var child in node.Children)
                Tessellate(child, geometries);
        }

        // A Sprite over the bounds of all vertices (one pixel per SVG unit); null when there are none.
        public static Sprite BuildSprite(List<Geometry> geoms, float svgPixelsPerUnit, Alignment alignment,
            Vector2 customPivot, UInt16 gradientResolution, bool flipYAxis = false)
        {
            // gradientResolution and flipYAxis are ignored here, while the package uses flipYAxis
            // to flip the geometry vertically.
            if (geoms == null)
                return null;
            float minX = float.MaxValue, minY = float.MaxValue, maxX = float.MinValue, maxY = float.MinValue;
            foreach (var geometry in geoms)
            {
                if (geometry?.Vertices == null)
                    continue;
                foreach (var v in geometry.Vertices)
                {
                    minX = Math.Min(minX, v.x);
                    minY = Math.Min(minY, v.y);
                    maxX = Math.Max(maxX, v.x);
                    maxY = Math.Max(maxY, v.y);
                }
            }
            if (minX > maxX)
                return null;
            int width = Math.Max(1, (int)Math.Ceiling(maxX - minX));
            int height = Math.Max(1, (int)Math.Ceiling(maxY - minY));
            var texture = new Texture2D(width, height);
            Vector2 pivot = alignment == Alignment.Custom ? customPivot : new Vector2(0.5f, 0.5f);
            Sprite sprite = Sprite.Create(texture, new Rect(0, 0, width, height), pivot, svgPixelsPerUnit);
            sprite.name = "SVG";
            return sprite;
        }
    }

    // An Image-like UI graphic that shows a sprite built from an SVG.
    public class SVGImage : MaskableGraphic
    {
        private Sprite m_Sprite;

        /// <summary>
        /// The sprite is only stored here and no mesh is built from it, while the package's
        /// SVGImage draws the sprite's geometry.
        /// </summary>
        public Sprite sprite
        {
            get => m_Sprite;
            set => m_Sprite = value;
        }
    }
}
