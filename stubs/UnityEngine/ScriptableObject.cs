// Stand-in for the Unity engine: ScriptableObject, a data asset outside the hierarchy.
using System;

namespace UnityEngine
{
	public class ScriptableObject : Object
	{
		public static T CreateInstance<T>() where T : ScriptableObject
		{
			return (T)CreateInstance(typeof(T));
		}

		/// <summary>
		/// Sends Awake and OnEnable, where defined, before returning.
		/// </summary>
		public static ScriptableObject CreateInstance(Type _type)
		{
			ScriptableObject result = (ScriptableObject)Activator.CreateInstance(_type, true);
			Engine.s_AssetList.Add(result);
			Engine.Send(result, "Awake");
			Engine.Send(result, "OnEnable");
			return result;
		}
	}
}
