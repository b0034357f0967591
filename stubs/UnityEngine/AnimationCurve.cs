// Stand-in for the Unity engine: AnimationCurve and its keys.
using System;

namespace UnityEngine
{
	[Serializable]
	public struct Keyframe
	{
		public float time;
		public float value;
		public float inTangent;
		public float outTangent;

		public Keyframe(float _time, float _value) : this(_time, _value, 0.0f, 0.0f)
		{
		}

		public Keyframe(float _time, float _value, float _in_tangent, float _out_tangent)
		{
			time = _time;
			value = _value;
			inTangent = _in_tangent;
			outTangent = _out_tangent;
		}
	}

	/// <summary>
	/// Keys in time order; between two keys a cubic Hermite segment with their tangents, outside the
	/// keys the value of the nearest key.
	/// </summary>
	[Serializable]
	public class AnimationCurve
	{
		[SerializeField] private Keyframe[] m_Keys;

		public AnimationCurve(params Keyframe[] _keys)
		{
			m_Keys = (Keyframe[])_keys.Clone();
		}

		/// <summary>
		/// A copy, as Unity's.
		/// </summary>
		public Keyframe[] keys
		{
			get { return (Keyframe[])m_Keys.Clone(); }
			set { m_Keys = (Keyframe[])value.Clone(); }
		}

		public float Evaluate(float _time)
		{
			if (m_Keys.Length == 0)
			{
				return 0.0f;
			}
			if (_time <= m_Keys[0].time)
			{
				return m_Keys[0].value;
			}
			for (int i = 1; i < m_Keys.Length; i++)
			{
				Keyframe k0 = m_Keys[i - 1];
				Keyframe k1 = m_Keys[i];
				if (_time <= k1.time)
				{
					float dt = k1.time - k0.time;
					float t = (_time - k0.time) / dt;
					float t2 = t * t;
					float t3 = t2 * t;
					return (2.0f * t3 - 3.0f * t2 + 1.0f) * k0.value + (t3 - 2.0f * t2 + t) * k0.outTangent * dt
						+ (-2.0f * t3 + 3.0f * t2) * k1.value + (t3 - t2) * k1.inTangent * dt;
				}
			}
			return m_Keys[m_Keys.Length - 1].value;
		}
	}
}
