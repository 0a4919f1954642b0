// Stand-in for Unity's MeshCollider: treated as the box of its mesh's bounds (the shared mesh, else the MeshFilter's, else a unit box) (plain C#, not Unity's code).
namespace UnityEngine
{
	public class MeshCollider : Collider
	{
		public Mesh sharedMesh { get; set; }

		Mesh boundsMesh;
		int boundsCount = -1;
		Vector3 localCenter;
		Vector3 localSize = new Vector3(1f, 1f, 1f);

		internal override PhysicsShape GetShape()
		{
			Mesh mesh = sharedMesh;
			if (mesh == null)
			{
				MeshFilter filter = GetComponent<MeshFilter>();
				if (filter != null)
				{
					mesh = filter.sharedMesh;
				}
			}
			Vector3 c = Vector3.zero;
			Vector3 size = new Vector3(1f, 1f, 1f);
			// A unit box stands in for no mesh; Unity then collides with nothing.
			if (mesh != null && mesh.vertexCount > 0)
			{
				if (!ReferenceEquals(mesh, boundsMesh) || mesh.vertexCount != boundsCount)
				{
					Vector3[] v = mesh.vertices;
					Vector3 mn = v[0], mx = v[0];
					for (int i = 1; i < v.Length; i++)
					{
						mn = Geo.Min(mn, v[i]);
						mx = Geo.Max(mx, v[i]);
					}
					localCenter = (mn + mx) * 0.5f;
					localSize = mx - mn;
					boundsMesh = mesh;
					boundsCount = mesh.vertexCount;
				}
				c = localCenter;
				size = localSize;
			}
			Vector3 half = Geo.Mul(size, Geo.Abs(transform.lossyScale)) * 0.5f;
			return PhysicsShape.Box(transform.TransformPoint(c), transform.rotation, half);
		}
	}
}
