// Stand-in for the Unity engine: the player loop, run by the start program and the tests (not Unity API).
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;

namespace UnityEngine
{
	/// <summary>
	/// Runs frames, loads scenes and keeps the live objects. Messages (Awake, OnEnable, Start, Update,
	/// LateUpdate, OnDisable, OnDestroy, OnAnimatorIK) are found by name at any access level; an
	/// exception in one is logged and the frame goes on, as in Unity.
	/// UI objects get a RectTransform with `new GameObject(name, typeof(RectTransform))` or
	/// `AddComponent<RectTransform>()`, which replaces the Transform.
	/// </summary>
	public static class Engine
	{
		/// <summary>
		/// Every live GameObject, in creation order.
		/// </summary>
		internal static List<GameObject> s_GameObjectList = new List<GameObject>();
		internal static List<ScriptableObject> s_AssetList = new List<ScriptableObject>();
		internal static List<Coroutine> s_CoroutineList = new List<Coroutine>();
		internal static string s_PendingScene;
		internal static int s_Frame;
		private static List<Object> s_PendingDestroyList = new List<Object>();
		private static Dictionary<string, Action> s_SceneMap = new Dictionary<string, Action>();
		private static Dictionary<(Type, string), MethodInfo> s_MethodMap = new Dictionary<(Type, string), MethodInfo>();
		private static GameObject s_PrefabRoot;

		/// <summary>
		/// Where Debug writes.
		/// </summary>
		public static TextWriter LogWriter { get; set; } = Console.Error;

		/// <summary>
		/// One frame of _seconds: a scene asked for between frames, Start, Update, coroutines, animators
		/// (Step, then OnAnimatorIK on their object), LateUpdate, the frame's destroys, a scene asked for
		/// during the frame.
		/// </summary>
		public static void RunFrame(float _seconds)
		{
			s_Frame++;
			Time.s_DeltaTime = _seconds * Time.timeScale;
			Time.s_Time += Time.s_DeltaTime;
			Input.s_DownSet = Input.s_PressedSet;
			Input.s_PressedSet = new HashSet<KeyCode>();
			LoadPendingScene();
			List<Component> start_list;
			while ((start_list = GetLiveComponents().FindAll(_component => !_component.m_Started)).Count > 0)
			{
				foreach (Component component in start_list)
				{
					if (component.m_Live && !component.m_Started)
					{
						component.m_Started = true;
						Send(component, "Start");
					}
				}
			}
			SendToStarted("Update");
			foreach (Coroutine coroutine in s_CoroutineList.ToArray())
			{
				if (coroutine.IsReady())
				{
					coroutine.Step();
				}
			}
			foreach (Component component in GetLiveComponents())
			{
				Animator animator = component as Animator;
				if (animator != null && animator.m_Live)
				{
					animator.Step(Time.deltaTime);
					foreach (Component other in animator.gameObject.m_ComponentList.ToArray())
					{
						if (other is MonoBehaviour && other.m_Live)
						{
							Send(other, "OnAnimatorIK", 0);
						}
					}
				}
			}
			SendToStarted("LateUpdate");
			while (s_PendingDestroyList.Count > 0)
			{
				Object target = s_PendingDestroyList[0];
				s_PendingDestroyList.RemoveAt(0);
				DestroyNow(target);
			}
			LoadPendingScene();
			Input.s_DownSet.Clear();
		}

		/// <summary>
		/// _build makes the scene's objects when SceneManager.LoadScene(_name) is done.
		/// </summary>
		public static void RegisterScene(string _name, Action _build)
		{
			s_SceneMap[_name] = _build;
		}

		/// <summary>
		/// As if the process restarted: every object is dropped without messages (and compares equal to
		/// null), and time, input, coroutines, registered scenes and loaded assets are cleared.
		/// </summary>
		public static void Reset()
		{
			foreach (GameObject game_object in s_GameObjectList)
			{
				game_object.m_Destroyed = true;
				foreach (Component component in game_object.m_ComponentList)
				{
					component.m_Destroyed = true;
				}
			}
			foreach (ScriptableObject asset in s_AssetList)
			{
				asset.m_Destroyed = true;
			}
			foreach (Coroutine coroutine in s_CoroutineList)
			{
				coroutine.m_Done = true;
			}
			s_GameObjectList.Clear();
			s_AssetList.Clear();
			s_CoroutineList.Clear();
			s_PendingDestroyList.Clear();
			s_SceneMap.Clear();
			s_PendingScene = null;
			s_PrefabRoot = null;
			s_Frame = 0;
			Time.s_DeltaTime = 0.0f;
			Time.s_Time = 0.0f;
			Time.timeScale = 1.0f;
			Input.s_PressedSet.Clear();
			Input.s_DownSet.Clear();
			Input.s_MousePosition = Vector3.zero;
			Resources.ClearCache();
		}

		/// <summary>
		/// Input.GetKeyDown(_key) is true during the next frame.
		/// </summary>
		public static void PressKey(KeyCode _key)
		{
			Input.s_PressedSet.Add(_key);
		}

		public static void SetMousePosition(Vector3 _position)
		{
			Input.s_MousePosition = _position;
		}

		public static void SetPersistentDataPath(string _path)
		{
			Application.s_PersistentDataPath = _path;
		}

		/// <summary>
		/// A new object under the inactive root "Prefabs" (made on demand; a scene load destroys it like
		/// any root), so it and what is added to it get no messages until copied by Instantiate.
		/// </summary>
		public static GameObject CreatePrefab(string _name)
		{
			if (s_PrefabRoot == null)
			{
				s_PrefabRoot = new GameObject("Prefabs");
				s_PrefabRoot.SetActive(false);
			}
			GameObject prefab = new GameObject(_name);
			prefab.transform.SetParent(s_PrefabRoot.transform, false);
			return prefab;
		}

		/// <summary>
		/// The live objects without a parent, in creation order.
		/// </summary>
		public static GameObject[] GetRootGameObjects()
		{
			return s_GameObjectList.FindAll(_object => _object.transform.m_Parent is null).ToArray();
		}

		//------------------------------------------------------------------------//

		/// <summary>
		/// Brings the component's messages up to date with its object's activity: Awake the first time the
		/// object is active in the hierarchy, then OnEnable or OnDisable when whether it runs changes.
		/// Deactivation stops its coroutines.
		/// </summary>
		internal static void Refresh(Component _component)
		{
			if (_component.m_Destroyed)
			{
				return;
			}
			GameObject game_object = _component.gameObject;
			if (!_component.m_Awoken && game_object.activeInHierarchy)
			{
				_component.m_Awoken = true;
				Send(_component, "Awake");
			}
			Behaviour behaviour = _component as Behaviour;
			bool live = _component.m_Awoken && game_object.activeInHierarchy && (behaviour is null || behaviour.m_Enabled);
			if (live != _component.m_Live)
			{
				_component.m_Live = live;
				Send(_component, live ? "OnEnable" : "OnDisable");
			}
			if (!game_object.activeInHierarchy)
			{
				StopCoroutines(_component);
			}
		}

		internal static void RefreshTree(GameObject _game_object)
		{
			foreach (Component component in _game_object.m_ComponentList.ToArray())
			{
				Refresh(component);
			}
			foreach (Transform child in _game_object.transform.m_ChildList.ToArray())
			{
				RefreshTree(child.gameObject);
			}
		}

		internal static void QueueDestroy(Object _target)
		{
			if (!_target.m_Destroyed && !s_PendingDestroyList.Contains(_target))
			{
				s_PendingDestroyList.Add(_target);
			}
		}

		/// <summary>
		/// OnDisable to what runs, OnDestroy to what was awoken, then the objects are gone.
		/// </summary>
		private static void DestroyNow(Object _target)
		{
			if (_target.m_Destroyed)
			{
				return;
			}
			GameObject game_object = _target as GameObject;
			Component single = _target as Component;
			List<GameObject> object_list = new List<GameObject>();
			List<Component> component_list = new List<Component>();
			if (game_object is not null)
			{
				CollectTree(game_object, object_list);
				foreach (GameObject in_tree in object_list)
				{
					component_list.AddRange(in_tree.m_ComponentList);
				}
			}
			else if (single is not null)
			{
				component_list.Add(single);
			}
			else
			{
				_target.m_Destroyed = true;
				s_AssetList.Remove(_target as ScriptableObject);
				return;
			}
			foreach (Component component in component_list)
			{
				if (component.m_Live)
				{
					component.m_Live = false;
					Send(component, "OnDisable");
				}
				StopCoroutines(component);
			}
			foreach (Component component in component_list)
			{
				if (component.m_Awoken)
				{
					Send(component, "OnDestroy");
				}
				component.m_Destroyed = true;
			}
			foreach (GameObject destroyed in object_list)
			{
				destroyed.m_Destroyed = true;
				s_GameObjectList.Remove(destroyed);
			}
			if (game_object is not null)
			{
				game_object.transform.SetParentRaw(null);
			}
			else
			{
				single.gameObject.m_ComponentList.Remove(single);
			}
		}

		private static void CollectTree(GameObject _game_object, List<GameObject> _list)
		{
			_list.Add(_game_object);
			foreach (Transform child in _game_object.transform.m_ChildList)
			{
				CollectTree(child.gameObject, _list);
			}
		}

		private static void LoadPendingScene()
		{
			if (s_PendingScene == null)
			{
				return;
			}
			string scene = s_PendingScene;
			s_PendingScene = null;
			foreach (GameObject root in GetRootGameObjects())
			{
				if (!root.m_DontDestroyOnLoad)
				{
					DestroyNow(root);
				}
			}
			Action build;
			if (s_SceneMap.TryGetValue(scene, out build))
			{
				build();
			}
			else
			{
				Debug.LogError("Scene '" + scene + "' couldn't be loaded because it has not been registered.");
			}
		}

		private static void StopCoroutines(Component _owner)
		{
			foreach (Coroutine coroutine in s_CoroutineList.ToArray())
			{
				if (coroutine.m_Owner == _owner)
				{
					coroutine.Stop();
				}
			}
		}

		/// <summary>
		/// The components that run, in object creation order.
		/// </summary>
		private static List<Component> GetLiveComponents()
		{
			List<Component> result = new List<Component>();
			foreach (GameObject game_object in s_GameObjectList)
			{
				result.AddRange(game_object.m_ComponentList.FindAll(_component => _component.m_Live));
			}
			return result;
		}

		private static void SendToStarted(string _message)
		{
			foreach (Component component in GetLiveComponents())
			{
				if (component.m_Live && component.m_Started)
				{
					Send(component, _message);
				}
			}
		}

		internal static void Send(Object _target, string _message, params object[] _args)
		{
			(Type, string) key = (_target.GetType(), _message);
			MethodInfo method;
			if (!s_MethodMap.TryGetValue(key, out method))
			{
				for (Type type = key.Item1; method == null && type != typeof(Object); type = type.BaseType)
				{
					method = Array.Find(type.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly), _method => _method.Name == _message);
				}
				s_MethodMap[key] = method;
			}
			if (method == null)
			{
				return;
			}
			try
			{
				method.Invoke(_target, method.GetParameters().Length == 0 ? null : _args);
			}
			catch (TargetInvocationException exception)
			{
				LogException(exception.InnerException);
			}
		}

		internal static void LogException(Exception _exception)
		{
			LogWriter.WriteLine("Exception: " + _exception);
		}
	}
}
