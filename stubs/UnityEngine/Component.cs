// Stand-in for the Unity engine: Component, Behaviour and MonoBehaviour, the scripts' base classes.
using System.Collections;

namespace UnityEngine
{
	public class Component : Object
	{
		internal GameObject m_GameObject;
		/// <summary>
		/// Awake has been sent.
		/// </summary>
		internal bool m_Awoken;
		/// <summary>
		/// OnEnable has been sent and OnDisable not since: active in the hierarchy and enabled.
		/// </summary>
		internal bool m_Live;
		internal bool m_Started;

		public GameObject gameObject { get { return m_GameObject; } }

		public Transform transform { get { return m_GameObject.transform; } }

		/// <summary>
		/// The GameObject's name.
		/// </summary>
		public override string name
		{
			get { return m_GameObject.name; }
			set { m_GameObject.name = value; }
		}

		public T GetComponent<T>()
		{
			return m_GameObject.GetComponent<T>();
		}
	}

	public class Behaviour : Component
	{
		[SerializeField] internal bool m_Enabled = true;

		/// <summary>
		/// Sends OnEnable or OnDisable when that changes whether the behaviour runs.
		/// </summary>
		public bool enabled
		{
			get { return m_Enabled; }
			set
			{
				m_Enabled = value;
				Engine.Refresh(this);
			}
		}
	}

	public class MonoBehaviour : Behaviour
	{
		/// <summary>
		/// Runs the routine up to its first yield at once; refused (null) on an inactive object.
		/// </summary>
		public Coroutine StartCoroutine(IEnumerator _routine)
		{
			if (!gameObject.activeInHierarchy)
			{
				Debug.LogError("Coroutine couldn't be started because the game object '" + name + "' is inactive!");
				return null;
			}
			Coroutine coroutine = new Coroutine(this, _routine);
			Engine.s_CoroutineList.Add(coroutine);
			coroutine.Step();
			return coroutine;
		}

		public void StopCoroutine(Coroutine _routine)
		{
			_routine.Stop();
		}
	}
}
