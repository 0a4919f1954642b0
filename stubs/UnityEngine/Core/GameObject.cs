// Stand-in for Unity's GameObject: tag, layer, active state, components, find by name and tag (plain C#, not Unity's code).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public sealed class GameObject : Object
	{
		internal readonly List<Component> components = new List<Component>();
		Transform m_transform;
		string m_tag = "Untagged";
		int m_layer;
		bool m_activeSelf = true;
		// A prefab asset loaded from Resources: not in the scene, never awakened.
		internal bool isAsset;

		public GameObject() : this("New Game Object")
		{
		}

		public GameObject(string name) : this(name, false)
		{
		}

		internal GameObject(string name, bool asset)
		{
			this.name = name;
			isAsset = asset;
			m_transform = new Transform();
			m_transform.Attach(this);
			components.Add(m_transform);
			if (!asset)
			{
				Scene.Register(this);
			}
		}

		public Transform transform
		{
			get { return m_transform; }
		}

		public GameObject gameObject
		{
			get { return this; }
		}

		public string tag
		{
			get { return m_tag; }
			set { m_tag = value ?? "Untagged"; }
		}

		public int layer
		{
			get { return m_layer; }
			set { m_layer = value; }
		}

		public bool activeSelf
		{
			get { return m_activeSelf; }
		}

		public bool activeInHierarchy
		{
			get
			{
				if (!m_activeSelf || destroyed)
				{
					return false;
				}
				Transform parent = m_transform.parent;
				return ReferenceEquals(parent, null) || parent.gameObject.activeInHierarchy;
			}
		}

		public void SetActive(bool value)
		{
			if (m_activeSelf == value || destroyed)
			{
				return;
			}
			m_activeSelf = value;
			Scene.RefreshTree(this);
		}

		// Sets the flag without any message (used while building clones and prefabs).
		internal void SetActiveRaw(bool value)
		{
			m_activeSelf = value;
		}

		public bool CompareTag(string tag)
		{
			return m_tag == tag;
		}

		public T AddComponent<T>() where T : Component
		{
			return (T)AddComponent(typeof(T));
		}

		public Component AddComponent(Type componentType)
		{
			Component c = AddComponentRaw(componentType);
			Serialization.InitFields(c);
			if (!isAsset)
			{
				Scene.Activate(c);
			}
			return c;
		}

		// Creates and attaches the component without initialising fields or sending messages.
		internal Component AddComponentRaw(Type componentType)
		{
			if (componentType == typeof(Transform))
			{
				return m_transform;
			}
			if (!typeof(Component).IsAssignableFrom(componentType) || componentType.IsAbstract)
			{
				throw new ArgumentException("AddComponent: " + componentType + " is not a component type");
			}
			Component c = Component.Create(componentType, this);
			components.Add(c);
			MonoBehaviour mb = c as MonoBehaviour;
			if (mb != null && !isAsset)
			{
				Scene.RegisterBehaviour(mb);
			}
			return c;
		}

		public Component GetComponent(Type type)
		{
			foreach (Component c in components)
			{
				if (!c.destroyed && type.IsInstanceOfType(c))
				{
					return c;
				}
			}
			return null;
		}

		public Component GetComponent(string type)
		{
			foreach (Component c in components)
			{
				if (c.destroyed)
				{
					continue;
				}
				for (Type t = c.GetType(); t != null && t != typeof(Component); t = t.BaseType)
				{
					if (t.Name == type || t.FullName == type)
					{
						return c;
					}
				}
			}
			return null;
		}

		public T GetComponent<T>()
		{
			foreach (Component c in components)
			{
				if (!c.destroyed && c is T)
				{
					return (T)(object)c;
				}
			}
			return default(T);
		}

		public T[] GetComponents<T>()
		{
			List<T> found = new List<T>();
			foreach (Component c in components)
			{
				if (!c.destroyed && c is T)
				{
					found.Add((T)(object)c);
				}
			}
			return found.ToArray();
		}

		public T GetComponentInChildren<T>()
		{
			T[] all = GetComponentsInChildren<T>(false);
			return all.Length > 0 ? all[0] : default(T);
		}

		public T[] GetComponentsInChildren<T>()
		{
			return GetComponentsInChildren<T>(false);
		}

		// This object and its descendants, depth first; inactive ones only with includeInactive.
		public T[] GetComponentsInChildren<T>(bool includeInactive)
		{
			List<T> found = new List<T>();
			CollectInChildren(m_transform, includeInactive, found);
			return found.ToArray();
		}

		static void CollectInChildren<T>(Transform t, bool includeInactive, List<T> found)
		{
			GameObject go = t.gameObject;
			if (!includeInactive && !go.activeInHierarchy)
			{
				return;
			}
			foreach (Component c in go.components)
			{
				if (!c.destroyed && c is T)
				{
					found.Add((T)(object)c);
				}
			}
			for (int i = 0; i < t.childCount; i++)
			{
				CollectInChildren(t.GetChild(i), includeInactive, found);
			}
		}

		public T GetComponentInParent<T>()
		{
			for (Transform t = m_transform; !ReferenceEquals(t, null); t = t.parent)
			{
				if (!t.gameObject.activeInHierarchy)
				{
					continue;
				}
				T c = t.gameObject.GetComponent<T>();
				if (c != null)
				{
					return c;
				}
			}
			return default(T);
		}

		public void SendMessage(string methodName)
		{
			SendMessage(methodName, null, SendMessageOptions.RequireReceiver);
		}

		public void SendMessage(string methodName, object value)
		{
			SendMessage(methodName, value, SendMessageOptions.RequireReceiver);
		}

		public void SendMessage(string methodName, object value, SendMessageOptions options)
		{
			if (!activeInHierarchy)
			{
				return;
			}
			bool received = Message(methodName, value);
			if (!received && options == SendMessageOptions.RequireReceiver)
			{
				Debug.LogError("SendMessage " + methodName + " has no receiver!");
			}
		}

		// Calls the method of that name (any visibility, 0 or 1 parameter) on every MonoBehaviour of this object,
		// enabled or not. True when some behaviour had it.
		internal bool Message(string methodName, object arg)
		{
			bool received = false;
			foreach (Component c in components.ToArray())
			{
				MonoBehaviour mb = c as MonoBehaviour;
				if (mb == null || mb.destroyed)
				{
					continue;
				}
				if (Messages.Send(mb, methodName, arg))
				{
					received = true;
				}
			}
			return received;
		}

		// The first active object of that name, or at that path ("a/b/c"; a leading "/" means a root).
		public static GameObject Find(string name)
		{
			if (string.IsNullOrEmpty(name))
			{
				return null;
			}
			bool rootOnly = name.StartsWith("/");
			string path = rootOnly ? name.Substring(1) : name;
			int slash = path.IndexOf('/');
			string first = slash < 0 ? path : path.Substring(0, slash);
			foreach (GameObject go in AllLive())
			{
				if (go.name != first || !go.activeInHierarchy)
				{
					continue;
				}
				if (rootOnly && !ReferenceEquals(go.transform.parent, null))
				{
					continue;
				}
				if (slash < 0)
				{
					return go;
				}
				Transform t = go.transform.Find(path.Substring(slash + 1));
				if (t != null && t.gameObject.activeInHierarchy)
				{
					return t.gameObject;
				}
			}
			return null;
		}

		/// <summary>
		/// In this stub a tag that is not defined gives null, because the tag is only compared as a
		/// string. Unity instead throws a UnityException for a tag that is not in its tag list.
		/// </summary>
		public static GameObject FindGameObjectWithTag(string tag)
		{
			foreach (GameObject go in AllLive())
			{
				if (go.m_tag == tag && go.activeInHierarchy)
				{
					return go;
				}
			}
			return null;
		}

		/// <summary>
		/// In this stub an undefined tag gives an empty array, where Unity throws as it does in
		/// FindGameObjectWithTag.
		/// </summary>
		public static GameObject[] FindGameObjectsWithTag(string tag)
		{
			List<GameObject> found = new List<GameObject>();
			foreach (GameObject go in AllLive())
			{
				if (go.m_tag == tag && go.activeInHierarchy)
				{
					found.Add(go);
				}
			}
			return found.ToArray();
		}

		// The live scene objects (not prefab assets), active or not, in creation order.
		internal static IEnumerable<GameObject> AllLive()
		{
			return Scene.LiveObjects();
		}
	}
}
