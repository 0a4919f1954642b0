// Stand-in for Unity's Transform: hierarchy and local/world pose (plain C#, not Unity's code).
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Transform : Component, IEnumerable
	{
		Vector3 m_localPosition = Vector3.zero;
		Quaternion m_localRotation = Quaternion.identity;
		Vector3 m_localScale = Vector3.one;
		Transform m_parent;
		internal readonly List<Transform> children = new List<Transform>();

		internal Transform()
		{
		}

		// Pose relative to the parent.

		public Vector3 localPosition
		{
			get { return m_localPosition; }
			set { m_localPosition = value; }
		}

		public Quaternion localRotation
		{
			get { return m_localRotation; }
			set { m_localRotation = value; }
		}

		public Vector3 localScale
		{
			get { return m_localScale; }
			set { m_localScale = value; }
		}

		public Vector3 localEulerAngles
		{
			get { return m_localRotation.eulerAngles; }
			set { m_localRotation = Quaternion.Euler(value); }
		}

		// World pose, through the parents.

		public Vector3 position
		{
			get { return HasParent ? m_parent.TransformPoint(m_localPosition) : m_localPosition; }
			set { m_localPosition = HasParent ? m_parent.InverseTransformPoint(value) : value; }
		}

		public Quaternion rotation
		{
			get { return HasParent ? m_parent.rotation * m_localRotation : m_localRotation; }
			set { m_localRotation = HasParent ? Quaternion.Inverse(m_parent.rotation) * value : value; }
		}

		public Vector3 lossyScale
		{
			// Multiplies the scales component by component and ignores every rotation. Unity
			// derives lossyScale from the world matrix, so the two differ when a rotated child
			// sits under a parent with non-uniform scale.
			get { return HasParent ? Vector3.Scale(m_parent.lossyScale, m_localScale) : m_localScale; }
		}

		public Vector3 forward
		{
			get { return rotation * Vector3.forward; }
			set { rotation = Quaternion.LookRotation(value); }
		}

		public Vector3 right
		{
			get { return rotation * Vector3.right; }
			set { rotation = Quaternion.FromToRotation(Vector3.right, value); }
		}

		public Vector3 up
		{
			get { return rotation * Vector3.up; }
			set { rotation = Quaternion.FromToRotation(Vector3.up, value); }
		}

		bool HasParent
		{
			get { return !ReferenceEquals(m_parent, null); }
		}

		public Vector3 TransformPoint(Vector3 position)
		{
			Vector3 p = m_localPosition + m_localRotation * Vector3.Scale(m_localScale, position);
			return HasParent ? m_parent.TransformPoint(p) : p;
		}

		public Vector3 InverseTransformPoint(Vector3 position)
		{
			Vector3 p = HasParent ? m_parent.InverseTransformPoint(position) : position;
			return DivideByScale(Quaternion.Inverse(m_localRotation) * (p - m_localPosition), m_localScale);
		}

		public Vector3 TransformDirection(Vector3 direction)
		{
			return rotation * direction;
		}

		public Vector3 InverseTransformVector(Vector3 vector)
		{
			Vector3 v = HasParent ? m_parent.InverseTransformVector(vector) : vector;
			return DivideByScale(Quaternion.Inverse(m_localRotation) * v, m_localScale);
		}

		static Vector3 DivideByScale(Vector3 v, Vector3 s)
		{
			return new Vector3(s.x != 0f ? v.x / s.x : 0f, s.y != 0f ? v.y / s.y : 0f, s.z != 0f ? v.z / s.z : 0f);
		}

		public void LookAt(Transform target)
		{
			LookAt(target.position, Vector3.up);
		}

		public void LookAt(Vector3 worldPosition)
		{
			LookAt(worldPosition, Vector3.up);
		}

		public void LookAt(Vector3 worldPosition, Vector3 worldUp)
		{
			Vector3 dir = worldPosition - position;
			if (dir.sqrMagnitude > 0f)
			{
				rotation = Quaternion.LookRotation(dir, worldUp);
			}
		}

		// Rotates in local space, as Unity's default Space.Self.
		public void Rotate(Vector3 eulerAngles)
		{
			m_localRotation = m_localRotation * Quaternion.Euler(eulerAngles);
		}

		// Hierarchy.

		public Transform parent
		{
			get { return m_parent; }
			set { SetParent(value, true); }
		}

		public void SetParent(Transform parent)
		{
			SetParent(parent, true);
		}

		// Re-parents; with worldPositionStays the world pose is kept, as Unity's "parent =" does.
		public void SetParent(Transform parent, bool worldPositionStays)
		{
			if (ReferenceEquals(parent, m_parent))
			{
				return;
			}
			for (Transform t = parent; !ReferenceEquals(t, null); t = t.m_parent)
			{
				if (ReferenceEquals(t, this))
				{
					Debug.LogError("Cannot make " + name + " a child of itself or of its own children");
					return;
				}
			}
			bool wasActive = gameObject.activeInHierarchy;
			Vector3 worldPosition = position;
			Quaternion worldRotation = rotation;
			Vector3 worldScale = lossyScale;
			SetParentRaw(parent);
			if (worldPositionStays)
			{
				position = worldPosition;
				rotation = worldRotation;
				m_localScale = HasParent ? DivideByScale(worldScale, m_parent.lossyScale) : worldScale;
			}
			if (!gameObject.isAsset && wasActive != gameObject.activeInHierarchy)
			{
				Scene.RefreshTree(gameObject);
			}
		}

		// Links to the parent without touching the local pose or sending messages.
		internal void SetParentRaw(Transform parent)
		{
			if (HasParent)
			{
				m_parent.children.RemoveAll(c => ReferenceEquals(c, this)); // by reference: destroyed objects all equal null
			}
			m_parent = parent;
			if (HasParent)
			{
				m_parent.children.Add(this);
			}
		}

		public Transform root
		{
			get
			{
				Transform t = this;
				while (!ReferenceEquals(t.m_parent, null))
				{
					t = t.m_parent;
				}
				return t;
			}
		}

		public int childCount
		{
			get { return children.Count; }
		}

		public Transform GetChild(int index)
		{
			if (index < 0 || index >= children.Count)
			{
				// Unity throws a UnityException with this message here, not an
				// ArgumentOutOfRangeException, so code that catches the exception type behaves
				// differently in this stub.
				throw new System.ArgumentOutOfRangeException("index", "Transform child out of bounds");
			}
			return children[index];
		}

		public int GetSiblingIndex()
		{
			if (HasParent)
			{
				return m_parent.children.IndexOf(this);
			}
			int index = 0;
			foreach (GameObject go in Scene.Objects)
			{
				if (ReferenceEquals(go, gameObject))
				{
					return index;
				}
				if (!go.destroyed && ReferenceEquals(go.transform.m_parent, null))
				{
					index++;
				}
			}
			return 0;
		}

		// A child by name, or by a path of names ("a/b/c"), inactive ones included; null when none.
		public Transform Find(string name)
		{
			if (name == null)
			{
				return null;
			}
			Transform current = this;
			foreach (string part in name.Split('/'))
			{
				if (part.Length == 0)
				{
					continue;
				}
				Transform next = null;
				foreach (Transform child in current.children)
				{
					if (!child.destroyed && child.gameObject.name == part)
					{
						next = child;
						break;
					}
				}
				if (next == null)
				{
					return null;
				}
				current = next;
			}
			return current;
		}

		// Enumerates the children (a copy of the list, so changes while enumerating are safe).
		public IEnumerator GetEnumerator()
		{
			// Unity's enumerator reads the live children by index through GetChild. There,
			// removing a child during the loop can skip one, while this copy still yields every
			// child that existed when the loop began.
			return children.ToArray().GetEnumerator();
		}
	}
}
