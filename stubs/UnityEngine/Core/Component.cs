// Stand-in for Unity's Component and Behaviour: the part of a GameObject, and its enabled flag (plain C#, not Unity's code).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	/// <summary>
	/// Create sets the thread-static creatingFor to the owner before it builds a component, so the
	/// constructor already gets its GameObject; Attach then sets it again, and the previous value
	/// comes back even when construction throws. Name, tag and the lookups go through that
	/// GameObject.
	/// </summary>
	public class Component : Object
	{
		// The object a component is being created for, so that it is known from the constructor on.
		[ThreadStatic] static GameObject creatingFor;

		GameObject m_gameObject;

		public Component()
		{
			m_gameObject = creatingFor;
		}

		internal static Component Create(Type type, GameObject owner)
		{
			GameObject previous = creatingFor;
			creatingFor = owner;
			try
			{
				Component c = (Component)Activator.CreateInstance(type, true);
				c.Attach(owner);
				return c;
			}
			catch (System.Reflection.TargetInvocationException e)
			{
				throw e.InnerException ?? e;
			}
			finally
			{
				creatingFor = previous;
			}
		}

		internal void Attach(GameObject owner)
		{
			m_gameObject = owner;
		}

		// A component's name is its object's name.
		internal override string GetName()
		{
			return ReferenceEquals(m_gameObject, null) ? base.GetName() : m_gameObject.name;
		}

		internal override void SetName(string value)
		{
			if (ReferenceEquals(m_gameObject, null))
			{
				base.SetName(value);
			}
			else
			{
				m_gameObject.name = value;
			}
		}

		public GameObject gameObject
		{
			get { return m_gameObject; }
		}

		public Transform transform
		{
			get { return ReferenceEquals(m_gameObject, null) ? null : m_gameObject.transform; }
		}

		public string tag
		{
			get { return m_gameObject.tag; }
			set { m_gameObject.tag = value; }
		}

		public bool CompareTag(string tag)
		{
			return m_gameObject.CompareTag(tag);
		}

		public Component GetComponent(Type type)
		{
			return m_gameObject.GetComponent(type);
		}

		public T GetComponent<T>()
		{
			return m_gameObject.GetComponent<T>();
		}

		public T[] GetComponents<T>()
		{
			return m_gameObject.GetComponents<T>();
		}

		public T GetComponentInChildren<T>()
		{
			return m_gameObject.GetComponentInChildren<T>();
		}

		public T[] GetComponentsInChildren<T>()
		{
			return m_gameObject.GetComponentsInChildren<T>(false);
		}

		public T GetComponentInParent<T>()
		{
			return m_gameObject.GetComponentInParent<T>();
		}

		// Components of T on active-in-hierarchy scene objects; Behaviours and Colliders only when enabled.
		internal static IEnumerable<T> Live<T>() where T : Component
		{
			foreach (GameObject go in Scene.LiveObjects())
			{
				if (!go.activeInHierarchy)
				{
					continue;
				}
				foreach (Component c in go.components.ToArray())
				{
					T t = c as T;
					if (t == null || c.destroyed)
					{
						continue;
					}
					Behaviour b = c as Behaviour;
					if (b != null && !b.enabled)
					{
						continue;
					}
					Collider col = c as Collider;
					if (col != null && !col.enabled)
					{
						continue;
					}
					yield return t;
				}
			}
		}
	}

	public class Behaviour : Component
	{
		internal bool m_enabled = true;

		public virtual bool enabled
		{
			get { return m_enabled; }
			set
			{
				if (m_enabled == value)
				{
					return;
				}
				m_enabled = value;
				MonoBehaviour mb = this as MonoBehaviour;
				if (mb != null)
				{
					Scene.Refresh(mb);
				}
			}
		}

		public bool isActiveAndEnabled
		{
			get { return !destroyed && m_enabled && gameObject.activeInHierarchy; }
		}
	}
}
