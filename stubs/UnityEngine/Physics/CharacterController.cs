// Stand-in for Unity's CharacterController: an upright capsule moved by Move, stopped and slid along by solid colliders,
// climbing steps up to stepOffset (plain C#, not Unity's code).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public class CharacterController : Collider
	{
		// Gap kept between the capsule and what it touches.
		const float Skin = 0.01f;

		public Vector3 center { get; set; }
		public float height { get; set; } = 2f;
		public float radius { get; set; } = 0.5f;
		public float slopeLimit { get; set; } = 45f;
		public float stepOffset { get; set; } = 0.3f;

		public CollisionFlags collisionFlags { get; private set; }
		public Vector3 velocity { get; private set; }

		enum Pass
		{
			Up,
			Lift,
			Side,
			Down
		}

		internal override PhysicsShape GetShape()
		{
			return CapsuleAt(transform.position);
		}

		// The capsule when the transform stands at pos (always upright, as Unity's controller).
		PhysicsShape CapsuleAt(Vector3 pos)
		{
			Vector3 scale = transform.lossyScale;
			Vector3 s = Geo.Abs(scale);
			float r = radius * Math.Max(s.x, s.z);
			float h = Math.Max(height * s.y, 2f * r);
			Vector3 c = pos + Geo.Mul(center, scale);
			Vector3 half = new Vector3(0f, h * 0.5f - r, 0f);
			return PhysicsShape.Rounded(c - half, c + half, r);
		}

		public CollisionFlags Move(Vector3 motion)
		{
			if (destroyed || !enabled || !gameObject.activeInHierarchy)
			{
				return CollisionFlags.None;
			}
			Transform t = transform;
			Vector3 start = t.position;
			List<Obstacle> others = Obstacles(start, motion.magnitude + stepOffset + 0.1f);
			List<ControllerColliderHit> hits = new List<ControllerColliderHit>();
			CollisionFlags flags = CollisionFlags.None;
			Vector3 pos = Depenetrate(start, others);

			Vector3 side = new Vector3(motion.x, 0f, motion.z);
			bool hasSide = side.sqrMagnitude > 1e-12f;
			if (motion.y > 0f)
			{
				pos = Slide(pos, new Vector3(0f, motion.y, 0f), Pass.Up, others, hits, ref flags);
				pos = SideAndDown(pos, side, motion, 0f, others, hits, ref flags);
			}
			else if (hasSide && stepOffset > 0f && (collisionFlags & CollisionFlags.Below) != 0)
			{
				// step up first, so the side move passes over steps no higher than stepOffset; a step that does not
				// land on walkable ground is undone
				Vector3 before = pos;
				int hitCount = hits.Count;
				CollisionFlags flagsBefore = flags;
				pos = Slide(pos, new Vector3(0f, stepOffset, 0f), Pass.Lift, others, hits, ref flags);
				Vector3 lifted = SideAndDown(pos, side, motion, pos.y - before.y, others, hits, ref flags);
				if (pos.y - before.y > 1e-4f && !landedWalkable)
				{
					hits.RemoveRange(hitCount, hits.Count - hitCount);
					flags = flagsBefore;
					lifted = SideAndDown(before, side, motion, 0f, others, hits, ref flags);
				}
				pos = lifted;
			}
			else
			{
				pos = SideAndDown(pos, side, motion, 0f, others, hits, ref flags);
			}

			t.position = pos;
			collisionFlags = flags;
			velocity = Time.deltaTime > 0f ? (pos - start) / Time.deltaTime : Vector3.zero;
			foreach (ControllerColliderHit hit in hits)
			{
				if (destroyed || gameObject == null)
				{
					break;
				}
				gameObject.Message("OnControllerColliderHit", hit);
			}
			return flags;
		}

		// Side pass then down pass (down by the motion's fall plus what was lifted).
		Vector3 SideAndDown(Vector3 pos, Vector3 side, Vector3 motion, float lift, List<Obstacle> others, List<ControllerColliderHit> hits, ref CollisionFlags flags)
		{
			landedWalkable = false;
			if (side.sqrMagnitude > 1e-12f)
			{
				pos = Slide(pos, side, Pass.Side, others, hits, ref flags);
			}
			float down = Math.Min(0f, motion.y) - lift;
			if (down < 0f)
			{
				pos = Slide(pos, new Vector3(0f, down, 0f), Pass.Down, others, hits, ref flags);
			}
			return pos;
		}

		// Whether the last down pass stopped on walkable ground.
		bool landedWalkable;

		// A solid collider near the move and its shape.
		struct Obstacle
		{
			public Collider collider;
			public PhysicsShape shape;
		}

		// Solid colliders the controller can reach: not triggers, not itself nor its children, not ignored.
		List<Obstacle> Obstacles(Vector3 pos, float reach)
		{
			List<Obstacle> list = new List<Obstacle>();
			PhysicsShape cap = CapsuleAt(pos);
			Transform self = transform;
			foreach (Collider c in Component.Live<Collider>())
			{
				if (c.isTrigger || ReferenceEquals(c, this) || Physics.IsIgnored(this, c))
				{
					continue;
				}
				PhysicsShape s = c.GetShape();
				if (!cap.BoundsOverlap(s.min, s.max, reach))
				{
					continue;
				}
				bool mine = false;
				for (Transform p = c.transform; !ReferenceEquals(p, null); p = p.parent)
				{
					if (ReferenceEquals(p, self))
					{
						mine = true;
						break;
					}
				}
				if (!mine)
				{
					list.Add(new Obstacle { collider = c, shape = s });
				}
			}
			return list;
		}

		// Pushes the capsule out of anything it already overlaps.
		Vector3 Depenetrate(Vector3 pos, List<Obstacle> others)
		{
			for (int iter = 0; iter < 4; iter++)
			{
				bool moved = false;
				foreach (Obstacle o in others)
				{
					PhysicsShape cap = CapsuleAt(pos);
					PhysicsShape s = o.shape;
					if (!cap.BoundsOverlap(s.min, s.max, 0f))
					{
						continue;
					}
					Vector3 onSeg, surf, n;
					float gap = s.SegmentDistance(cap.a, cap.b, out onSeg, out surf, out n) - cap.r;
					if (gap < -1e-4f)
					{
						pos += n * (-gap + Skin * 0.5f);
						moved = true;
					}
				}
				if (!moved)
				{
					break;
				}
			}
			return pos;
		}

		// Moves along motion, stopping at the first obstacle and sliding along it (a few times).
		Vector3 Slide(Vector3 pos, Vector3 motion, Pass pass, List<Obstacle> others, List<ControllerColliderHit> hits, ref CollisionFlags flags)
		{
			float cosLimit = (float)Math.Cos(slopeLimit * Math.PI / 180.0);
			Vector3 remaining = motion;
			for (int i = 0; i < 4; i++)
			{
				float len = remaining.magnitude;
				if (len < 1e-6f)
				{
					break;
				}
				Vector3 dir = remaining / len;
				PhysicsShape cap = CapsuleAt(pos);
				bool any = false;
				float best = 0f;
				Collider bestCollider = null;
				Vector3 bestPoint = Vector3.zero, bestNormal = Vector3.zero;
				foreach (Obstacle o in others)
				{
					PhysicsShape s = o.shape;
					float limit = Physics.SweepLimit(s, cap.a, cap.b, cap.r, dir, len + Skin);
					if (limit < 0f)
					{
						continue;
					}
					float d;
					Vector3 p, n;
					bool inside;
					if (s.Sweep(cap.a, cap.b, cap.r, dir, limit, out d, out p, out n, out inside) && (!any || d < best))
					{
						any = true;
						best = d;
						bestCollider = o.collider;
						bestPoint = p;
						bestNormal = n;
					}
				}
				if (!any)
				{
					pos += remaining;
					break;
				}
				float advance = Math.Min(len, Math.Max(0f, best - Skin));
				pos += dir * advance;
				remaining -= dir * advance;
				if (pass == Pass.Lift)
				{
					// a ceiling over the step lift: just lift less
					break;
				}
				hits.Add(new ControllerColliderHit
				{
					m_Collider = bestCollider,
					m_Point = bestPoint,
					m_Normal = bestNormal
				});
				Vector3 normal = bestNormal;
				if (pass == Pass.Up)
				{
					flags |= CollisionFlags.Above;
					break;
				}
				if (pass == Pass.Down)
				{
					flags |= CollisionFlags.Below;
					if (normal.y >= cosLimit)
					{
						// walkable ground: stand on it
						landedWalkable = true;
						break;
					}
				}
				else
				{
					flags |= CollisionFlags.Sides;
					if (normal.y < cosLimit)
					{
						// too steep (or a ceiling): a wall for a sideways move
						normal = new Vector3(normal.x, 0f, normal.z);
						if (normal.sqrMagnitude < 1e-8f)
						{
							break;
						}
						normal = normal.normalized;
					}
				}
				float into = Vector3.Dot(remaining, normal);
				if (into < 0f)
				{
					remaining -= normal * into;
				}
			}
			return pos;
		}
	}
}
