// Stand-in for the scene Unity's player keeps: the live objects, the scripts' life messages, end-of-frame destruction (plain C#, not Unity's code).
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	internal static class Scene
	{
		// Scene objects and scripts in creation order; destroyed ones are dropped at the end of each frame.
		internal static readonly List<GameObject> Objects = new List<GameObject>();
		static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();

		struct PendingDestroy
		{
			public Object obj;
			public double time;
		}
		static readonly List<PendingDestroy> destroyQueue = new List<PendingDestroy>();

		// While a level's content is built, Awake/OnEnable wait until all of it exists, as in a scene load.
		static int suspended;
		static readonly List<MonoBehaviour> waiting = new List<MonoBehaviour>();

		internal static void Register(GameObject go)
		{
			Objects.Add(go);
		}

		internal static void RegisterBehaviour(MonoBehaviour mb)
		{
			behaviours.Add(mb);
		}

		// A snapshot of the live scene objects, active or not.
		internal static GameObject[] LiveObjects()
		{
			List<GameObject> live = new List<GameObject>(Objects.Count);
			foreach (GameObject go in Objects)
			{
				if (!go.destroyed)
				{
					live.Add(go);
				}
			}
			return live.ToArray();
		}

		internal static Object[] ToTypedArray(List<Object> found, Type type)
		{
			if (!typeof(Object).IsAssignableFrom(type))
			{
				return found.ToArray();
			}
			Object[] array = (Object[])Array.CreateInstance(type, found.Count);
			found.CopyTo(array);
			return array;
		}

		// Life messages.

		internal static void Activate(Component c)
		{
			MonoBehaviour mb = c as MonoBehaviour;
			if (mb != null)
			{
				Refresh(mb);
			}
		}

		// Awake/OnEnable for every script of the object and its children, in hierarchy order.
		internal static void RefreshTree(GameObject go)
		{
			foreach (Component c in go.components.ToArray())
			{
				Activate(c);
			}
			foreach (Transform child in go.transform.children.ToArray())
			{
				RefreshTree(child.gameObject);
			}
		}

		// Brings the script's life up to date with its object's state: Awake the first time the object is active,
		// OnEnable/OnDisable when "enabled and active" changes; deactivation stops its coroutines.
		internal static void Refresh(MonoBehaviour mb)
		{
			GameObject go = mb.gameObject;
			if (mb.destroyed || go.isAsset)
			{
				return;
			}
			if (suspended > 0)
			{
				if (!waiting.Contains(mb))
				{
					waiting.Add(mb);
				}
				return;
			}
			bool active = go.activeInHierarchy;
			if (active && !mb.awoken)
			{
				mb.awoken = true;
				Messages.Call(mb, "Awake");
				if (mb.destroyed)
				{
					return;
				}
				active = go.activeInHierarchy;
			}
			bool shouldLive = active && mb.m_enabled;
			if (shouldLive && !mb.live)
			{
				mb.live = true;
				Messages.Call(mb, "OnEnable");
			}
			else if (!shouldLive && mb.live)
			{
				mb.live = false;
				Messages.Call(mb, "OnDisable");
			}
			if (!active)
			{
				Coroutines.StopAll(mb);
			}
		}

		internal static void Suspend()
		{
			suspended++;
		}

		internal static void Resume()
		{
			if (suspended > 0)
			{
				suspended--;
			}
			if (suspended == 0)
			{
				MonoBehaviour[] list = waiting.ToArray();
				waiting.Clear();
				foreach (MonoBehaviour mb in list)
				{
					Refresh(mb);
				}
			}
		}

		// Start for scripts that are enabled and active and have not started; repeated for scripts their Start made.
		internal static void RunStarts()
		{
			for (int pass = 0; pass < 10; pass++)
			{
				bool any = false;
				foreach (MonoBehaviour mb in behaviours.ToArray())
				{
					if (!mb.destroyed && mb.live && !mb.started)
					{
						mb.started = true;
						any = true;
						Messages.Call(mb, "Start");
					}
				}
				if (!any)
				{
					break;
				}
			}
		}

		// Calls a frame message (Update, FixedUpdate, LateUpdate, OnGUI) on every started, enabled and active script.
		internal static void CallAll(string message)
		{
			foreach (MonoBehaviour mb in behaviours.ToArray())
			{
				if (!mb.destroyed && mb.live && mb.started)
				{
					Messages.Call(mb, message);
				}
			}
		}

		// OnLevelWasLoaded(level) to every script on an active object.
		internal static void SendLevelLoaded(int level)
		{
			foreach (MonoBehaviour mb in behaviours.ToArray())
			{
				if (!mb.destroyed && mb.awoken && mb.gameObject.activeInHierarchy)
				{
					Messages.Send(mb, "OnLevelWasLoaded", level);
				}
			}
		}

		// Destruction.

		internal static void QueueDestroy(Object obj, double time)
		{
			destroyQueue.Add(new PendingDestroy { obj = obj, time = time });
		}

		// Destroys what is due (Destroy(obj) this frame, Destroy(obj, t) whose time has come).
		internal static void ProcessDestroyQueue()
		{
			double now = Time.s_time + 1e-5;
			for (int pass = 0; pass < 10 && destroyQueue.Count > 0; pass++)
			{
				List<Object> due = new List<Object>();
				for (int i = 0; i < destroyQueue.Count; i++)
				{
					if (destroyQueue[i].time <= now)
					{
						due.Add(destroyQueue[i].obj);
						destroyQueue.RemoveAt(i);
						i--;
					}
				}
				if (due.Count == 0)
				{
					break;
				}
				foreach (Object obj in due)
				{
					if (!obj.destroyed)
					{
						DestroyNow(obj);
					}
				}
			}
		}

		internal static void DestroyNow(Object obj)
		{
			GameObject go = obj as GameObject;
			if (go != null)
			{
				DestroyGameObject(go);
				return;
			}
			Component c = obj as Component;
			if (c != null)
			{
				if (c is Transform)
				{
					Debug.LogError("Can't destroy Transform component of '" + c.name + "'. Destroy the GameObject instead.");
					return;
				}
				MonoBehaviour mb = c as MonoBehaviour;
				if (mb != null)
				{
					Disable(mb);
					if (mb.awoken)
					{
						Messages.Call(mb, "OnDestroy");
					}
					Coroutines.StopAll(mb);
				}
				c.destroyed = true;
				c.gameObject.components.Remove(c);
				return;
			}
			obj.destroyed = true;
		}

		static void Disable(MonoBehaviour mb)
		{
			if (mb.live && !mb.destroyed)
			{
				mb.live = false;
				Messages.Call(mb, "OnDisable");
			}
		}

		// OnDisable then OnDestroy to the scripts of the object and its children, then all of them are marked destroyed.
		static void DestroyGameObject(GameObject go)
		{
			if (go.destroyed)
			{
				return;
			}
			List<GameObject> tree = new List<GameObject>();
			CollectTree(go, tree);
			foreach (GameObject g in tree)
			{
				foreach (Component c in g.components.ToArray())
				{
					MonoBehaviour mb = c as MonoBehaviour;
					if (mb != null)
					{
						Disable(mb);
					}
				}
			}
			foreach (GameObject g in tree)
			{
				foreach (Component c in g.components.ToArray())
				{
					MonoBehaviour mb = c as MonoBehaviour;
					if (mb != null && mb.awoken && !mb.destroyed)
					{
						Messages.Call(mb, "OnDestroy");
					}
				}
			}
			foreach (GameObject g in tree)
			{
				foreach (Component c in g.components)
				{
					MonoBehaviour mb = c as MonoBehaviour;
					if (mb != null)
					{
						Coroutines.StopAll(mb);
					}
					c.destroyed = true;
				}
				g.destroyed = true;
			}
			go.transform.SetParentRaw(null);
		}

		static void CollectTree(GameObject go, List<GameObject> tree)
		{
			tree.Add(go);
			foreach (Transform child in go.transform.children.ToArray())
			{
				CollectTree(child.gameObject, tree);
			}
		}

		// Destroys every root object not kept by DontDestroyOnLoad (on itself or on an object below it).
		internal static void DestroyLevelObjects()
		{
			foreach (GameObject go in LiveObjects())
			{
				if (go.destroyed || !ReferenceEquals(go.transform.parent, null))
				{
					continue;
				}
				if (!IsKept(go))
				{
					DestroyGameObject(go);
				}
			}
			destroyQueue.RemoveAll(p => p.obj.destroyed);
		}

		static bool IsKept(GameObject go)
		{
			if (go.dontDestroyOnLoad)
			{
				return true;
			}
			foreach (Transform child in go.transform.children)
			{
				if (IsKept(child.gameObject))
				{
					return true;
				}
			}
			return false;
		}

		// Drops destroyed entries from the lists.
		internal static void Compact()
		{
			Objects.RemoveAll(go => go.destroyed);
			behaviours.RemoveAll(mb => mb.destroyed);
		}

		// Forgets the whole scene; every object is marked destroyed without any message.
		internal static void Reset()
		{
			foreach (GameObject go in Objects)
			{
				foreach (Component c in go.components)
				{
					c.destroyed = true;
				}
				go.destroyed = true;
			}
			Objects.Clear();
			behaviours.Clear();
			destroyQueue.Clear();
			waiting.Clear();
			suspended = 0;
		}
	}

	// Finds a script's messages by name (any visibility, most derived first), cached per type, and calls them;
	// an exception thrown by a message is logged and the frame goes on, as in Unity.
	internal static class Messages
	{
		static readonly Dictionary<(Type, string), MethodInfo> cache = new Dictionary<(Type, string), MethodInfo>();

		internal static MethodInfo Find(Type type, string name)
		{
			MethodInfo found;
			if (cache.TryGetValue((type, name), out found))
			{
				return found;
			}
			for (Type t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
			{
				MethodInfo oneParameter = null;
				foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (m.Name != name || m.IsGenericMethodDefinition)
					{
						continue;
					}
					int count = m.GetParameters().Length;
					if (count == 0)
					{
						found = m;
						break;
					}
					if (count == 1 && oneParameter == null)
					{
						oneParameter = m;
					}
				}
				found = found ?? oneParameter;
				if (found != null)
				{
					break;
				}
			}
			cache[(type, name)] = found;
			return found;
		}

		// Calls a life message without argument when the script has it.
		internal static void Call(MonoBehaviour mb, string name)
		{
			MethodInfo m = Find(mb.GetType(), name);
			if (m != null)
			{
				Invoke(mb, m, null);
			}
		}

		// Calls the message with the argument (or without, when the method takes none); true when the script has it.
		internal static bool Send(MonoBehaviour mb, string name, object arg)
		{
			MethodInfo m = Find(mb.GetType(), name);
			if (m == null)
			{
				return false;
			}
			Invoke(mb, m, arg);
			return true;
		}

		static void Invoke(MonoBehaviour mb, MethodInfo m, object arg)
		{
			ParameterInfo[] parameters = m.GetParameters();
			object[] args = null;
			if (parameters.Length == 1)
			{
				args = new object[] { arg ?? DefaultOf(parameters[0].ParameterType) };
			}
			try
			{
				object result = m.Invoke(mb, BindingFlags.DoNotWrapExceptions, null, args, null);
				System.Collections.IEnumerator routine = result as System.Collections.IEnumerator;
				if (routine != null && !mb.destroyed && mb.gameObject.activeInHierarchy)
				{
					// A message written as a coroutine (IEnumerator Start...) runs as one.
					Coroutines.Start(mb, routine);
				}
			}
			catch (Exception e)
			{
				Debug.LogException(e);
			}
		}

		static object DefaultOf(Type t)
		{
			return t.IsValueType ? Activator.CreateInstance(t) : null;
		}
	}
}
