// Stand-in for Unity's Object: name, instance id, "== null" once destroyed, Destroy, Instantiate, find (plain C#, not Unity's code).
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Object
	{
		static int nextInstanceId = 1;

		string m_name = "";
		int instanceId;
		internal bool destroyed;
		internal bool dontDestroyOnLoad;

		public Object()
		{
			instanceId = nextInstanceId++;
		}

		public string name
		{
			get { return GetName(); }
			set { SetName(value); }
		}

		internal virtual string GetName()
		{
			return m_name;
		}

		internal virtual void SetName(string value)
		{
			m_name = value ?? "";
		}

		public int GetInstanceID()
		{
			return instanceId;
		}

		internal static void ResetIds()
		{
			nextInstanceId = 1;
		}

		// Gives a memberwise copy a fresh id (used when cloning assets).
		internal void NewInstanceId()
		{
			instanceId = nextInstanceId++;
		}

		internal Object MemberwiseCopy()
		{
			return (Object)MemberwiseClone();
		}

		public override string ToString()
		{
			return m_name + " (" + GetType().FullName + ")";
		}

		// True when the reference is null or the object is destroyed, as Unity's null check.
		static bool IsDead(Object o)
		{
			return ReferenceEquals(o, null) || o.destroyed;
		}

		public static bool operator ==(Object x, Object y)
		{
			bool xDead = IsDead(x);
			bool yDead = IsDead(y);
			if (xDead || yDead)
			{
				return xDead && yDead;
			}
			return ReferenceEquals(x, y);
		}

		public static bool operator !=(Object x, Object y)
		{
			return !(x == y);
		}

		public static implicit operator bool(Object exists)
		{
			return !IsDead(exists);
		}

		public override bool Equals(object other)
		{
			Object o = other as Object;
			if (ReferenceEquals(o, null) && other != null)
			{
				return false;
			}
			return this == o;
		}

		public override int GetHashCode()
		{
			return instanceId;
		}

		// Destroy at the end of the frame.
		public static void Destroy(Object obj)
		{
			Destroy(obj, 0f);
		}

		// Destroy after t scaled seconds (at the end of the frame reaching that time).
		public static void Destroy(Object obj, float t)
		{
			if (IsDead(obj))
			{
				return;
			}
			Scene.QueueDestroy(obj, Time.time + Math.Max(0f, t));
		}

		public static void DestroyImmediate(Object obj)
		{
			if (IsDead(obj))
			{
				return;
			}
			Scene.DestroyNow(obj);
		}

		// Keeps the object's root through non-additive level loads.
		public static void DontDestroyOnLoad(Object target)
		{
			if (IsDead(target))
			{
				return;
			}
			GameObject go = target as GameObject;
			if (go == null && target is Component)
			{
				go = ((Component)target).gameObject;
			}
			if (go != null)
			{
				go.dontDestroyOnLoad = true;
			}
			else
			{
				target.dontDestroyOnLoad = true;
			}
		}

		public static Object Instantiate(Object original)
		{
			return Cloner.Instantiate(original, null, null);
		}

		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
		{
			return Cloner.Instantiate(original, position, rotation);
		}

		public static T Instantiate<T>(T original) where T : Object
		{
			return (T)Cloner.Instantiate(original, null, null);
		}

		// Scene objects (and components on active objects) of that type; the array's runtime type is type[] as in Unity.
		public static Object[] FindObjectsOfType(Type type)
		{
			List<Object> found = new List<Object>();
			foreach (GameObject go in GameObject.AllLive())
			{
				if (!go.activeInHierarchy)
				{
					continue;
				}
				if (type.IsInstanceOfType(go))
				{
					found.Add(go);
				}
				foreach (Component c in go.components)
				{
					if (!c.destroyed && type.IsInstanceOfType(c))
					{
						found.Add(c);
					}
				}
			}
			return Scene.ToTypedArray(found, type);
		}
	}
}
