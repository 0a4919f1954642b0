// Stand-in for Unity's BoxCollider: an oriented box (center, size) scaled by the transform (plain C#, not Unity's code).
namespace UnityEngine
{
	public class BoxCollider : Collider
	{
		public Vector3 center { get; set; }
		public Vector3 size { get; set; } = new Vector3(1f, 1f, 1f);

		internal override PhysicsShape GetShape()
		{
			Vector3 half = Geo.Mul(size, Geo.Abs(transform.lossyScale)) * 0.5f;
			return PhysicsShape.Box(transform.TransformPoint(center), transform.rotation, half);
		}
	}
}
