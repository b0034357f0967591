// Stand-in for the Unity engine: Animator, running an animator controller given as data (Resources).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public enum AvatarIKGoal
	{
		LeftHand,
		RightHand
	}

	public struct AnimatorStateInfo
	{
		public int shortNameHash { get; internal set; }
		public float normalizedTime { get; internal set; }
	}

	public struct AnimatorTransitionInfo
	{
		public float normalizedTime { get; internal set; }
	}

	/// <summary>
	/// A state machine of one layer. The first state is the default one. Parameters need no declaring:
	/// each starts at 0 (false), bools and triggers being 1 when set.
	/// </summary>
	public class RuntimeAnimatorController : Object
	{
		[Serializable]
		public class State
		{
			public string m_Name;
			public float m_Length = 1.0f;
			/// <summary>
			/// The clips the state plays (more than one for a blend); an override controller replaces them
			/// by name.
			/// </summary>
			public AnimationClip[] m_Clips = new AnimationClip[0];
		}

		public enum ConditionMode
		{
			True,
			False,
			Greater,
			Less,
			/// <summary>
			/// Holds while the trigger is set; the transition taken resets it.
			/// </summary>
			Trigger
		}

		[Serializable]
		public class Condition
		{
			public string m_Parameter;
			public ConditionMode m_Mode;
			public float m_Threshold;
		}

		[Serializable]
		public class Transition
		{
			public string m_From;
			public string m_To;
			public Condition[] m_Conditions = new Condition[0];
			/// <summary>
			/// The normalized time of m_From from which the transition may be taken; negative: any time.
			/// </summary>
			public float m_ExitTime = -1.0f;
			/// <summary>
			/// Seconds during which both states play and the animator reports the transition.
			/// </summary>
			public float m_Duration;
		}

		[SerializeField] protected State[] m_States = new State[0];
		[SerializeField] protected Transition[] m_Transitions = new Transition[0];

		internal State[] GetStates()
		{
			return m_States;
		}

		internal Transition[] GetTransitions()
		{
			return m_Transitions;
		}
	}

	public class AnimatorOverrideController : RuntimeAnimatorController
	{
		private Dictionary<AnimationClip, AnimationClip> m_OverrideMap = new Dictionary<AnimationClip, AnimationClip>();

		public AnimatorOverrideController(RuntimeAnimatorController _controller)
		{
			m_States = _controller.GetStates();
			m_Transitions = _controller.GetTransitions();
		}

		/// <summary>
		/// The clip named so in the wrapped controller, or its override when one is set.
		/// </summary>
		public AnimationClip this[string _clip_name]
		{
			get
			{
				foreach (State state in m_States)
				{
					AnimationClip clip = Array.Find(state.m_Clips, x => x.name == _clip_name);
					if (clip != null)
					{
						return m_OverrideMap.GetValueOrDefault(clip, clip);
					}
				}
				return null;
			}
		}

		public void ApplyOverrides(IList<KeyValuePair<AnimationClip, AnimationClip>> _overrides)
		{
			foreach (KeyValuePair<AnimationClip, AnimationClip> pair in _overrides)
			{
				m_OverrideMap[pair.Key] = pair.Value;
			}
		}
	}

	public class Animator : Behaviour
	{
		[SerializeField] private RuntimeAnimatorController m_Controller;

		// The run time state, kept for the states of the controller it was made for.
		private RuntimeAnimatorController.State[] m_States;
		private Dictionary<string, float> m_ParameterMap = new Dictionary<string, float>();
		private RuntimeAnimatorController.State m_CurrentState;
		private float m_CurrentTime;
		private RuntimeAnimatorController.Transition m_Transition;
		private RuntimeAnimatorController.State m_NextState;
		private float m_NextTime;
		private float m_TransitionTime;

		public RuntimeAnimatorController runtimeAnimatorController
		{
			get { return m_Controller; }
			set { m_Controller = value; }
		}

		public static int StringToHash(string _name)
		{
			// FNV-1a.
			uint hash = 2166136261;
			foreach (char c in _name)
			{
				hash = (hash ^ c) * 16777619;
			}
			return (int)hash;
		}

		/// <summary>
		/// A new controller starts over from its default state with cleared parameters; an override of the
		/// same states (AnimatorOverrideController) keeps them.
		/// </summary>
		private void Bind()
		{
			RuntimeAnimatorController.State[] states = m_Controller == null ? null : m_Controller.GetStates();
			if (states != m_States)
			{
				m_States = states;
				m_ParameterMap.Clear();
				m_Transition = null;
				m_CurrentState = states == null ? null : states[0];
				m_CurrentTime = 0.0f;
			}
		}

		private void SetParameter(string _name, float _value)
		{
			Bind();
			m_ParameterMap[_name] = _value;
		}

		public void SetFloat(string _name, float _value)
		{
			SetParameter(_name, _value);
		}

		public void SetBool(string _name, bool _value)
		{
			SetParameter(_name, _value ? 1.0f : 0.0f);
		}

		public void SetTrigger(string _name)
		{
			SetParameter(_name, 1.0f);
		}

		public void Play(string _state_name)
		{
			Bind();
			m_CurrentState = Array.Find(m_States, x => x.m_Name == _state_name);
			m_CurrentTime = 0.0f;
			m_Transition = null;
		}

		public AnimatorStateInfo GetCurrentAnimatorStateInfo(int _layer)
		{
			Bind();
			return GetStateInfo(m_CurrentState, m_CurrentTime);
		}

		public AnimatorStateInfo GetNextAnimatorStateInfo(int _layer)
		{
			Bind();
			return m_Transition == null ? new AnimatorStateInfo() : GetStateInfo(m_NextState, m_NextTime);
		}

		public AnimatorTransitionInfo GetAnimatorTransitionInfo(int _layer)
		{
			Bind();
			return new AnimatorTransitionInfo { normalizedTime = m_Transition == null ? 0.0f : m_TransitionTime / m_Transition.m_Duration };
		}

		private static AnimatorStateInfo GetStateInfo(RuntimeAnimatorController.State _state, float _time)
		{
			return _state == null ? new AnimatorStateInfo() : new AnimatorStateInfo { shortNameHash = StringToHash(_state.m_Name), normalizedTime = _time / _state.m_Length };
		}

		// Look-at and IK move only what is drawn, and nothing here draws.
		public void SetLookAtWeight(float _weight, float _body_weight, float _head_weight, float _eyes_weight, float _clamp_weight)
		{
		}

		public void SetLookAtPosition(Vector3 _position)
		{
		}

		public void SetIKPositionWeight(AvatarIKGoal _goal, float _weight)
		{
		}

		public void SetIKPosition(AvatarIKGoal _goal, Vector3 _position)
		{
		}

		/// <summary>
		/// Advances the animator by a frame: a running transition plays on and ends after its duration;
		/// otherwise the first transition out of the current state whose conditions hold is taken.
		/// </summary>
		internal void Step(float _delta_time)
		{
			Bind();
			if (m_CurrentState == null)
			{
				return;
			}
			m_CurrentTime += _delta_time;
			if (m_Transition != null)
			{
				m_NextTime += _delta_time;
				m_TransitionTime += _delta_time;
				if (m_TransitionTime >= m_Transition.m_Duration)
				{
					EndTransition();
				}
				return;
			}
			foreach (RuntimeAnimatorController.Transition transition in m_Controller.GetTransitions())
			{
				if (transition.m_From == m_CurrentState.m_Name && CanTake(transition))
				{
					StartTransition(transition);
					return;
				}
			}
		}

		private bool CanTake(RuntimeAnimatorController.Transition _transition)
		{
			if (m_CurrentTime / m_CurrentState.m_Length < _transition.m_ExitTime)
			{
				return false;
			}
			foreach (RuntimeAnimatorController.Condition condition in _transition.m_Conditions)
			{
				float value = m_ParameterMap.GetValueOrDefault(condition.m_Parameter);
				bool holds = condition.m_Mode switch
				{
					RuntimeAnimatorController.ConditionMode.False => value == 0.0f,
					RuntimeAnimatorController.ConditionMode.Greater => value > condition.m_Threshold,
					RuntimeAnimatorController.ConditionMode.Less => value < condition.m_Threshold,
					_ => value != 0.0f,
				};
				if (!holds)
				{
					return false;
				}
			}
			return true;
		}

		private void StartTransition(RuntimeAnimatorController.Transition _transition)
		{
			foreach (RuntimeAnimatorController.Condition condition in _transition.m_Conditions)
			{
				if (condition.m_Mode == RuntimeAnimatorController.ConditionMode.Trigger)
				{
					m_ParameterMap[condition.m_Parameter] = 0.0f;
				}
			}
			m_Transition = _transition;
			m_NextState = Array.Find(m_States, x => x.m_Name == _transition.m_To);
			m_NextTime = 0.0f;
			m_TransitionTime = 0.0f;
			if (_transition.m_Duration <= 0.0f)
			{
				EndTransition();
			}
		}

		private void EndTransition()
		{
			m_CurrentState = m_NextState;
			m_CurrentTime = m_NextTime;
			m_Transition = null;
		}
	}
}
