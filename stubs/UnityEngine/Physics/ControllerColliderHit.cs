// Stand-in for Unity's ControllerColliderHit: what OnControllerColliderHit receives during CharacterController.Move (plain C#, not Unity's code).
namespace UnityEngine
{
	public class ControllerColliderHit
	{
		internal Collider m_Collider;
		internal Vector3 m_Point;
		internal Vector3 m_Normal;

		public Collider collider
		{
			get { return m_Collider; }
		}

		public GameObject gameObject
		{
			get { return m_Collider != null ? m_Collider.gameObject : null; }
		}

		// Point on the touched surface, and the surface normal there (pointing towards the controller).
		public Vector3 point
		{
			get { return m_Point; }
		}

		public Vector3 normal
		{
			get { return m_Normal; }
		}
	}
}
