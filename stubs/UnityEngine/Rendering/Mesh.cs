// Stand-in for the Unity engine: Mesh, vertex data with real normals and bounds (nothing is drawn).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public sealed class Mesh : Object
	{
		Vector3[] m_Vertices = new Vector3[0];
		Vector3[] m_Normals = new Vector3[0];
		Vector2[] m_Uv = new Vector2[0];
		Color[] m_Colors = new Color[0];
		int[] m_Triangles = new int[0];
		BoneWeight[] m_BoneWeights = new BoneWeight[0];
		Matrix4x4[] m_Bindposes = new Matrix4x4[0];

		public Bounds bounds;
		public int subMeshCount = 1;

		public Mesh() { }

		internal Mesh Copy()
		{
			var m = (Mesh)MemberwiseClone();
			m.m_InstanceID = NextId();
			m.name = name + " Instance";
			return m;
		}

		public Vector3[] vertices { get { return (Vector3[])m_Vertices.Clone(); } set { m_Vertices = (Vector3[])value.Clone(); } }
		public Vector3[] normals { get { return (Vector3[])m_Normals.Clone(); } set { m_Normals = (Vector3[])value.Clone(); } }
		public Vector2[] uv { get { return (Vector2[])m_Uv.Clone(); } set { m_Uv = (Vector2[])value.Clone(); } }
		public Color[] colors { get { return (Color[])m_Colors.Clone(); } set { m_Colors = (Color[])value.Clone(); } }
		/// <summary>
		/// Assigning triangles here leaves bounds unchanged and checks no index, unlike Unity,
		/// which recalculates the bounds on this assignment and rejects indices outside the vertex
		/// array.
		/// </summary>
		public int[] triangles { get { return (int[])m_Triangles.Clone(); } set { m_Triangles = (int[])value.Clone(); } }
		public BoneWeight[] boneWeights { get { return (BoneWeight[])m_BoneWeights.Clone(); } set { m_BoneWeights = (BoneWeight[])value.Clone(); } }
		public Matrix4x4[] bindposes { get { return (Matrix4x4[])m_Bindposes.Clone(); } set { m_Bindposes = (Matrix4x4[])value.Clone(); } }
		public int vertexCount { get { return m_Vertices.Length; } }

		public void RecalculateBounds()
		{
			if (m_Vertices.Length == 0) {
				bounds = new Bounds(Vector3.zero, Vector3.zero);
				return;
			}
			Vector3 min = m_Vertices[0], max = m_Vertices[0];
			foreach (Vector3 v in m_Vertices) {
				min = Vector3.Min(min, v);
				max = Vector3.Max(max, v);
			}
			bounds = new Bounds((min + max) * 0.5f, max - min);
		}

		// Each vertex gets the normalised sum of the normals of the triangles using it.
		public void RecalculateNormals()
		{
			var n = new Vector3[m_Vertices.Length];
			for (int i = 0; i + 2 < m_Triangles.Length; i += 3) {
				int a = m_Triangles[i], b = m_Triangles[i + 1], c = m_Triangles[i + 2];
				Vector3 face = Vector3.Cross(m_Vertices[b] - m_Vertices[a], m_Vertices[c] - m_Vertices[a]).normalized;
				n[a] += face;
				n[b] += face;
				n[c] += face;
			}
			for (int i = 0; i < n.Length; i++)
				n[i] = n[i].normalized;
			m_Normals = n;
		}

		// Appends every mesh (moved by its matrix when useMatrices) into this one.
		public void CombineMeshes(CombineInstance[] combine, bool mergeSubMeshes, bool useMatrices)
		{
			var verts = new List<Vector3>();
			var norms = new List<Vector3>();
			var uvs = new List<Vector2>();
			var cols = new List<Color>();
			var tris = new List<int>();
			var weights = new List<BoneWeight>();
			foreach (CombineInstance ci in combine) {
				Mesh m = ci.mesh;
				int offset = verts.Count;
				foreach (Vector3 v in m.m_Vertices)
					verts.Add(useMatrices ? ci.transform.MultiplyPoint3x4(v) : v);
				for (int i = 0; i < m.m_Vertices.Length; i++) {
					norms.Add(i < m.m_Normals.Length ? (useMatrices ? ci.transform.MultiplyVector(m.m_Normals[i]).normalized : m.m_Normals[i]) : Vector3.zero);
					uvs.Add(i < m.m_Uv.Length ? m.m_Uv[i] : Vector2.zero);
					cols.Add(i < m.m_Colors.Length ? m.m_Colors[i] : Color.white);
					weights.Add(i < m.m_BoneWeights.Length ? m.m_BoneWeights[i] : new BoneWeight());
				}
				foreach (int t in m.m_Triangles)
					tris.Add(t + offset);
			}
			m_Vertices = verts.ToArray();
			m_Normals = norms.ToArray();
			m_Uv = uvs.ToArray();
			m_Colors = cols.ToArray();
			m_Triangles = tris.ToArray();
			m_BoneWeights = weights.ToArray();
			// With mergeSubMeshes false, Unity gives each instance its own submesh, but here all
			// triangles stay in one list and only this count changes.
			subMeshCount = mergeSubMeshes ? 1 : Math.Max(1, combine.Length);
			RecalculateBounds();
		}
	}
}
