// Stand-in for Unity's Collision and ContactPoint: what OnCollisionEnter/Stay receive (plain C#, not Unity's code).
namespace UnityEngine
{
	public class Collision
	{
		Collider m_Collider;
		ContactPoint[] m_Contacts;

		internal Collision(Collider other, ContactPoint[] contacts)
		{
			m_Collider = other;
			m_Contacts = contacts;
		}

		// The other collider.
		public Collider collider
		{
			get { return m_Collider; }
		}

		public GameObject gameObject
		{
			get { return m_Collider != null ? m_Collider.gameObject : null; }
		}

		// The other rigidbody's transform, else the other collider's.
		public Transform transform
		{
			get
			{
				Rigidbody rb = rigidbody;
				return rb != null ? rb.transform : m_Collider != null ? m_Collider.transform : null;
			}
		}

		public Rigidbody rigidbody
		{
			get { return m_Collider != null ? m_Collider.attachedRigidbody : null; }
		}

		public ContactPoint[] contacts
		{
			get { return m_Contacts; }
		}
	}

	public struct ContactPoint
	{
		Vector3 m_Point;
		Vector3 m_Normal;

		internal ContactPoint(Vector3 point, Vector3 normal)
		{
			m_Point = point;
			m_Normal = normal;
		}

		public Vector3 point
		{
			get { return m_Point; }
		}

		// Points from the other collider towards this one.
		public Vector3 normal
		{
			get { return m_Normal; }
		}
	}
}
