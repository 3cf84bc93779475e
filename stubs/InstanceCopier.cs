// A plain stand-in for the Unity engine's serialization copy behind Object.Instantiate, written for this project.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
	/// <summary>Copies what Unity serializes: public and [SerializeField] fields of serializable types; lists, arrays and [Serializable] classes deep; references into the
	/// copied hierarchy remapped to the copies. Other fields keep what the new instance's constructor gave them.</summary>
	internal static class InstanceCopier
	{
		private const int MaxDepth = 7;
		private static readonly Dictionary<Type, FieldInfo[]> s_fields = new Dictionary<Type, FieldInfo[]>();

		/// <summary>The game instantiates GameObjects (prefabs) only.</summary>
		internal static GameObject Instantiate(Object original, bool place, Vector3 position, Quaternion rotation)
		{
			if (original == null)
				throw new ArgumentException("The Object you want to instantiate is null.");
			// Only a GameObject can be copied in this stub: any other Object fails this cast with
			// an InvalidCastException, whereas Unity also instantiates a component (cloning its
			// whole GameObject and returning the matching component) or other assets.
			GameObject go = (GameObject)original;
			Dictionary<Object, Object> map = new Dictionary<Object, Object>();
			GameObject copy;
			EngineHost.BeginAssets();
			try
			{
				copy = CloneTree(go, map);
			}
			finally
			{
				EngineHost.EndAssets();
			}
			foreach (KeyValuePair<Object, Object> pair in map)
			{
				if (pair.Key is Component && !(pair.Key is Transform))
					CopyFields(pair.Key, pair.Value, map, 0);
			}
			copy.name = go.name + "(Clone)";
			copy.transform.position = place ? position : go.transform.position;
			copy.transform.rotation = place ? rotation : go.transform.rotation;
			AddToScene(copy);
			if (copy.activeInHierarchy)
				copy.PropagateActive(true);
			return copy;
		}

		private static GameObject CloneTree(GameObject source, Dictionary<Object, Object> map)
		{
			GameObject copy = new GameObject(source.name);
			copy.tag = source.tag;
			copy.m_active = source.m_active;
			if (source.transform.GetType() != typeof(Transform))
				copy.AddComponent(source.transform.GetType());
			copy.transform.CopyFrom(source.transform);
			map[source] = copy;
			foreach (Component c in source.m_components)
			{
				if (c.m_destroyed)
					continue;
				if (c is Transform)
				{
					map[c] = copy.transform;
					continue;
				}
				Component d = copy.AddComponent(c.GetType());
				Behaviour b = c as Behaviour;
				if (b != null)
					((Behaviour)d).m_enabled = b.m_enabled;
				map[c] = d;
			}
			foreach (Transform child in source.transform.m_children)
			{
				if (!child.gameObject.m_destroyed)
					copy.transform.AddChildRaw(CloneTree(child.gameObject, map).transform);
			}
			return copy;
		}

		private static void AddToScene(GameObject go)
		{
			go.m_isAsset = false;
			EngineHost.AddSceneObject(go);
			foreach (Component c in go.m_components)
			{
				if (c is Behaviour)
					EngineHost.AddBehaviour((Behaviour)c);
			}
			foreach (Transform child in go.transform.m_children)
				AddToScene(child.gameObject);
		}

		private static void CopyFields(object source, object target, Dictionary<Object, Object> map, int depth)
		{
			foreach (FieldInfo f in SerializedFields(source.GetType()))
				f.SetValue(target, CopyValue(f.GetValue(source), f.FieldType, map, depth));
		}

		private static object CopyValue(object value, Type declared, Dictionary<Object, Object> map, int depth)
		{
			if (value == null)
				return DefaultValue(declared, depth);
			Object obj = value as Object;
			if (obj != null)
			{
				Object mapped;
				return map.TryGetValue(obj, out mapped) ? mapped : value;
			}
			Type type = value.GetType();
			// Structs are returned whole in this stub, so a list, array or class held inside a
			// serializable struct stays shared with the original, whereas Unity's serializer
			// rebuilds those members for the copy.
			if (type.IsValueType || type == typeof(string))
				return value;
			if (type.IsArray)
			{
				Array source = (Array)value;
				Type element = type.GetElementType();
				Array copy = Array.CreateInstance(element, source.Length);
				for (int i = 0; i < source.Length; i++)
					copy.SetValue(CopyValue(source.GetValue(i), element, map, depth + 1), i);
				return copy;
			}
			if (IsList(type))
			{
				Type element = type.GetGenericArguments()[0];
				IList copy = (IList)Activator.CreateInstance(type);
				foreach (object item in (IList)value)
					copy.Add(CopyValue(item, element, map, depth + 1));
				return copy;
			}
			if (depth >= MaxDepth)
				return null;
			object instance = CreateInstance(type);
			CopyFields(value, instance, map, depth + 1);
			return instance;
		}

		/// <summary>What Unity's serializer gives a null field: an empty array or list, "", a new plain object.</summary>
		private static object DefaultValue(Type declared, int depth)
		{
			if (declared == typeof(string))
				return "";
			if (declared.IsArray)
				return Array.CreateInstance(declared.GetElementType(), 0);
			if (IsList(declared))
				return Activator.CreateInstance(declared);
			if (depth < MaxDepth && !declared.IsValueType && !typeof(Object).IsAssignableFrom(declared))
			{
				object instance = CreateInstance(declared);
				FillNulls(instance, depth + 1);
				return instance;
			}
			return null;
		}

		/// <summary>Gives each null serialized field the value Unity's serializer would (for loaded assets).</summary>
		internal static void FillNulls(object target, int depth = 0)
		{
			foreach (FieldInfo f in SerializedFields(target.GetType()))
			{
				if (f.GetValue(target) == null)
					f.SetValue(target, DefaultValue(f.FieldType, depth));
			}
		}

		/// <summary>The instance fields Unity would serialize on this type.</summary>
		internal static FieldInfo[] SerializedFields(Type type)
		{
			FieldInfo[] fields;
			if (s_fields.TryGetValue(type, out fields))
				return fields;
			List<FieldInfo> list = new List<FieldInfo>();
			for (Type t = type; t != null && t != typeof(object) && !IsCoreType(t); t = t.BaseType)
			{
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (IsSerialized(f))
						list.Add(f);
				}
			}
			fields = list.ToArray();
			s_fields[type] = fields;
			return fields;
		}

		/// <summary>Public or [SerializeField], not readonly or [NonSerialized],
		/// of a type Unity serializes.</summary>
		internal static bool IsSerialized(FieldInfo f)
		{
			if (f.IsInitOnly || f.IsLiteral || f.IsDefined(typeof(NonSerializedAttribute), false))
				return false;
			return (f.IsPublic || f.IsDefined(typeof(SerializeField), false)) && IsSerializableType(f.FieldType, 0);
		}

		private static bool IsSerializableType(Type t, int depth)
		{
			if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t))
				return true;
			if (depth > 0 && (t.IsArray || IsList(t)))
				return false;
			if (t.IsArray)
				return t.GetArrayRank() == 1 && IsSerializableType(t.GetElementType(), depth + 1);
			if (IsList(t))
				return IsSerializableType(t.GetGenericArguments()[0], depth + 1);
			if (typeof(Delegate).IsAssignableFrom(t) || typeof(IEnumerable).IsAssignableFrom(t) || t.IsAbstract || t.IsInterface || t.IsGenericTypeDefinition)
				return false;
			// Any non-nullable struct counts as serializable in this stub, whereas Unity needs
			// [Serializable] on a custom struct, apart from its own built-in structs such as
			// Vector3.
			if (t.IsValueType)
				return !t.IsPointer && Nullable.GetUnderlyingType(t) == null;
			return t.IsDefined(typeof(SerializableAttribute), false);
		}

		private static bool IsCoreType(Type t)
		{
			return t == typeof(Object) || t == typeof(Component) || t == typeof(Behaviour) || t == typeof(MonoBehaviour)
				|| t == typeof(ScriptableObject) || typeof(Transform).IsAssignableFrom(t);
		}

		internal static bool IsList(Type t)
		{
			return t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>);
		}

		/// <summary>A new instance through its parameterless constructor (any access), else an uninitialised one.</summary>
		internal static object CreateInstance(Type type)
		{
			if (type.IsValueType || type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null)
				return Activator.CreateInstance(type, true);
			return RuntimeHelpers.GetUninitializedObject(type);
		}
	}
}
