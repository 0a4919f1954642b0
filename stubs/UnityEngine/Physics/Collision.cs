// Stand-in for Unity's Collision and ContactPoint: what OnCollisionEnter/Stay receive (plain C#, not Unity's code).
namespace UnityEngine
{
	public class Collision
	{
		Collider m_Collider;
		ContactPoint[] m_Contacts;
		Vector3 m_RelativeVelocity;

		internal Collision(Collider other, ContactPoint[] contacts, Vector3 relativeVelocity)
		{
			m_Collider = other;
			m_Contacts = contacts;
			m_RelativeVelocity = relativeVelocity;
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

		public Vector3 relativeVelocity
		{
			get { return m_RelativeVelocity; }
		}
	}

	public struct ContactPoint
	{
		Vector3 m_Point;
		Vector3 m_Normal;
		Collider m_This;
		Collider m_Other;

		internal ContactPoint(Vector3 point, Vector3 normal, Collider thisCollider, Collider otherCollider)
		{
			m_Point = point;
			m_Normal = normal;
			m_This = thisCollider;
			m_Other = otherCollider;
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

		public Collider thisCollider
		{
			get { return m_This; }
		}

		public Collider otherCollider
		{
			get { return m_Other; }
		}
	}
}
