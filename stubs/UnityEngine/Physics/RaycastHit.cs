// Stand-in for Unity's RaycastHit: what a ray or cast hit (plain C#, not Unity's code).
namespace UnityEngine
{
	public struct RaycastHit
	{
		Collider m_Collider;

		public Vector3 point { get; set; }
		public Vector3 normal { get; set; }
		public float distance { get; set; }

		public Collider collider
		{
			get { return m_Collider; }
		}

		internal RaycastHit(Collider collider, Vector3 point, Vector3 normal, float distance)
		{
			m_Collider = collider;
			this.point = point;
			this.normal = normal;
			this.distance = distance;
		}
	}
}
