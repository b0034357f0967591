/*
 * Applies a RobotSpawn's overrides to a robot instance that derives from this behaviour. It swaps
 * in an override head, replaces the body and head materials, creates a gun and attaches it to the
 * hip or hand joint, and passes pose and ambient overrides to RobotAnimation. Each override is
 * applied only when the spawn supplies one, so the defaults set on the prefab remain otherwise.
 * Subclasses call the protected SetupFromSpawn once they have a spawn.
 */
using UnityEngine;

//! class SpawnableRobot
public class SpawnableRobot : MonoBehaviour
//! \cond
{
	[SerializeField]
	protected GameObject m_HeadObject;
	[SerializeField]
	protected Renderer m_BodyRenderer;
	[SerializeField]
	protected Transform m_HipJoint;
	[SerializeField]
	protected Transform m_HandJoint;
	[SerializeField]
	protected RobotGun m_GunPrefab;
	[SerializeField]
	protected RobotAnimation m_RobotAnimation;
	
	/// <summary>
	/// Assigned only in SetupFromSpawn, and it stays null when the spawn's GunAttach is None.
	/// </summary>
	protected RobotGun m_GunInstance;

	protected void SetupFromSpawn(RobotSpawn _robot_spawn)
	{
		Renderer head_renderer;
		GameObject override_head = _robot_spawn.GetOverrideHeadPrefab();
		if (override_head != null)
		{
			// The new head takes the default head's parent and local rotation, and the default
			// head is then hidden. head_renderer now points at the new head, so the head material
			// override below lands on the visible head.
			GameObject override_instance = InstanceUtil.CreateInstance(override_head);
			override_instance.transform.parent = m_HeadObject.transform.parent;
			override_instance.transform.localPosition = _robot_spawn.GetOverrideHeadOffset();
			// Positions in editor show different results, so using the transform for the default head to be consistent.
			override_instance.transform.localRotation = m_HeadObject.transform.localRotation;
			m_HeadObject.gameObject.SetActive(false);
			head_renderer = override_instance.GetComponent<Renderer>();
		}
		else
		{
			head_renderer = m_HeadObject.GetComponent<Renderer>();
		}

		Material override_body = _robot_spawn.GetOverrideBodyMaterial();
		if (override_body != null)
		{
			// Assigning sharedMaterial sets the renderer's material directly, without creating a
			// per-renderer material copy.
			m_BodyRenderer.sharedMaterial = override_body;
		}

		Material override_head_material = _robot_spawn.GetOverrideHeadMaterial();
		if (override_head_material != null)
		{
			head_renderer.sharedMaterial = override_head_material;
		}

		RobotSpawn.GunAttach gun_attach = _robot_spawn.GetGunAttach();
		if (gun_attach != RobotSpawn.GunAttach.None)
		{
			m_GunInstance = InstanceUtil.CreateInstance<RobotGun>(m_GunPrefab);
			m_GunInstance.SetRobot(transform);
			if (gun_attach == RobotSpawn.GunAttach.Hip)
			{
				m_GunInstance.transform.parent = m_HipJoint;
			}
			else
			{
				// Every value other than Hip reaches this branch, which in practice means Hand.
				m_GunInstance.transform.parent = m_HandJoint;
			}
			
			Vector3 offset = _robot_spawn.GetGunAttachOffset();
			// The rotation is reset after reparenting so the gun lines up with the joint's axes.
			// The offset is then applied in the joint's local space, e.g. (0, 0.1, 0) places it
			// 0.1 units along the joint's up axis.
			m_GunInstance.transform.localRotation = Quaternion.identity;
			m_GunInstance.transform.localPosition = offset;
		}

		// Without a RobotAnimation the pose and ambient overrides are skipped. Null clips are
		// passed through unchanged.
		if (m_RobotAnimation != null)
		{
			AnimationClip override_pose = _robot_spawn.GetOverridePose();
			AnimationClip override_engaged_pose = _robot_spawn.GetOverrideEngagedPose();
			m_RobotAnimation.SetOverridePose(override_pose, override_engaged_pose);

			RobotAnimation.AmbientParams ambient_params = _robot_spawn.GetAmbientParams();
			m_RobotAnimation.ApplyOverrideAmbientParams(ambient_params);
		}
	}
}
//! \endcond
