// Stand-in for the Unity engine: Transform (position, rotation and scale in a hierarchy) and RectTransform.
using System.Collections.Generic;

namespace UnityEngine
{
	public class Transform : Component
	{
		[SerializeField] internal Vector3 m_LocalPosition = Vector3.zero;
		[SerializeField] internal Quaternion m_LocalRotation = Quaternion.identity;
		[SerializeField] internal Vector3 m_LocalScale = Vector3.one;
		internal Transform m_Parent;
		internal List<Transform> m_ChildList = new List<Transform>();

		public Vector3 localPosition
		{
			get { return m_LocalPosition; }
			set { m_LocalPosition = value; }
		}

		public Quaternion localRotation
		{
			get { return m_LocalRotation; }
			set { m_LocalRotation = value; }
		}

		public Vector3 localScale
		{
			get { return m_LocalScale; }
			set { m_LocalScale = value; }
		}

		public Vector3 localEulerAngles
		{
			get { return m_LocalRotation.eulerAngles; }
			set { m_LocalRotation = Quaternion.Euler(value); }
		}

		public Vector3 position
		{
			get { return m_Parent is null ? m_LocalPosition : m_Parent.TransformPoint(m_LocalPosition); }
			set { m_LocalPosition = m_Parent is null ? value : m_Parent.InverseTransformPoint(value); }
		}

		public Quaternion rotation
		{
			get { return m_Parent is null ? m_LocalRotation : m_Parent.rotation * m_LocalRotation; }
			set { m_LocalRotation = m_Parent is null ? value : Quaternion.Inverse(m_Parent.rotation) * value; }
		}

		public Vector3 eulerAngles
		{
			get { return rotation.eulerAngles; }
			set { rotation = Quaternion.Euler(value); }
		}

		/// <summary>
		/// The world scale, taken axis by axis (exact without rotations between the scaled levels).
		/// </summary>
		public Vector3 lossyScale
		{
			get { return m_Parent is null ? m_LocalScale : Vector3.Scale(m_Parent.lossyScale, m_LocalScale); }
		}

		/// <summary>
		/// Setting it keeps the world pose.
		/// </summary>
		public Transform parent
		{
			get { return m_Parent; }
			set { SetParent(value, true); }
		}

		public int childCount { get { return m_ChildList.Count; } }

		public Transform GetChild(int _index)
		{
			return m_ChildList[_index];
		}

		public void SetSiblingIndex(int _index)
		{
			List<Transform> sibling_list = m_Parent.m_ChildList;
			sibling_list.Remove(this);
			sibling_list.Insert(Mathf.Min(Mathf.Max(_index, 0), sibling_list.Count), this);
		}

		public void SetParent(Transform _parent)
		{
			SetParent(_parent, true);
		}

		/// <summary>
		/// Becomes the last child of _parent (a root for null). With _world_position_stays the world pose
		/// is kept, otherwise the local one.
		/// </summary>
		public void SetParent(Transform _parent, bool _world_position_stays)
		{
			Vector3 world_position = position;
			Quaternion world_rotation = rotation;
			Vector3 world_scale = lossyScale;
			SetParentRaw(_parent);
			if (_world_position_stays)
			{
				position = world_position;
				rotation = world_rotation;
				Vector3 parent_scale = _parent is null ? Vector3.one : _parent.lossyScale;
				m_LocalScale = new Vector3(world_scale.x / parent_scale.x, world_scale.y / parent_scale.y, world_scale.z / parent_scale.z);
			}
			Engine.RefreshTree(gameObject);
		}

		internal void SetParentRaw(Transform _parent)
		{
			if (m_Parent is not null)
			{
				m_Parent.m_ChildList.Remove(this);
			}
			m_Parent = _parent;
			if (_parent is not null)
			{
				_parent.m_ChildList.Add(this);
			}
		}

		/// <summary>
		/// Turns by the Euler angles about the object's own axes.
		/// </summary>
		public void Rotate(Vector3 _eulers)
		{
			m_LocalRotation = m_LocalRotation * Quaternion.Euler(_eulers);
		}

		public Vector3 TransformPoint(Vector3 _position)
		{
			Vector3 in_parent = m_LocalPosition + m_LocalRotation * Vector3.Scale(m_LocalScale, _position);
			return m_Parent is null ? in_parent : m_Parent.TransformPoint(in_parent);
		}

		public Vector3 InverseTransformPoint(Vector3 _position)
		{
			Vector3 in_parent = m_Parent is null ? _position : m_Parent.InverseTransformPoint(_position);
			Vector3 unscaled = Quaternion.Inverse(m_LocalRotation) * (in_parent - m_LocalPosition);
			return new Vector3(unscaled.x / m_LocalScale.x, unscaled.y / m_LocalScale.y, unscaled.z / m_LocalScale.z);
		}
	}

	/// <summary>
	/// The rectangle is sizeDelta wide and high, centred on the pivot (anchors are not modelled).
	/// </summary>
	public class RectTransform : Transform
	{
		[SerializeField] internal Vector2 m_SizeDelta;

		public Vector2 sizeDelta
		{
			get { return m_SizeDelta; }
			set { m_SizeDelta = value; }
		}

		public Rect rect
		{
			get { return new Rect(-0.5f * m_SizeDelta.x, -0.5f * m_SizeDelta.y, m_SizeDelta.x, m_SizeDelta.y); }
		}
	}
}
