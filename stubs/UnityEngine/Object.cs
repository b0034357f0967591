// Stand-in for the Unity engine: Object, the base of everything the engine owns, with Unity's null rule,
// Instantiate, Destroy and the object searches.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public class Object
	{
		/// <summary>
		/// Set once the object is destroyed; from then on it compares equal to null.
		/// </summary>
		internal bool m_Destroyed;
		private string m_Name = string.Empty;

		public virtual string name
		{
			get { return m_Name; }
			set { m_Name = value; }
		}

		public static implicit operator bool(Object _object)
		{
			return !IsNull(_object);
		}

		public static bool operator ==(Object _a, Object _b)
		{
			bool a_null = IsNull(_a);
			bool b_null = IsNull(_b);
			return a_null || b_null ? a_null && b_null : ReferenceEquals(_a, _b);
		}

		public static bool operator !=(Object _a, Object _b)
		{
			return !(_a == _b);
		}

		public override bool Equals(object _other)
		{
			return _other == null ? m_Destroyed : (_other is Object && this == (Object)_other);
		}

		public override int GetHashCode()
		{
			return base.GetHashCode();
		}

		public override string ToString()
		{
			return name + " (" + GetType().FullName + ")";
		}

		private static bool IsNull(Object _object)
		{
			return ReferenceEquals(_object, null) || _object.m_Destroyed;
		}

		//------------------------------------------------------------------------//

		/// <summary>
		/// A copy of the original's GameObject with all its children (see Clone), placed as a root at the
		/// original's world position and rotation; the copy of _original is returned.
		/// </summary>
		public static T Instantiate<T>(T _original) where T : Object
		{
			return (T)Clone(_original);
		}

		/// <summary>
		/// At the end of the frame (OnDisable, OnDestroy); a GameObject goes with its children.
		/// </summary>
		public static void Destroy(Object _object)
		{
			Engine.QueueDestroy(_object);
		}

		public static void DontDestroyOnLoad(Object _target)
		{
			GameObject game_object = (_target as GameObject) ?? ((Component)_target).gameObject;
			game_object.m_DontDestroyOnLoad = true;
		}

		/// <summary>
		/// The first one on an active object, in creation order.
		/// </summary>
		public static Object FindObjectOfType(Type _type)
		{
			foreach (GameObject game_object in Engine.s_GameObjectList)
			{
				if (game_object.activeInHierarchy)
				{
					Object result = _type.IsInstanceOfType(game_object) ? game_object : game_object.GetComponent(_type);
					if (result != null)
					{
						return result;
					}
				}
			}
			return null;
		}

		public static T FindObjectOfType<T>() where T : Object
		{
			return (T)FindObjectOfType(typeof(T));
		}

		//------------------------------------------------------------------------//
		// Clone: every component gets a new instance whose serialized fields (public or [SerializeField],
		// below Component) are copied: [Serializable] classes, arrays and lists deeply, references to
		// objects inside the copied hierarchy pointed at their copies, others kept. Other fields keep
		// their initial values. Awake and OnEnable follow once all is copied.

		private static Object Clone(Object _original)
		{
			GameObject source = (_original as GameObject) ?? ((Component)_original).gameObject;
			Dictionary<Object, Object> map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
			GameObject copy = CopyTree(source, map);
			foreach (KeyValuePair<Object, Object> pair in map)
			{
				if (pair.Key is Component)
				{
					CopyFields(pair.Key, pair.Value, pair.Key.GetType(), map);
				}
			}
			copy.name = source.name + "(Clone)";
			copy.transform.m_LocalPosition = source.transform.position;
			copy.transform.m_LocalRotation = source.transform.rotation;
			Engine.RefreshTree(copy);
			return map[_original];
		}

		private static GameObject CopyTree(GameObject _source, Dictionary<Object, Object> _map)
		{
			GameObject copy = new GameObject(_source.name, _source.transform.GetType());
			copy.m_ActiveSelf = _source.m_ActiveSelf;
			copy.tag = _source.tag;
			_map[_source] = copy;
			_map[_source.transform] = copy.transform;
			foreach (Component component in _source.m_ComponentList)
			{
				if (!(component is Transform))
				{
					Component new_component = (Component)Activator.CreateInstance(component.GetType(), true);
					copy.Attach(new_component);
					_map[component] = new_component;
				}
			}
			foreach (Transform child in _source.transform.m_ChildList)
			{
				CopyTree(child.gameObject, _map).transform.SetParentRaw(copy.transform);
			}
			return copy;
		}

		private static void CopyFields(object _from, object _to, Type _type, Dictionary<Object, Object> _map)
		{
			for (Type type = _type; type != typeof(Component) && type != typeof(object); type = type.BaseType)
			{
				foreach (FieldInfo field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (!field.IsInitOnly && !field.IsNotSerialized && (field.IsPublic || field.IsDefined(typeof(SerializeField))) && IsSerializable(field.FieldType))
					{
						field.SetValue(_to, CopyValue(field.GetValue(_from), _map));
					}
				}
			}
		}

		private static bool IsSerializable(Type _type)
		{
			if (_type.IsArray)
			{
				return _type.GetArrayRank() == 1 && IsSerializable(_type.GetElementType());
			}
			if (_type.IsGenericType)
			{
				return _type.GetGenericTypeDefinition() == typeof(List<>) && IsSerializable(_type.GetGenericArguments()[0]);
			}
			return _type.IsPrimitive || _type.IsEnum || _type == typeof(string) || typeof(Object).IsAssignableFrom(_type)
				|| ((_type.Attributes & TypeAttributes.Serializable) != 0 && !typeof(Delegate).IsAssignableFrom(_type));
		}

		private static object CopyValue(object _value, Dictionary<Object, Object> _map)
		{
			if (_value == null)
			{
				return null;
			}
			Object reference = _value as Object;
			if (!ReferenceEquals(reference, null))
			{
				Object copy;
				return _map.TryGetValue(reference, out copy) ? copy : reference;
			}
			Type type = _value.GetType();
			if (type.IsValueType || type == typeof(string))
			{
				return _value;
			}
			Array array = _value as Array;
			if (array != null)
			{
				Array new_array = Array.CreateInstance(type.GetElementType(), array.Length);
				for (int i = 0; i < array.Length; i++)
				{
					new_array.SetValue(CopyValue(array.GetValue(i), _map), i);
				}
				return new_array;
			}
			IList list = _value as IList;
			if (list != null)
			{
				IList new_list = (IList)Activator.CreateInstance(type);
				foreach (object item in list)
				{
					new_list.Add(CopyValue(item, _map));
				}
				return new_list;
			}
			object new_value = Activator.CreateInstance(type, true);
			CopyFields(_value, new_value, type, _map);
			return new_value;
		}
	}
}
