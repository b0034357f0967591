// Stand-in for the Unity engine: scene loading.
namespace UnityEngine.SceneManagement
{
	public static class SceneManager
	{
		/// <summary>
		/// Loads at the end of the current frame, or at the start of the next one when asked between
		/// frames (Engine.RegisterScene builds it).
		/// </summary>
		public static void LoadScene(string _scene_name)
		{
			Engine.s_PendingScene = _scene_name;
		}
	}
}
