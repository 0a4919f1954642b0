// Stand-in for Unity's CapsuleCollider: a capsule (center, radius, height, direction 0/1/2 = X/Y/Z) in world space (plain C#, not Unity's code).
namespace UnityEngine
{
	public class CapsuleCollider : Collider
	{
		public Vector3 center { get; set; }
		public float radius { get; set; } = 0.5f;
		public float height { get; set; } = 2f;
		public int direction { get; set; } = 1;

		internal override PhysicsShape GetShape()
		{
			Vector3 s = Geo.Abs(transform.lossyScale);
			int d = direction < 0 || direction > 2 ? 1 : direction;
			float axisScale = s[d];
			float radiusScale = d == 0 ? System.Math.Max(s.y, s.z) : d == 1 ? System.Math.Max(s.x, s.z) : System.Math.Max(s.x, s.y);
			float r = radius * radiusScale;
			float halfSegment = System.Math.Max(0f, height * axisScale * 0.5f - r);
			Vector3 c = transform.TransformPoint(center);
			Vector3 axis = transform.rotation * Geo.Axis(d, 1f);
			return PhysicsShape.Rounded(c - axis * halfSegment, c + axis * halfSegment, r);
		}
	}
}
