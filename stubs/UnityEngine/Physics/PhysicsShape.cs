// Stand-in helper (no Unity counterpart): the world-space shapes colliders become, and the geometry the queries use (plain C#).
using System;

namespace UnityEngine
{
	// A collider in world space: an oriented box, or a "rounded" shape (a segment a-b swept by radius r: sphere when a == b, capsule otherwise).
	internal struct PhysicsShape
	{
		public bool isBox;
		// box
		public Vector3 center;
		public Vector3 ax, ay, az;
		public Vector3 half;
		// rounded
		public Vector3 a, b;
		public float r;
		// world bounding box
		public Vector3 min, max;

		public static PhysicsShape Box(Vector3 center, Quaternion rotation, Vector3 half)
		{
			PhysicsShape s = new PhysicsShape();
			s.isBox = true;
			s.center = center;
			s.ax = rotation * new Vector3(1f, 0f, 0f);
			s.ay = rotation * new Vector3(0f, 1f, 0f);
			s.az = rotation * new Vector3(0f, 0f, 1f);
			s.half = new Vector3(Math.Abs(half.x), Math.Abs(half.y), Math.Abs(half.z));
			Vector3 ext = new Vector3(
				Math.Abs(s.ax.x) * s.half.x + Math.Abs(s.ay.x) * s.half.y + Math.Abs(s.az.x) * s.half.z,
				Math.Abs(s.ax.y) * s.half.x + Math.Abs(s.ay.y) * s.half.y + Math.Abs(s.az.y) * s.half.z,
				Math.Abs(s.ax.z) * s.half.x + Math.Abs(s.ay.z) * s.half.y + Math.Abs(s.az.z) * s.half.z);
			s.min = center - ext;
			s.max = center + ext;
			return s;
		}

		public static PhysicsShape Rounded(Vector3 a, Vector3 b, float r)
		{
			PhysicsShape s = new PhysicsShape();
			s.isBox = false;
			s.a = a;
			s.b = b;
			s.r = Math.Abs(r);
			Vector3 rr = new Vector3(s.r, s.r, s.r);
			s.min = Geo.Min(a, b) - rr;
			s.max = Geo.Max(a, b) + rr;
			s.center = (a + b) * 0.5f;
			return s;
		}

		public PhysicsShape Moved(Vector3 delta)
		{
			PhysicsShape s = this;
			s.center += delta;
			s.a += delta;
			s.b += delta;
			s.min += delta;
			s.max += delta;
			return s;
		}

		public Bounds bounds
		{
			get { return new Bounds((min + max) * 0.5f, max - min); }
		}

		public bool BoundsOverlap(Vector3 omin, Vector3 omax, float margin)
		{
			return min.x <= omax.x + margin && max.x >= omin.x - margin
				&& min.y <= omax.y + margin && max.y >= omin.y - margin
				&& min.z <= omax.z + margin && max.z >= omin.z - margin;
		}

		// Signed distance from p to the shape (negative inside), the nearest surface point and the outward normal there.
		public float Distance(Vector3 p, out Vector3 surface, out Vector3 normal)
		{
			if (isBox)
			{
				Vector3 d = p - center;
				float qx = Vector3.Dot(d, ax), qy = Vector3.Dot(d, ay), qz = Vector3.Dot(d, az);
				float dx = Math.Abs(qx) - half.x, dy = Math.Abs(qy) - half.y, dz = Math.Abs(qz) - half.z;
				if (dx > 0f || dy > 0f || dz > 0f)
				{
					float cx = Geo.Clamp(qx, -half.x, half.x), cy = Geo.Clamp(qy, -half.y, half.y), cz = Geo.Clamp(qz, -half.z, half.z);
					surface = center + ax * cx + ay * cy + az * cz;
					Vector3 diff = p - surface;
					float len = diff.magnitude;
					normal = len > 1e-9f ? diff / len : ax;
					return len;
				}
				// inside: nearest face
				float best = dx;
				int axis = 0;
				if (dy > best) { best = dy; axis = 1; }
				if (dz > best) { best = dz; axis = 2; }
				if (axis == 0)
				{
					float sg = qx >= 0f ? 1f : -1f;
					normal = ax * sg;
					surface = center + ax * (sg * half.x) + ay * qy + az * qz;
				}
				else if (axis == 1)
				{
					float sg = qy >= 0f ? 1f : -1f;
					normal = ay * sg;
					surface = center + ax * qx + ay * (sg * half.y) + az * qz;
				}
				else
				{
					float sg = qz >= 0f ? 1f : -1f;
					normal = az * sg;
					surface = center + ax * qx + ay * qy + az * (sg * half.z);
				}
				return best;
			}
			else
			{
				Vector3 s = Geo.ClosestOnSegment(a, b, p);
				Vector3 v = p - s;
				float len = v.magnitude;
				if (len > 1e-9f)
				{
					normal = v / len;
				}
				else
				{
					normal = Geo.Perpendicular(b - a);
				}
				surface = s + normal * r;
				return len - r;
			}
		}

		// Signed distance from the segment p-q to the shape; the segment point where it is reached, the shape's surface point and normal.
		public float SegmentDistance(Vector3 p, Vector3 q, out Vector3 onSegment, out Vector3 surface, out Vector3 normal)
		{
			Vector3 pq = q - p;
			if (pq.sqrMagnitude < 1e-12f)
			{
				onSegment = p;
				return Distance(p, out surface, out normal);
			}
			if (!isBox)
			{
				Vector3 c1, c2;
				Geo.ClosestSegmentSegment(p, q, a, b, out c1, out c2);
				onSegment = c1;
				Vector3 v = c1 - c2;
				float len = v.magnitude;
				if (len > 1e-9f)
				{
					normal = v / len;
				}
				else
				{
					// segments cross: push out across both
					Vector3 n = Vector3.Cross(pq, b - a);
					if (n.sqrMagnitude < 1e-12f)
					{
						n = Geo.Perpendicular(b - a);
					}
					normal = n.normalized;
				}
				surface = c2 + normal * r;
				return len - r;
			}
			// box: the signed distance along the segment is convex, so a golden-section search finds its minimum
			const float g = 0.381966f;
			float lo = 0f, hi = 1f;
			float t1 = lo + g * (hi - lo), t2 = hi - g * (hi - lo);
			Vector3 sDummy, nDummy;
			float f1 = Distance(p + pq * t1, out sDummy, out nDummy);
			float f2 = Distance(p + pq * t2, out sDummy, out nDummy);
			for (int i = 0; i < 28; i++)
			{
				if (f1 <= f2)
				{
					hi = t2;
					t2 = t1;
					f2 = f1;
					t1 = lo + g * (hi - lo);
					f1 = Distance(p + pq * t1, out sDummy, out nDummy);
				}
				else
				{
					lo = t1;
					t1 = t2;
					f1 = f2;
					t2 = hi - g * (hi - lo);
					f2 = Distance(p + pq * t2, out sDummy, out nDummy);
				}
			}
			float tm = (lo + hi) * 0.5f;
			Vector3 s0, n0, s1, n1, sm, nm;
			float d0 = Distance(p, out s0, out n0);
			float d1 = Distance(q, out s1, out n1);
			float dm = Distance(p + pq * tm, out sm, out nm);
			if (d0 <= d1 && d0 <= dm)
			{
				onSegment = p;
				surface = s0;
				normal = n0;
				return d0;
			}
			if (d1 <= dm)
			{
				onSegment = q;
				surface = s1;
				normal = n1;
				return d1;
			}
			onSegment = p + pq * tm;
			surface = sm;
			normal = nm;
			return dm;
		}

		// Ray (unit direction) against the shape, from outside only (a ray starting inside does not hit it, as in Unity).
		public bool Raycast(Vector3 origin, Vector3 dir, float maxDistance, out float distance, out Vector3 normal)
		{
			distance = 0f;
			normal = Vector3.zero;
			if (isBox)
			{
				Vector3 d = origin - center;
				float[] o = { Vector3.Dot(d, ax), Vector3.Dot(d, ay), Vector3.Dot(d, az) };
				float[] v = { Vector3.Dot(dir, ax), Vector3.Dot(dir, ay), Vector3.Dot(dir, az) };
				float[] h = { half.x, half.y, half.z };
				float tEnter = float.NegativeInfinity, tExit = float.PositiveInfinity;
				int enterAxis = -1;
				float enterSign = 0f;
				for (int i = 0; i < 3; i++)
				{
					if (Math.Abs(v[i]) < 1e-9f)
					{
						if (Math.Abs(o[i]) > h[i])
						{
							return false;
						}
						continue;
					}
					float ta = (-h[i] - o[i]) / v[i];
					float tb = (h[i] - o[i]) / v[i];
					float sign = -1f;
					if (ta > tb)
					{
						float tmp = ta;
						ta = tb;
						tb = tmp;
						sign = 1f;
					}
					if (ta > tEnter)
					{
						tEnter = ta;
						enterAxis = i;
						enterSign = sign;
					}
					if (tb < tExit)
					{
						tExit = tb;
					}
				}
				if (enterAxis < 0 || tEnter > tExit || tEnter < -1e-5f || tEnter > maxDistance)
				{
					return false;
				}
				distance = Math.Max(0f, tEnter);
				normal = (enterAxis == 0 ? ax : enterAxis == 1 ? ay : az) * enterSign;
				return true;
			}
			Vector3 sDummy, nDummy;
			if (Distance(origin, out sDummy, out nDummy) < -1e-5f)
			{
				return false;
			}
			float best = float.PositiveInfinity;
			float t;
			if (Geo.RaySphere(origin, dir, a, r, out t) && t < best)
			{
				best = t;
			}
			if (Geo.RaySphere(origin, dir, b, r, out t) && t < best)
			{
				best = t;
			}
			Vector3 ab = b - a;
			float dd = Vector3.Dot(ab, ab);
			if (dd > 1e-12f)
			{
				// infinite cylinder around a-b, kept where the hit lies between the ends
				Vector3 m = origin - a;
				float md = Vector3.Dot(m, ab), nd = Vector3.Dot(dir, ab), mn = Vector3.Dot(m, dir), mm = Vector3.Dot(m, m);
				float qa = dd - nd * nd;
				float qb = dd * mn - nd * md;
				float qc = dd * (mm - r * r) - md * md;
				if (Math.Abs(qa) > 1e-9f)
				{
					float disc = qb * qb - qa * qc;
					if (disc >= 0f)
					{
						float tc = (-qb - (float)Math.Sqrt(disc)) / qa;
						float sAxis = (md + tc * nd) / dd;
						if (tc >= -1e-5f && sAxis >= 0f && sAxis <= 1f && tc < best)
						{
							best = tc;
						}
					}
				}
			}
			if (float.IsPositiveInfinity(best) || best > maxDistance)
			{
				return false;
			}
			distance = Math.Max(0f, best);
			Vector3 hit = origin + dir * distance;
			Vector3 c = Geo.ClosestOnSegment(a, b, hit);
			Vector3 nv = hit - c;
			normal = nv.sqrMagnitude > 1e-12f ? nv.normalized : -dir;
			return true;
		}

		// Overlap of two shapes: when they overlap, the direction to push this one out of the other and by how much.
		public bool Penetration(PhysicsShape other, out Vector3 normal, out float depth, out Vector3 point)
		{
			normal = Vector3.zero;
			depth = 0f;
			point = Vector3.zero;
			if (!BoundsOverlap(other.min, other.max, 0f))
			{
				return false;
			}
			if (!isBox)
			{
				Vector3 onSeg, surf, n;
				float d = other.SegmentDistance(a, b, out onSeg, out surf, out n);
				if (d >= r)
				{
					return false;
				}
				normal = n;
				depth = r - d;
				point = surf;
				return true;
			}
			if (!other.isBox)
			{
				Vector3 n2, p2;
				float d2;
				if (!other.Penetration(this, out n2, out d2, out p2))
				{
					return false;
				}
				normal = -n2;
				depth = d2;
				point = p2 - n2 * d2;
				return true;
			}
			// box against box: as their world bounding boxes
			float best = float.PositiveInfinity;
			for (int i = 0; i < 3; i++)
			{
				float push1 = other.max[i] - min[i];
				float push2 = max[i] - other.min[i];
				if (push1 <= 0f || push2 <= 0f)
				{
					return false;
				}
				if (push1 < best)
				{
					best = push1;
					normal = Geo.Axis(i, 1f);
				}
				if (push2 < best)
				{
					best = push2;
					normal = Geo.Axis(i, -1f);
				}
			}
			depth = best;
			point = (Geo.Max(min, other.min) + Geo.Min(max, other.max)) * 0.5f;
			return true;
		}

		// Sweep the rounded shape (segment p-q, radius rad) along unit dir up to maxDistance: the first distance where it comes
		// within eps of this shape. Skips this shape when the sweep starts touching it and moves away or along it.
		public bool Sweep(Vector3 p, Vector3 q, float rad, Vector3 dir, float maxDistance, out float distance, out Vector3 point, out Vector3 normal, out bool startsInside)
		{
			const float eps = 1e-4f;
			distance = 0f;
			startsInside = false;
			Vector3 onSeg;
			float g0 = SegmentDistance(p, q, out onSeg, out point, out normal) - rad;
			if (g0 <= eps)
			{
				startsInside = g0 < -eps;
				if (Vector3.Dot(dir, normal) < -1e-3f)
				{
					return true;
				}
				return false;
			}
			Vector3 sEnd, nEnd;
			float gEnd = Gap(p, q, rad, dir * maxDistance, out sEnd, out nEnd);
			float hiT;
			if (gEnd <= eps)
			{
				hiT = maxDistance;
			}
			else
			{
				// the gap along the sweep is convex: find its minimum
				const float g = 0.381966f;
				float lo = 0f, hi = maxDistance;
				float t1 = lo + g * (hi - lo), t2 = hi - g * (hi - lo);
				Vector3 sd, nd;
				float f1 = Gap(p, q, rad, dir * t1, out sd, out nd);
				float f2 = Gap(p, q, rad, dir * t2, out sd, out nd);
				int iter = 0;
				while (iter++ < 40 && hi - lo > 1e-5f)
				{
					if (f1 <= f2)
					{
						hi = t2;
						t2 = t1;
						f2 = f1;
						t1 = lo + g * (hi - lo);
						f1 = Gap(p, q, rad, dir * t1, out sd, out nd);
					}
					else
					{
						lo = t1;
						t1 = t2;
						f1 = f2;
						t2 = hi - g * (hi - lo);
						f2 = Gap(p, q, rad, dir * t2, out sd, out nd);
					}
					if (Math.Min(f1, f2) <= eps)
					{
						break;
					}
				}
				if (f1 <= eps)
				{
					hiT = t1;
				}
				else if (f2 <= eps)
				{
					hiT = t2;
				}
				else
				{
					return false;
				}
			}
			// bisection for the first contact
			float a0 = 0f, b0 = hiT;
			for (int i = 0; i < 30 && b0 - a0 > 1e-6f; i++)
			{
				float m = (a0 + b0) * 0.5f;
				Vector3 sd, nd;
				if (Gap(p, q, rad, dir * m, out sd, out nd) <= eps)
				{
					b0 = m;
				}
				else
				{
					a0 = m;
				}
			}
			distance = b0;
			Gap(p, q, rad, dir * distance, out point, out normal);
			return true;
		}

		float Gap(Vector3 p, Vector3 q, float rad, Vector3 offset, out Vector3 surface, out Vector3 normal)
		{
			Vector3 onSeg;
			return SegmentDistance(p + offset, q + offset, out onSeg, out surface, out normal) - rad;
		}
	}

	internal static class Geo
	{
		public static float Clamp(float v, float lo, float hi)
		{
			return v < lo ? lo : v > hi ? hi : v;
		}

		public static Vector3 Min(Vector3 a, Vector3 b)
		{
			return new Vector3(Math.Min(a.x, b.x), Math.Min(a.y, b.y), Math.Min(a.z, b.z));
		}

		public static Vector3 Max(Vector3 a, Vector3 b)
		{
			return new Vector3(Math.Max(a.x, b.x), Math.Max(a.y, b.y), Math.Max(a.z, b.z));
		}

		public static Vector3 Mul(Vector3 a, Vector3 b)
		{
			return new Vector3(a.x * b.x, a.y * b.y, a.z * b.z);
		}

		public static Vector3 Abs(Vector3 a)
		{
			return new Vector3(Math.Abs(a.x), Math.Abs(a.y), Math.Abs(a.z));
		}

		public static Vector3 Axis(int i, float sign)
		{
			return i == 0 ? new Vector3(sign, 0f, 0f) : i == 1 ? new Vector3(0f, sign, 0f) : new Vector3(0f, 0f, sign);
		}

		public static Vector3 Perpendicular(Vector3 v)
		{
			if (v.sqrMagnitude < 1e-12f)
			{
				return new Vector3(0f, 1f, 0f);
			}
			Vector3 n = v.normalized;
			Vector3 other = Math.Abs(n.y) < 0.9f ? new Vector3(0f, 1f, 0f) : new Vector3(1f, 0f, 0f);
			return (other - n * Vector3.Dot(other, n)).normalized;
		}

		public static Vector3 ClosestOnSegment(Vector3 a, Vector3 b, Vector3 p)
		{
			Vector3 ab = b - a;
			float dd = Vector3.Dot(ab, ab);
			if (dd < 1e-12f)
			{
				return a;
			}
			float t = Clamp(Vector3.Dot(p - a, ab) / dd, 0f, 1f);
			return a + ab * t;
		}

		// Closest points of segments p1-q1 and p2-q2.
		public static void ClosestSegmentSegment(Vector3 p1, Vector3 q1, Vector3 p2, Vector3 q2, out Vector3 c1, out Vector3 c2)
		{
			Vector3 d1 = q1 - p1, d2 = q2 - p2, r = p1 - p2;
			float a = Vector3.Dot(d1, d1), e = Vector3.Dot(d2, d2), f = Vector3.Dot(d2, r);
			float s, t;
			if (a < 1e-12f && e < 1e-12f)
			{
				c1 = p1;
				c2 = p2;
				return;
			}
			if (a < 1e-12f)
			{
				s = 0f;
				t = Clamp(f / e, 0f, 1f);
			}
			else
			{
				float c = Vector3.Dot(d1, r);
				if (e < 1e-12f)
				{
					t = 0f;
					s = Clamp(-c / a, 0f, 1f);
				}
				else
				{
					float b = Vector3.Dot(d1, d2);
					float denom = a * e - b * b;
					s = denom > 1e-12f ? Clamp((b * f - c * e) / denom, 0f, 1f) : 0f;
					t = (b * s + f) / e;
					if (t < 0f)
					{
						t = 0f;
						s = Clamp(-c / a, 0f, 1f);
					}
					else if (t > 1f)
					{
						t = 1f;
						s = Clamp((b - c) / a, 0f, 1f);
					}
				}
			}
			c1 = p1 + d1 * s;
			c2 = p2 + d2 * t;
		}

		// Ray (unit dir) against a sphere from outside: the entry distance.
		public static bool RaySphere(Vector3 o, Vector3 dir, Vector3 c, float r, out float t)
		{
			t = 0f;
			Vector3 m = o - c;
			float b = Vector3.Dot(m, dir);
			float cc = Vector3.Dot(m, m) - r * r;
			if (cc > 0f && b > 0f)
			{
				return false;
			}
			float disc = b * b - cc;
			if (disc < 0f)
			{
				return false;
			}
			t = -b - (float)Math.Sqrt(disc);
			return t >= -1e-5f;
		}
	}
}
