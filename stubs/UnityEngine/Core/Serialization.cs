// Stand-in for what Unity's serializer does to scripts: which fields are serialized, their default values,
// and Instantiate's copy of a hierarchy with the references inside it pointed at the copy (plain C#, not Unity's code).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
	internal static class Serialization
	{
		// Unity serializes nested serializable classes this deep at most.
		const int MaxDepth = 7;

		static readonly Dictionary<Type, FieldInfo[]> serializedFields = new Dictionary<Type, FieldInfo[]>();
		static readonly Dictionary<Type, FieldInfo[]> nativeFields = new Dictionary<Type, FieldInfo[]>();

		// The serialized instance fields of a script or of a [Serializable] class: public or [SerializeField],
		// not static, readonly or [NonSerialized], of a type Unity serializes.
		internal static FieldInfo[] SerializedFields(Type type)
		{
			FieldInfo[] fields;
			if (serializedFields.TryGetValue(type, out fields))
			{
				return fields;
			}
			List<FieldInfo> list = new List<FieldInfo>();
			for (Type t = type; t != null && !IsStandInBase(t); t = t.BaseType)
			{
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
#pragma warning disable SYSLIB0050 // [NonSerialized] and [Serializable] are what Unity's serializer reads too
					if (f.IsInitOnly || f.IsNotSerialized)
#pragma warning restore SYSLIB0050
					{
						continue;
					}
					if (!f.IsPublic && !f.IsDefined(typeof(SerializeField), true))
					{
						continue;
					}
					if (IsSerializableType(f.FieldType, true))
					{
						list.Add(f);
					}
				}
			}
			fields = list.ToArray();
			serializedFields[type] = fields;
			return fields;
		}

		static bool IsStandInBase(Type t)
		{
			return t == typeof(MonoBehaviour) || t == typeof(Behaviour) || t == typeof(Component) || t == typeof(Object) || t == typeof(object)
				|| t == typeof(ValueType);
		}

		internal static bool IsSerializableType(Type t, bool allowCollection)
		{
			if (t.IsPrimitive || t.IsEnum || t == typeof(string))
			{
				return true;
			}
			if (typeof(Object).IsAssignableFrom(t))
			{
				return true;
			}
			// Any struct in the UnityEngine namespace counts as serializable here. Unity's
			// serializer takes only its own listed built-in structs (vectors, colors, rects,
			// bounds and the like), so a field of another engine struct is serialized in this stub
			// but not in Unity.
			if (t.IsValueType && t.Namespace == "UnityEngine")
			{
				return true;
			}
			if (allowCollection && t.IsArray && t.GetArrayRank() == 1)
			{
				return IsSerializableType(t.GetElementType(), false);
			}
			if (allowCollection && IsList(t))
			{
				return IsSerializableType(t.GetGenericArguments()[0], false);
			}
			return IsUserSerializable(t);
		}

		static bool IsList(Type t)
		{
			return t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>);
		}

		// A [Serializable] class or struct of the game (not a .NET type, not a delegate).
		static bool IsUserSerializable(Type t)
		{
#pragma warning disable SYSLIB0050
			bool serializable = (t.Attributes & TypeAttributes.Serializable) != 0;
#pragma warning restore SYSLIB0050
			if (!serializable || t.IsAbstract || t.IsInterface || t.IsGenericTypeDefinition)
			{
				return false;
			}
			if (typeof(Delegate).IsAssignableFrom(t) || t.Assembly == typeof(object).Assembly)
			{
				return false;
			}
			string ns = t.Namespace ?? "";
			return !ns.StartsWith("System");
		}

		static object NewInstance(Type t)
		{
			try
			{
				return Activator.CreateInstance(t, true);
			}
			catch (MissingMethodException)
			{
				return RuntimeHelpers.GetUninitializedObject(t);
			}
		}

		// Default values as the serializer leaves them: null arrays, lists and strings become empty,
		// null [Serializable] class fields get instances. Object references stay null.
		internal static void InitFields(Component c)
		{
			if (c is MonoBehaviour)
			{
				InitObject(c, 0);
			}
		}

		static void InitObject(object obj, int depth)
		{
			foreach (FieldInfo f in SerializedFields(obj.GetType()))
			{
				object value = f.GetValue(obj);
				object init = InitValue(value, f.FieldType, depth);
				if (!ReferenceEquals(init, value) || f.FieldType.IsValueType)
				{
					f.SetValue(obj, init);
				}
			}
		}

		static object InitValue(object value, Type type, int depth)
		{
			if (typeof(Object).IsAssignableFrom(type))
			{
				return value;
			}
			if (value == null)
			{
				if (type == typeof(string))
				{
					return "";
				}
				if (type.IsArray)
				{
					return Array.CreateInstance(type.GetElementType(), 0);
				}
				if (IsList(type))
				{
					return Activator.CreateInstance(type);
				}
				if (IsUserSerializable(type) && depth < MaxDepth)
				{
					object created = NewInstance(type);
					InitObject(created, depth + 1);
					return created;
				}
				return null;
			}
			if (type.IsArray)
			{
				Array array = (Array)value;
				Type element = type.GetElementType();
				if (element == typeof(string) || IsUserSerializable(element))
				{
					for (int i = 0; i < array.Length; i++)
					{
						array.SetValue(InitValue(array.GetValue(i), element, depth), i);
					}
				}
				return value;
			}
			if (IsList(type))
			{
				IList list = (IList)value;
				Type element = type.GetGenericArguments()[0];
				if (element == typeof(string) || IsUserSerializable(element))
				{
					for (int i = 0; i < list.Count; i++)
					{
						list[i] = InitValue(list[i], element, depth);
					}
				}
				return value;
			}
			if (IsUserSerializable(type) && depth < MaxDepth)
			{
				// Boxed structs are filled in the box and given back.
				InitObject(value, depth + 1);
			}
			return value;
		}

		// Built-in (non-script) components: all their own fields of plain kinds are state to copy.
		static FieldInfo[] NativeFields(Type type)
		{
			FieldInfo[] fields;
			if (nativeFields.TryGetValue(type, out fields))
			{
				return fields;
			}
			List<FieldInfo> list = new List<FieldInfo>();
			for (Type t = type; t != null && !IsStandInBase(t); t = t.BaseType)
			{
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					Type ft = f.FieldType;
					Type element = ft.IsArray ? ft.GetElementType() : ft;
					if (element.IsValueType || element == typeof(string) || typeof(Object).IsAssignableFrom(element))
					{
						list.Add(f);
					}
				}
			}
			fields = list.ToArray();
			nativeFields[type] = fields;
			return fields;
		}

		// Copies a component's state into its clone; references found in the map point at their counterparts.
		internal static void CopyComponent(Component source, Component target, Dictionary<Object, Object> map)
		{
			Behaviour b = source as Behaviour;
			if (b != null)
			{
				((Behaviour)target).m_enabled = b.m_enabled;
			}
			if (source is MonoBehaviour)
			{
				foreach (FieldInfo f in SerializedFields(source.GetType()))
				{
					f.SetValue(target, CopyValue(f.GetValue(source), map, 0));
				}
				return;
			}
			foreach (FieldInfo f in NativeFields(source.GetType()))
			{
				object value = f.GetValue(source);
				Array array = value as Array;
				if (array != null)
				{
					Array copy = (Array)array.Clone();
					for (int i = 0; i < copy.Length; i++)
					{
						copy.SetValue(Remap(copy.GetValue(i), map), i);
					}
					value = copy;
				}
				else
				{
					value = Remap(value, map);
				}
				f.SetValue(target, value);
			}
		}

		static object Remap(object value, Dictionary<Object, Object> map)
		{
			Object o = value as Object;
			Object mapped;
			if (!ReferenceEquals(o, null) && map.TryGetValue(o, out mapped))
			{
				return mapped;
			}
			return value;
		}

		static object CopyValue(object value, Dictionary<Object, Object> map, int depth)
		{
			if (value == null || value is string)
			{
				return value;
			}
			if (value is Object)
			{
				return Remap(value, map);
			}
			Type type = value.GetType();
			if (type.IsArray)
			{
				Array array = (Array)value;
				Array copy = Array.CreateInstance(type.GetElementType(), array.Length);
				for (int i = 0; i < array.Length; i++)
				{
					copy.SetValue(CopyValue(array.GetValue(i), map, depth), i);
				}
				return copy;
			}
			if (IsList(type))
			{
				IList list = (IList)value;
				IList copy = (IList)Activator.CreateInstance(type);
				foreach (object item in list)
				{
					copy.Add(CopyValue(item, map, depth));
				}
				return copy;
			}
			if (IsUserSerializable(type))
			{
				if (depth >= MaxDepth)
				{
					return null;
				}
				object copy = type.IsValueType ? value : NewInstance(type);
				foreach (FieldInfo f in SerializedFields(type))
				{
					f.SetValue(copy, CopyValue(f.GetValue(value), map, depth + 1));
				}
				return copy;
			}
			return value;
		}
	}

	// Object.Instantiate: clones a hierarchy (or an asset), then wakes the clone's scripts.
	internal static class Cloner
	{
		internal static Object Instantiate(Object original, Vector3? position, Quaternion? rotation)
		{
			if (original == null)
			{
				throw new ArgumentException("The Object you want to instantiate is null.");
			}
			GameObject source = original as GameObject;
			if (source == null && original is Component)
			{
				source = ((Component)original).gameObject;
			}
			if (source == null)
			{
				return CloneAsset(original);
			}
			Dictionary<Object, Object> map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
			GameObject clone = CloneTree(source, map);
			clone.name = source.name + "(Clone)";
			Transform t = clone.transform;
			t.localPosition = position ?? source.transform.position;
			t.localRotation = rotation ?? source.transform.rotation;
			t.localScale = source.transform.localScale;
			foreach (KeyValuePair<Object, Object> pair in map)
			{
				Component c = pair.Key as Component;
				if (c != null && !(c is Transform))
				{
					Serialization.CopyComponent(c, (Component)pair.Value, map);
				}
			}
			Scene.RefreshTree(clone);
			return source == original ? clone : map[original];
		}

		// The copy of one object and its children, as scene objects, without messages.
		static GameObject CloneTree(GameObject source, Dictionary<Object, Object> map)
		{
			GameObject clone = new GameObject(source.name, false);
			clone.tag = source.tag;
			clone.layer = source.layer;
			clone.SetActiveRaw(source.activeSelf);
			Transform from = source.transform;
			Transform to = clone.transform;
			to.localPosition = from.localPosition;
			to.localRotation = from.localRotation;
			to.localScale = from.localScale;
			map[source] = clone;
			map[from] = to;
			foreach (Component c in source.components)
			{
				if (c is Transform || c.destroyed)
				{
					continue;
				}
				map[c] = clone.AddComponentRaw(c.GetType());
			}
			foreach (Transform child in from.children.ToArray())
			{
				if (child.destroyed)
				{
					continue;
				}
				GameObject childClone = CloneTree(child.gameObject, map);
				childClone.transform.SetParentRaw(to);
			}
			return clone;
		}

		// Assets (materials, textures...): a copy of their state, collections copied too.
		static Object CloneAsset(Object original)
		{
			Object copy = original.MemberwiseCopy();
			copy.NewInstanceId();
			copy.destroyed = false;
			copy.dontDestroyOnLoad = false;
			copy.name = original.name + "(Clone)";
			for (Type t = copy.GetType(); t != null && t != typeof(Object); t = t.BaseType)
			{
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					object value = f.GetValue(copy);
					if (value is Array)
					{
						f.SetValue(copy, ((Array)value).Clone());
					}
					else if (value != null && value.GetType().IsGenericType && value is IEnumerable && !(value is string))
					{
						try
						{
							f.SetValue(copy, Activator.CreateInstance(value.GetType(), value));
						}
						catch (Exception)
						{
							// No copy constructor: the collection stays shared.
						}
					}
				}
			}
			return copy;
		}
	}
}
