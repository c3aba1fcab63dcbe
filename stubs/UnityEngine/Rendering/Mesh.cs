// Stand-in for UnityEngine.Mesh, MeshFilter and MeshTopology (Unity engine): a mesh keeps its vertex data,
// indices and bounds; a MeshFilter holds the mesh its MeshRenderer draws (nothing is drawn).
using System;

namespace UnityEngine
{
	/// <summary>How the indices of a sub mesh make up primitives.</summary>
	public enum MeshTopology
	{
		Triangles = 0,
		Quads = 2,
		Lines = 3,
		LineStrip = 4,
		Points = 5,
	}

	/// <summary>Vertex positions, colors, uvs and the indices that join them.</summary>
	public sealed class Mesh : Object
	{
		Vector3[] m_vertices = new Vector3[0];
		Color[] m_colors = new Color[0];
		Vector2[] m_uv = new Vector2[0];
		int[] m_indices = new int[0];
		MeshTopology m_topology = MeshTopology.Triangles;
		Bounds m_bounds;

		public Mesh()
		{
		}

		/// <summary>A copy of another mesh (MeshFilter.mesh makes one from the shared mesh).</summary>
		internal Mesh(Mesh source)
		{
			name = source.name + " Instance";
			m_vertices = (Vector3[])source.m_vertices.Clone();
			m_colors = (Color[])source.m_colors.Clone();
			m_uv = (Vector2[])source.m_uv.Clone();
			m_indices = (int[])source.m_indices.Clone();
			m_topology = source.m_topology;
			m_bounds = source.m_bounds;
		}

		/// <summary>Vertex positions (a copy, as in Unity: assign the array back after changing it).</summary>
		public Vector3[] vertices
		{
			get { return (Vector3[])m_vertices.Clone(); }
			set { m_vertices = value != null ? (Vector3[])value.Clone() : new Vector3[0]; }
		}

		public Color[] colors
		{
			get { return (Color[])m_colors.Clone(); }
			set { m_colors = value != null ? (Color[])value.Clone() : new Color[0]; }
		}

		public Vector2[] uv
		{
			get { return (Vector2[])m_uv.Clone(); }
			set { m_uv = value != null ? (Vector2[])value.Clone() : new Vector2[0]; }
		}

		/// <summary>Triangle indices; assigning them recalculates the bounds, as in Unity.</summary>
		public int[] triangles
		{
			get { return m_topology == MeshTopology.Triangles ? (int[])m_indices.Clone() : new int[0]; }
			set
			{
				SetIndices(value, MeshTopology.Triangles, 0);
			}
		}

		/// <summary>Sets the indices of the (single) sub mesh and how they join, and recalculates the bounds.</summary>
		public void SetIndices(int[] indices, MeshTopology topology, int submesh)
		{
			if (submesh != 0)
			{
				throw new ArgumentOutOfRangeException("submesh", "This mesh has one sub mesh.");
			}
			foreach (int index in indices)
			{
				if (index < 0 || index >= m_vertices.Length)
				{
					throw new ArgumentException("Index " + index + " is out of the " + m_vertices.Length + " vertices.");
				}
			}
			m_indices = (int[])indices.Clone();
			m_topology = topology;
			RecalculateBounds();
		}

		/// <summary>Removes all vertex data and indices.</summary>
		public void Clear()
		{
			m_vertices = new Vector3[0];
			m_colors = new Color[0];
			m_uv = new Vector2[0];
			m_indices = new int[0];
			m_topology = MeshTopology.Triangles;
			m_bounds = new Bounds();
		}

		/// <summary>Sets the bounds to the box around the vertices.</summary>
		public void RecalculateBounds()
		{
			if (m_vertices.Length == 0)
			{
				m_bounds = new Bounds();
				return;
			}
			Bounds b = new Bounds(m_vertices[0], Vector3.zero);
			for (int i = 1; i < m_vertices.Length; i++)
			{
				b.Encapsulate(m_vertices[i]);
			}
			m_bounds = b;
		}

		/// <summary>The box around the vertices, in the mesh's space.</summary>
		public Bounds bounds
		{
			get { return m_bounds; }
			set { m_bounds = value; }
		}
	}

	/// <summary>Holds the mesh that the MeshRenderer beside it draws.</summary>
	public sealed class MeshFilter : Component
	{
		Mesh m_sharedMesh;
		bool m_ownMesh;

		public Mesh sharedMesh
		{
			get { return m_sharedMesh; }
			set
			{
				m_sharedMesh = value;
				m_ownMesh = false;
			}
		}

		/// <summary>This filter's own mesh: on first use, a copy of the shared mesh (as in Unity).</summary>
		public Mesh mesh
		{
			get
			{
				if (!m_ownMesh)
				{
					m_sharedMesh = m_sharedMesh != null ? new Mesh(m_sharedMesh) : new Mesh();
					m_ownMesh = true;
				}
				return m_sharedMesh;
			}
			set
			{
				m_sharedMesh = value;
				m_ownMesh = true;
			}
		}

		internal override void ResetRuntimeState(GameObject owner)
		{
			base.ResetRuntimeState(owner);
			m_ownMesh = false;
		}
	}
}
