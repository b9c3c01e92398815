/*
 * Builds a Unity Mesh from a packet. The packet holds five counts, then vertex, index, normal, UV
 * and colour data as ints in that order. Every value except the indices is stored in thousandths.
 */
using UnityEngine;
using System.Collections.Generic;

class RSDatLoader
{
	public Mesh loadModel(Packet p)
    {
		// Counts are of ints, not elements: 9 gives three vertices, while 10 steps k through 0, 3,
		// 6 and 9, reading 12 ints for four vertices.
		int vertex_int_count = p.readInt();
		int triangle_index_count = p.readInt();
		int normal_int_count = p.readInt();
		int uv_int_count = p.readInt();
		int colour_int_count = p.readInt();

		List<Vector3> vertices = new List<Vector3>();
		List<int> triangles = new List<int>();
		List<Vector3> normals = new List<Vector3>();
		List<Vector2> uvs = new List<Vector2>();
		List<Color> colours = new List<Color>();

		int k = 0;
		for (; k < vertex_int_count; k += 3)
		{
			float x = p.readInt() / 1000f;
			float y = p.readInt() / 1000f;
			float z = p.readInt() / 1000f;
			vertices.Add(new Vector3(x, y, z));
		}

		k = 0;
		for (; k < triangle_index_count; k += 1)
		{
			triangles.Add(p.readInt());
		}

		k = 0;
		for (; k < normal_int_count; k += 3)
		{
			float x = p.readInt() / 1000f;
			float y = p.readInt() / 1000f;
			float z = p.readInt() / 1000f;
			normals.Add(new Vector3(x, y, z));
		}

		k = 0;
		for (; k < uv_int_count; k += 2)
		{
			float u = p.readInt() / 1000f;
			float v = p.readInt() / 1000f;
			uvs.Add(new Vector2(u, v));
		}

		k = 0;
		for (; k < colour_int_count; k += 3)
		{
			// A channel value of 1000 means full intensity, and alpha stays at Color's default of
			// 1.
			float r = p.readInt() / 1000f;
			float g = p.readInt() / 1000f;
			float b = p.readInt() / 1000f;
			colours.Add(new Color(r, g, b));
		}

		Mesh mesh = new Mesh();
		mesh.SetVertices(vertices);
		mesh.SetColors(colours);
		mesh.SetNormals(normals);
		mesh.SetUVs(0, uvs.ToArray());

		mesh.SetIndices(triangles.ToArray(), MeshTopology.Triangles, 0);

		return mesh;
    }
}
