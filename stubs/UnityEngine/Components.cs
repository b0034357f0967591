// Stand-in for the Unity engine: components that hold values (camera, light, renderer, audio, video) and
// the drawing calls, which draw nothing as there is no screen.

namespace UnityEngine
{
	public class Camera : Behaviour
	{
	}

	public class Light : Behaviour
	{
		[SerializeField] private Color m_Color = Color.white;
		[SerializeField] private float m_Intensity = 1.0f;
		[SerializeField] private float m_Range = 10.0f;

		public Color color { get { return m_Color; } set { m_Color = value; } }
		public float intensity { get { return m_Intensity; } set { m_Intensity = value; } }
		public float range { get { return m_Range; } set { m_Range = value; } }
	}

	public class Renderer : Component
	{
		[SerializeField] private Material m_SharedMaterial;

		public Material sharedMaterial { get { return m_SharedMaterial; } set { m_SharedMaterial = value; } }
	}

	public class AudioSource : Behaviour
	{
		/// <summary>
		/// Plays no sound in this stub, unlike Unity.
		/// </summary>
		public void PlayOneShot(AudioClip _clip)
		{
		}
	}

	public static class Graphics
	{
		/// <summary>
		/// Leaves _dest unchanged in this stub, unlike Unity, which draws _source into it with the
		/// material.
		/// </summary>
		public static void Blit(Texture _source, RenderTexture _dest, Material _material)
		{
		}
	}

	public static class Gizmos
	{
		public static Color color = Color.white;

		public static void DrawWireCube(Vector3 _center, Vector3 _size)
		{
		}
	}
}

namespace UnityEngine.Video
{
	public class VideoPlayer : Behaviour
	{
		[SerializeField] private VideoClip m_Clip;

		public VideoClip clip { get { return m_Clip; } set { m_Clip = value; } }
	}
}
