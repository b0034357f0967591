// Stand-in for the Unity engine: coroutines and the instructions they yield.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class YieldInstruction
	{
	}

	/// <summary>
	/// Waits this many seconds of scaled time (none pass while Time.timeScale is 0).
	/// </summary>
	public sealed class WaitForSeconds : YieldInstruction
	{
		internal float m_Seconds;

		public WaitForSeconds(float _seconds)
		{
			m_Seconds = _seconds;
		}
	}

	/// <summary>
	/// A running routine: a yielded IEnumerator runs inside it as a sub-routine, a yielded Coroutine is
	/// waited for, WaitForSeconds waits, anything else waits for the next frame.
	/// </summary>
	public sealed class Coroutine : YieldInstruction
	{
		internal MonoBehaviour m_Owner;
		internal bool m_Done;
		private Stack<IEnumerator> m_RoutineStack = new Stack<IEnumerator>();
		private float m_ResumeTime;
		private Coroutine m_WaitFor;
		private int m_StepFrame = -1;

		internal Coroutine(MonoBehaviour _owner, IEnumerator _routine)
		{
			m_Owner = _owner;
			m_RoutineStack.Push(_routine);
		}

		/// <summary>
		/// Whether the frame's coroutine pass should step it.
		/// </summary>
		internal bool IsReady()
		{
			return !m_Done && m_StepFrame != Engine.s_Frame && (m_WaitFor == null || m_WaitFor.m_Done) && Time.time >= m_ResumeTime;
		}

		/// <summary>
		/// Runs to the next yield.
		/// </summary>
		internal void Step()
		{
			m_StepFrame = Engine.s_Frame;
			m_WaitFor = null;
			m_ResumeTime = 0.0f;
			while (m_RoutineStack.Count > 0)
			{
				IEnumerator routine = m_RoutineStack.Peek();
				bool more;
				try
				{
					more = routine.MoveNext();
				}
				catch (Exception exception)
				{
					Engine.LogException(exception);
					break;
				}
				if (m_Done)
				{
					return;
				}
				if (!more)
				{
					m_RoutineStack.Pop();
					continue;
				}
				object instruction = routine.Current;
				IEnumerator sub_routine = instruction as IEnumerator;
				if (sub_routine != null)
				{
					m_RoutineStack.Push(sub_routine);
					continue;
				}
				WaitForSeconds wait = instruction as WaitForSeconds;
				if (wait != null)
				{
					m_ResumeTime = Time.time + wait.m_Seconds;
				}
				m_WaitFor = instruction as Coroutine;
				return;
			}
			Stop();
			// Routines waiting for this one go on at once.
			foreach (Coroutine waiting in Engine.s_CoroutineList.ToArray())
			{
				if (waiting.m_WaitFor == this && !waiting.m_Done)
				{
					waiting.Step();
				}
			}
		}

		internal void Stop()
		{
			m_Done = true;
			Engine.s_CoroutineList.Remove(this);
		}
	}
}
