// Stand-in for Unity's SphereCollider: a sphere (center, radius) scaled by the largest axis of the transform (plain C#, not Unity's code).
namespace UnityEngine
{
	public class SphereCollider : Collider
	{
		public Vector3 center { get; set; }
		public float radius { get; set; } = 0.5f;

		internal override PhysicsShape GetShape()
		{
			Vector3 s = Geo.Abs(transform.lossyScale);
			float r = radius * System.Math.Max(s.x, System.Math.Max(s.y, s.z));
			Vector3 c = transform.TransformPoint(center);
			return PhysicsShape.Rounded(c, c, r);
		}
	}
}
