/*
 * Drives a door Animator through its "Open" bool, reports whether layer 0 is in the Open or Closed
 * state, and saves the requested flag rather than the animation state.
 */
using UnityEngine;

public class TrainDoor : MonoBehaviour
{
	[SerializeField]
	private Animator m_Animator;

	private static int s_ClosedStateHash = Animator.StringToHash("Closed");
	private static int s_OpenStateHash = Animator.StringToHash("Open");

	private bool m_Open;

	public void SetOpen(bool _open)
	{
		m_Open = _open;

		m_Animator.SetBool("Open", m_Open);
	}

	public bool IsFullyOpen()
	{
		return m_Animator.GetCurrentAnimatorStateInfo(0).shortNameHash == s_OpenStateHash;
	}

	public bool IsFullyClosed()
	{
		return m_Animator.GetCurrentAnimatorStateInfo(0).shortNameHash == s_ClosedStateHash;
	}

	public bool GetSaveGameData()
	{
		return m_Open;
	}

	public void ApplySaveGameData(bool _open)
	{
		SetOpen(_open);

		// Jumps straight to the target state, so a loaded door skips its animation.
		m_Animator.Play(_open ? "Open" : "Closed");
	}
}
