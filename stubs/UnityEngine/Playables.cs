// Stand-in for the Unity engine: the Playables namespace, imported by a script that uses nothing from it.
namespace UnityEngine.Playables
{
	public enum PlayState
	{
		Paused,
		Playing
	}
}
