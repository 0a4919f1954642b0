// Stand-in for Unity's Rigidbody: moved by velocity, gravity and forces in Physics.Simulate unless kinematic (plain C#, not Unity's code).
namespace UnityEngine
{
	public class Rigidbody : Component
	{
		Vector3 m_Force;

		public Vector3 velocity { get; set; }
		public Vector3 angularVelocity { get; set; }
		public bool isKinematic { get; set; }
		public bool useGravity { get; set; } = true;
		public float mass { get; set; } = 1f;
		public float drag { get; set; }
		public bool freezeRotation { get; set; }

		// A continuous force (ForceMode.Force), applied at the next fixed step.
		public void AddForce(Vector3 force)
		{
			m_Force += force;
		}

		public void MoveRotation(Quaternion rot)
		{
			transform.rotation = rot;
		}

		internal Vector3 TakeForce()
		{
			Vector3 f = m_Force;
			m_Force = Vector3.zero;
			return f;
		}

		internal void ClearForces()
		{
			m_Force = Vector3.zero;
		}
	}
}
