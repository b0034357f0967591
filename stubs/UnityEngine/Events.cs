// Stand-in for the Unity engine: UnityEvent and UnityAction.
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
	public delegate void UnityAction();

	/// <summary>
	/// Listeners added at run time are not serialized, so a copied object starts with none, as in Unity.
	/// </summary>
	[Serializable]
	public class UnityEvent
	{
		[NonSerialized] private List<UnityAction> m_Listeners = new List<UnityAction>();

		public void AddListener(UnityAction _call)
		{
			m_Listeners.Add(_call);
		}

		public void Invoke()
		{
			// A copy, so a listener may add or remove listeners while being called.
			foreach (UnityAction call in m_Listeners.ToArray())
			{
				call();
			}
		}
	}
}
