// Stand-in for the Unity engine: art assets, blank named placeholders here.
using System.Collections.Generic;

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
		private Dictionary<string, float> m_FloatMap = new Dictionary<string, float>();

		public void SetFloat(string _name, float _value)
		{
			m_FloatMap[_name] = _value;
		}

		public float GetFloat(string _name)
		{
			return m_FloatMap.GetValueOrDefault(_name);
		}
	}
}

namespace UnityEngine.Video
{
	public class VideoClip : Object
	{
	}
}
