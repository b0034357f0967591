// Stand-in for the Unity engine: GameObject, a named, taggable holder of components in the hierarchy.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public sealed class GameObject : Object
	{
		/// <summary>
		/// The Transform first, then the others in the order they were added.
		/// </summary>
		internal List<Component> m_ComponentList = new List<Component>();
		internal Transform m_Transform;
		internal bool m_ActiveSelf = true;
		internal bool m_DontDestroyOnLoad;
		private string m_Tag = "Untagged";

		public GameObject() : this("New Game Object")
		{
		}

		/// <summary>
		/// Naming typeof(RectTransform) among the components gives the object a RectTransform in place of
		/// its Transform, as UI objects have.
		/// </summary>
		public GameObject(string _name, params Type[] _components)
		{
			name = _name;
			Type transform_type = Array.IndexOf(_components, typeof(RectTransform)) >= 0 ? typeof(RectTransform) : typeof(Transform);
			m_Transform = (Transform)Activator.CreateInstance(transform_type, true);
			Attach(m_Transform);
			Engine.s_GameObjectList.Add(this);
			foreach (Type type in _components)
			{
				if (!typeof(Transform).IsAssignableFrom(type))
				{
					AddComponent(type);
				}
			}
		}

		public Transform transform { get { return m_Transform; } }

		public GameObject gameObject { get { return this; } }

		public string tag
		{
			get { return m_Tag; }
			set { m_Tag = value; }
		}

		public bool activeSelf { get { return m_ActiveSelf; } }

		public bool activeInHierarchy
		{
			get { return m_ActiveSelf && (m_Transform.m_Parent is null || m_Transform.m_Parent.m_GameObject.activeInHierarchy); }
		}

		/// <summary>
		/// Sends Awake, OnEnable or OnDisable to this object and its children as their activity changes.
		/// </summary>
		public void SetActive(bool _value)
		{
			if (m_ActiveSelf != _value)
			{
				m_ActiveSelf = _value;
				Engine.RefreshTree(this);
			}
		}

		public T AddComponent<T>() where T : Component
		{
			return (T)AddComponent(typeof(T));
		}

		/// <summary>
		/// On an active object the new component gets Awake and OnEnable at once. Adding a RectTransform
		/// replaces the Transform, keeping its pose, parent and children.
		/// </summary>
		public Component AddComponent(Type _type)
		{
			if (_type == typeof(RectTransform))
			{
				return ReplaceTransform();
			}
			foreach (RequireComponent require in _type.GetCustomAttributes(typeof(RequireComponent), true))
			{
				if (GetComponent(require.m_Type0) == null)
				{
					AddComponent(require.m_Type0);
				}
			}
			Component component = (Component)Activator.CreateInstance(_type, true);
			Attach(component);
			Engine.Refresh(component);
			return component;
		}

		public T GetComponent<T>()
		{
			foreach (Component component in m_ComponentList)
			{
				if (component is T)
				{
					return (T)(object)component;
				}
			}
			return default(T);
		}

		public Component GetComponent(Type _type)
		{
			return m_ComponentList.Find(_component => _type.IsInstanceOfType(_component));
		}

		/// <summary>
		/// The first active object with the tag, in creation order.
		/// </summary>
		public static GameObject FindGameObjectWithTag(string _tag)
		{
			return Engine.s_GameObjectList.Find(_object => _object.m_Tag == _tag && _object.activeInHierarchy);
		}

		internal void Attach(Component _component)
		{
			_component.m_GameObject = this;
			m_ComponentList.Add(_component);
		}

		private RectTransform ReplaceTransform()
		{
			RectTransform rect_transform = m_Transform as RectTransform;
			if (rect_transform != null)
			{
				return rect_transform;
			}
			rect_transform = new RectTransform();
			rect_transform.m_GameObject = this;
			rect_transform.m_LocalPosition = m_Transform.m_LocalPosition;
			rect_transform.m_LocalRotation = m_Transform.m_LocalRotation;
			rect_transform.m_LocalScale = m_Transform.m_LocalScale;
			rect_transform.m_Parent = m_Transform.m_Parent;
			if (rect_transform.m_Parent is not null)
			{
				List<Transform> sibling_list = rect_transform.m_Parent.m_ChildList;
				sibling_list[sibling_list.IndexOf(m_Transform)] = rect_transform;
			}
			rect_transform.m_ChildList = m_Transform.m_ChildList;
			foreach (Transform child in rect_transform.m_ChildList)
			{
				child.m_Parent = rect_transform;
			}
			m_Transform.m_Destroyed = true;
			m_Transform = rect_transform;
			m_ComponentList[0] = rect_transform;
			return rect_transform;
		}
	}
}
