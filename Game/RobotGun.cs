using UnityEngine;

public class RobotGun : MonoBehaviour {
	
	[SerializeField] private Animator m_Animator = null;
	
	private Transform m_RobotTransform = null;
	private bool m_Swapped = false;
	
	public void SetRobot(Transform _robot_transform) {
		m_RobotTransform = _robot_transform;
	}

	/// Force the gun to play its swap animation.
	public void DoSwap() {
		// The swap happens once only; later calls do nothing, so the gun stays on the robot.
		if(!m_Swapped) {
			m_Animator.Play("Seated");
			// Reparenting puts the gun at the robot transform's origin, so SetRobot must be called
			// first.
			transform.parent = m_RobotTransform;
			transform.localPosition = Vector3.zero;
			transform.localRotation = Quaternion.identity;
			m_Swapped = true;
		}
	}
	
	/// Set a bool value on the animator.
	/// Field name.
	/// Value.
	public void SetBool(string _field, bool _value) {
		m_Animator.SetBool(_field, _value);
	}
	
	public Animator GetAnimator() {
		return m_Animator;
	}
}
