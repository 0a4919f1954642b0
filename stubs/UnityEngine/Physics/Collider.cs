// Stand-in for Unity's Collider: a world-space shape built from the transform (plain C#, not Unity's code).
namespace UnityEngine
{
	public class Collider : Component
	{
		bool colliderEnabled = true;

		// Collider is a Component with its own enabled flag (not a Behaviour).
		public bool enabled
		{
			get { return colliderEnabled; }
			set { colliderEnabled = value; }
		}

		public bool isTrigger { get; set; }

		// World bounding box of the shape.
		public Bounds bounds
		{
			get { return GetShape().bounds; }
		}

		// The Rigidbody this collider moves with (on its object or a parent).
		public Rigidbody attachedRigidbody
		{
			get { return GetComponentInParent<Rigidbody>(); }
		}

		// The shape in world space (each collider kind builds its own).
		internal virtual PhysicsShape GetShape()
		{
			return PhysicsShape.Box(transform.position, transform.rotation, Geo.Abs(transform.lossyScale) * 0.5f);
		}

		// The object that moves this collider (Rigidbody or CharacterController on it or a parent), null for a static collider.
		internal Component Body()
		{
			Rigidbody rb = GetComponentInParent<Rigidbody>();
			if (rb != null)
			{
				return rb;
			}
			CharacterController cc = this as CharacterController;
			if (cc != null)
			{
				return cc;
			}
			return GetComponentInParent<CharacterController>();
		}
	}
}
