// Stand-in for Unity's UnityEngine.Terrain and TerrainData (plain: a height field over the terrain's area, flat at 0 until a
// height map is set with TerrainData.SetHeights or heightRows; nothing is drawn).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class TerrainData : Object
    {
        private float[,] heights = new float[1, 1];

        /// <summary>Width (x), height range (y) and length (z) of the terrain in world units.</summary>
        public Vector3 size { get; set; } = new Vector3(1000f, 600f, 1000f);

        /// <summary>Host-facing: the height map a terrain asset holds, as rows [z][x] of normalized (0..1) heights.</summary>
        public float[][] heightRows
        {
            set
            {
                var map = new float[value.Length, value[0].Length];
                for (int z = 0; z < value.Length; z++)
                    for (int x = 0; x < value[z].Length; x++) map[z, x] = value[z][x];
                SetHeights(0, 0, map);
            }
        }

        /// <summary>Sets normalized (0..1) heights, indexed [z, x], starting at sample (xBase, yBase); the map grows to fit.</summary>
        public void SetHeights(int xBase, int yBase, float[,] values)
        {
            int rows = Math.Max(heights.GetLength(0), yBase + values.GetLength(0));
            int cols = Math.Max(heights.GetLength(1), xBase + values.GetLength(1));
            int n = Math.Max(rows, cols);
            if (n != heights.GetLength(0) || n != heights.GetLength(1))
            {
                var grown = new float[n, n];
                for (int z = 0; z < heights.GetLength(0); z++)
                    for (int x = 0; x < heights.GetLength(1); x++) grown[z, x] = heights[z, x];
                heights = grown;
            }
            for (int z = 0; z < values.GetLength(0); z++)
                for (int x = 0; x < values.GetLength(1); x++) heights[yBase + z, xBase + x] = values[z, x];
        }

        /// <summary>Height in world units at normalized coordinates (0..1) across the terrain, interpolated between samples.</summary>
        public float GetInterpolatedHeight(float x, float y)
        {
            int n = heights.GetLength(0);
            if (n < 2) return heights[0, 0] * size.y;
            float fx = Mathf.Clamp01(x) * (n - 1), fz = Mathf.Clamp01(y) * (n - 1);
            int x0 = (int)Math.Floor(fx), z0 = (int)Math.Floor(fz);
            int x1 = Math.Min(x0 + 1, n - 1), z1 = Math.Min(z0 + 1, n - 1);
            float tx = fx - x0, tz = fz - z0;
            float a = heights[z0, x0] + (heights[z0, x1] - heights[z0, x0]) * tx;
            float b = heights[z1, x0] + (heights[z1, x1] - heights[z1, x0]) * tx;
            return (a + (b - a) * tz) * size.y;
        }
    }

    public class Terrain : Behaviour
    {
        private static readonly List<Terrain> all = new List<Terrain>();

        public Terrain()
        {
            all.Add(this);
        }

        public TerrainData terrainData { get; set; }

        /// <summary>The enabled terrains on active scene objects.</summary>
        public static Terrain[] activeTerrains => MiscRegistry.Live(all).FindAll(t => t.enabled).ToArray();

        /// <summary>Height of the ground at a world position, relative to the terrain's own position (as the engine reports it).</summary>
        public float SampleHeight(Vector3 worldPosition)
        {
            var data = terrainData;
            if (data == null) return 0f;
            var origin = transform.position;
            var size = data.size;
            float u = size.x != 0f ? (worldPosition.x - origin.x) / size.x : 0f;
            float v = size.z != 0f ? (worldPosition.z - origin.z) / size.z : 0f;
            return data.GetInterpolatedHeight(u, v);
        }
    }
}
