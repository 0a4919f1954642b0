// Stand-in for Unity's Renderer and its kinds (MeshRenderer, SkinnedMeshRenderer, LineRenderer, TrailRenderer): plain holders of the state scripts set and read, nothing is drawn (plain C#, written for this project).
using System.Collections.Generic;

namespace UnityEngine
{
	public class Renderer : Component
	{
		[SerializeField] bool m_Enabled = true;
		[SerializeField] Material[] m_Materials = new Material[0];
		// Materials this renderer instanced itself (Unity's renderer.material copies the shared one on first access)
		readonly List<Material> m_Owned = new List<Material>();

		public bool enabled
		{
			get { return m_Enabled; }
			set { m_Enabled = value; }
		}

		public Material sharedMaterial
		{
			get { return m_Materials != null && m_Materials.Length > 0 ? m_Materials[0] : null; }
			set { SetFirst(value); }
		}

		// The first material, instanced for this renderer on first access (named "<name> (Instance)")
		public Material material
		{
			get
			{
				if (m_Materials == null || m_Materials.Length == 0)
				{
					return null;
				}
				return Own(0);
			}
			set { SetFirst(value); }
		}

		// Copies of the renderer's materials, each instanced for this renderer
		public Material[] materials
		{
			get
			{
				if (m_Materials == null)
				{
					return new Material[0];
				}
				Material[] r = new Material[m_Materials.Length];
				for (int i = 0; i < r.Length; i++)
				{
					r[i] = Own(i);
				}
				return r;
			}
			set { m_Materials = value != null ? (Material[])value.Clone() : new Material[0]; }
		}

		Material Own(int i)
		{
			Material m = m_Materials[i];
			if (m == null || m_Owned.Contains(m))
			{
				return m;
			}
			Material copy = new Material(m);
			copy.name = m.name + " (Instance)";
			m_Materials[i] = copy;
			m_Owned.Add(copy);
			return copy;
		}

		void SetFirst(Material value)
		{
			if (m_Materials == null || m_Materials.Length == 0)
			{
				m_Materials = new Material[1];
			}
			m_Materials[0] = value;
		}
	}

	public class MeshRenderer : Renderer
	{
	}

	public class SkinnedMeshRenderer : Renderer
	{
		// The mesh skinned by this renderer (Unity's sharedMesh), set from prefab data
		[SerializeField] Mesh m_Mesh = null;
		[SerializeField] Bounds m_LocalBounds = new Bounds(Vector3.zero, Vector3.one);

		public Bounds localBounds
		{
			get { return m_LocalBounds; }
			set { m_LocalBounds = value; }
		}

		// Writes the current pose into mesh: here the unskinned mesh's data
		public void BakeMesh(Mesh mesh)
		{
			if (mesh == null)
			{
				return;
			}
			mesh.CopyFrom(m_Mesh);
		}
	}

	public class LineRenderer : Renderer
	{
		[SerializeField] Vector3[] m_Positions = new Vector3[2];
		[SerializeField] Color m_StartColor = Color.white;
		[SerializeField] Color m_EndColor = Color.white;
		[SerializeField] float m_StartWidth = 1f;
		[SerializeField] float m_EndWidth = 1f;

		public void SetVertexCount(int count)
		{
			if (count < 0)
			{
				count = 0;
			}
			Vector3[] p = new Vector3[count];
			System.Array.Copy(m_Positions, p, System.Math.Min(count, m_Positions.Length));
			m_Positions = p;
		}

		public void SetPosition(int index, Vector3 position)
		{
			if (index < 0 || index >= m_Positions.Length)
			{
				Debug.LogError("LineRenderer.SetPosition index out of bounds!");
				return;
			}
			m_Positions[index] = position;
		}

		public void SetColors(Color start, Color end)
		{
			m_StartColor = start;
			m_EndColor = end;
		}

		public void SetWidth(float start, float end)
		{
			m_StartWidth = start;
			m_EndWidth = end;
		}
	}

	public class TrailRenderer : Renderer
	{
	}

	public class MeshFilter : Component
	{
		[SerializeField] Mesh m_Mesh;
		// The copy this filter made of its shared mesh (Unity's meshFilter.mesh instances it on first access)
		Mesh m_Instance;

		public Mesh sharedMesh
		{
			get { return m_Mesh; }
			set { m_Mesh = value; }
		}

		public Mesh mesh
		{
			get
			{
				if (m_Mesh != null && m_Mesh == m_Instance)
				{
					return m_Mesh;
				}
				Mesh copy = new Mesh();
				copy.CopyFrom(m_Mesh);
				copy.name = m_Mesh != null ? m_Mesh.name + " Instance" : "";
				m_Mesh = copy;
				m_Instance = copy;
				return copy;
			}
			set
			{
				m_Mesh = value;
				m_Instance = value;
			}
		}
	}

	public class Mesh : Object
	{
		Vector3[] m_Vertices = new Vector3[0];
		Vector3[] m_Normals = new Vector3[0];
		int[] m_Triangles = new int[0];

		// Arrays are copied in and out, as Unity's mesh properties do
		public Vector3[] vertices
		{
			get { return (Vector3[])m_Vertices.Clone(); }
			set { m_Vertices = value != null ? (Vector3[])value.Clone() : new Vector3[0]; }
		}

		public Vector3[] normals
		{
			get { return (Vector3[])m_Normals.Clone(); }
			set { m_Normals = value != null ? (Vector3[])value.Clone() : new Vector3[0]; }
		}

		public int[] triangles
		{
			get { return (int[])m_Triangles.Clone(); }
			// Indices are not checked against vertexCount here; Unity rejects out-of-range indices
			// with an error.
			set { m_Triangles = value != null ? (int[])value.Clone() : new int[0]; }
		}

		public int vertexCount
		{
			get { return m_Vertices.Length; }
		}

		internal void CopyFrom(Mesh source)
		{
			if (source == null)
			{
				m_Vertices = new Vector3[0];
				m_Normals = new Vector3[0];
				m_Triangles = new int[0];
				return;
			}
			m_Vertices = (Vector3[])source.m_Vertices.Clone();
			m_Normals = (Vector3[])source.m_Normals.Clone();
			m_Triangles = (int[])source.m_Triangles.Clone();
		}
	}
}
