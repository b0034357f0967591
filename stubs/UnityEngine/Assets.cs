// Stand-in for the Unity engine: art assets, blank named placeholders here.

namespace UnityEngine
{
	public class Texture : Object
	{
	}

	public class RenderTexture : Texture
	{
	}

	public class Sprite : Object
	{
	}

	public class AnimationClip : Object
	{
	}

	public class AudioClip : Object
	{
	}

	public class Material : Object
	{
		public void SetFloat(string _name, float _value)
		{
		}
	}
}

namespace UnityEngine.Video
{
	public class VideoClip : Object
	{
	}
}
