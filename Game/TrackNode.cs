using UnityEngine;

/// <summary>
/// One piece of track laid by the TrackGenerator. It starts at its own origin and runs m_Length
/// along z.
/// </summary>
public class TrackNode : MonoBehaviour
{
	public enum PrefabSource
	{
		Tunnel,
		Station,
	}

	[SerializeField]
	private float m_Length = 100.0f;

	//------------------------------------------------------------------------//
	public float GetLength()
	{
		return m_Length;
	}

	//------------------------------------------------------------------------//
	protected void OnDrawGizmosSelected()
	{
		Vector3 center = transform.position + new Vector3(0.0f, 0.0f, m_Length * 0.5f);
		Gizmos.DrawWireCube(center, new Vector3(20.0f, 20.0f, m_Length));
	}
}
