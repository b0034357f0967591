using UnityEngine;
using System;
using System.Collections.Generic;

/// This class handles any kind of implementation specific to robot characters.
public class RobotAnimation : MonoBehaviour {

	/// An ambient parameters override.
	[Serializable]
	public class AmbientParams {
		/// <summary>
		/// A negative value means "not set" in an override; see ApplyOverrideAmbientParams.
		/// </summary>
		[SerializeField] public float m_MovementSpeed = -1.0f;
		[SerializeField] public float m_MovementIntensity = -1.0f;
		[SerializeField] public float m_BreathSpeed = -1.0f;
		[SerializeField] public float m_BreathIntensity = -1.0f;
	};

	private static int s_IdleStateHash = Animator.StringToHash("Idle");
	private static int s_WalkStateHash = Animator.StringToHash("Walk");
	private static int s_SittingStateHash = Animator.StringToHash("IdleToSeated");
	private static int s_SeatedStateHash = Animator.StringToHash("Seated");
	/// <summary>
	/// Any of these states counts as gun handling for look-at and arm locking.
	/// </summary>
	private static int[] s_GunAnimationHashList = new int[] {
		Animator.StringToHash("SeatedToOffer"),
		Animator.StringToHash("Offer"),
		Animator.StringToHash("Take"),
		Animator.StringToHash("AfterTake"),
		Animator.StringToHash("IntoPointedAtSelf"),
		Animator.StringToHash("IntoPointedAtRed"),
		Animator.StringToHash("PointedAtSelf"),
		Animator.StringToHash("PointedAtRed"),
	};

	[SerializeField] private Robot m_Robot = null;
	[SerializeField] private TrainManager.Seat m_Seat = TrainManager.Seat.Invalid;
	[SerializeField] private Animator m_Animator = null;
	[SerializeField] private Transform m_DefaultLookAt = null;
	
	[SerializeField] private AmbientParams m_AmbientParams = null;

    [SerializeField] private Transform m_LeftHand = null;
    [SerializeField] private Transform m_RightHand = null;
    [SerializeField] private float m_LookAtSpeed = 1.0f;
    [SerializeField] private float m_LookAtAngleRange = 45.0f;
    [SerializeField] private float m_LookAtWeightSpeed = 1.0f;
	[SerializeField] private float m_EngageSpeed = 6.0f;
    [SerializeField] private float m_ArmLockWeightSpeed = 1.0f;
    [SerializeField] private float m_AmbientLookAtTimeMin = 4.0f;
    [SerializeField] private float m_AmbientLookAtTimeMax = 8.0f;
    
    [SerializeField] private bool m_AlwaysDoAmbient = false;
    
    private AnimatorOverrideController m_OverrideController = null;
    
    private AnimationClip m_SeatedIdleOverride = null;
    private AnimationClip m_SeatedEngagedOverride = null;
    
    private Vector3 m_LeftHandLockPosition = Vector3.zero;
    private Vector3 m_RightHandLockPosition = Vector3.zero;
    
    private Transform m_LookAtTarget = null;
    private Transform m_AmbientLookAt = null;
    private float m_AmbientLookAtTime = 0.0f;
    
    private Vector3 m_LookAtPosition = Vector3.zero;
    private Vector3 m_AdjustedLookAtPosition = Vector3.zero;
    private float m_LookAtWeight = 0.0f;
    private float m_ArmLockWeight = 0.0f;
    private float m_EngageWeight = 0.0f;
    private float m_TargetEngageWeight = 0.0f;
    
    private Vector3 m_MovementOffset = Vector3.zero;

	private void Start() {
		// Overrides are only applied if SetOverridePose was called before Start; later calls have
		// no effect.
		SetupAnimationOverrides();
		
		// Set default lookat position
		m_LookAtPosition = InstanceUtil.WorldToLocalPoint(transform, m_DefaultLookAt.position);
		
		// Zero movement offset
		m_MovementOffset = Vector3.zero;
	}

    private void Update() {
		float dt = Time.deltaTime;
		
        // Look-at fades in fully while seated, sitting down, handling the gun, with an explicit
        // target, or when ambient is forced.
        float look_at_weight = (m_AlwaysDoAmbient || IsSeatedAnimation() || IsSittingAnimation() || IsGunAnimation() || m_LookAtTarget != null) ? 1.0f : 0.0f;
        m_LookAtWeight = MathUtil.DeltLinearF(m_LookAtWeight, look_at_weight, m_LookAtWeightSpeed, dt);
        
        if(m_LookAtWeight > 0.0f && m_LookAtTarget == null) {
            // While nothing is targeted, a new random glance point near the seat is picked every 4
            // to 8 seconds by default.
            m_AmbientLookAtTime -= dt;
            if(m_AmbientLookAtTime <= 0.0f) {
                TrainManager train_manager = LevelUtil.GetTrainManager();
                // Without a robot, the serialized seat is used instead.
                TrainManager.Seat seat = m_Robot == null ? m_Seat : m_Robot.GetRobotSpawn().GetSeat();
                m_AmbientLookAt = train_manager.GetRandomTransformForSeat(seat);
                m_AmbientLookAtTime = UnityEngine.Random.Range(m_AmbientLookAtTimeMin, m_AmbientLookAtTimeMax);
            }
        }else{
            m_AmbientLookAt = null;
            m_AmbientLookAtTime = 0.0f;
        }
        
        // Priority is: explicit target, then ambient glance, then the default look-at.
        Transform lookat_target = (m_LookAtTarget != null) ? m_LookAtTarget : ((m_AmbientLookAt != null) ? m_AmbientLookAt : m_DefaultLookAt);
        Vector3 lookat_local = ClampToLocalPos(lookat_target.position);
        // The look-at position eases toward the target in local space, so the gaze stays relative
        // when the robot moves.
        m_LookAtPosition = MathUtil.DeltExpGainV3(m_LookAtPosition, lookat_local, -m_LookAtSpeed, dt);
        m_AdjustedLookAtPosition = InstanceUtil.LocalToWorldPoint(transform, m_LookAtPosition);
        // A sine bob on the gaze height gives a breathing motion; for example, intensity 0.02
        // moves it by up to ±0.02.
        m_AdjustedLookAtPosition.y += Mathf.Sin(Time.time * m_AmbientParams.m_BreathSpeed) * m_AmbientParams.m_BreathIntensity;
        
        // Perlin noise minus 0.5 gives an offset centred on zero, scaled by intensity, so the
        // range is about ±intensity/2.
        m_MovementOffset.y = m_AmbientParams.m_MovementIntensity * (Mathf.PerlinNoise(0.0f, Time.time * m_AmbientParams.m_MovementSpeed) - 0.5f);
        
        if(m_EngageWeight != m_TargetEngageWeight) {
            m_EngageWeight = MathUtil.DeltExpGainF(m_EngageWeight, m_TargetEngageWeight, -m_EngageSpeed, dt);
            // The exponential approach never quite reaches its target, so it snaps within 0.001 to
            // stop updating the animator each frame.
            if(Mathf.Abs(m_TargetEngageWeight - m_EngageWeight) < 0.001f) {
                m_EngageWeight = m_TargetEngageWeight;
            }
            m_Animator.SetFloat("Engaged", m_EngageWeight);
        }
        
        // Arm locking fades out as engagement rises and is capped at 0.9; for example, engagement
        // 0.3 gives 0.7.
        float target_arm_lock = (m_AlwaysDoAmbient || IsSeatedAnimation() || IsGunAnimation()) ? Mathf.Min(1.0f - m_EngageWeight, 0.9f) : 0.0f;
        m_ArmLockWeight = MathUtil.DeltLinearF(m_ArmLockWeight, target_arm_lock, m_ArmLockWeightSpeed, dt);
    }

    private void OnAnimatorIK() {
        // The current hand positions are captured before IK, so locking holds the hands where the
        // animation already put them.
        m_LeftHandLockPosition = m_LeftHand.position;
        m_RightHandLockPosition = m_RightHand.position;

        m_Animator.SetLookAtWeight(m_LookAtWeight, 0.2f, 1.0f, 0.0f, 0.5f);
		
        TrainManager train_manager = LevelUtil.GetTrainManager();
        TrainMovement train_movement = train_manager.GetTrainMovement();
        float speed_param = train_movement.GetSpeedParam();
		
		// The movement offset scales with train speed, so there is no sway when the train is
		// stopped.
		m_Animator.SetLookAtPosition(m_AdjustedLookAtPosition + m_MovementOffset * speed_param);
		                                
        if(m_ArmLockWeight > 0.0f) {
            m_Animator.SetIKPositionWeight(AvatarIKGoal.LeftHand, m_ArmLockWeight);
            m_Animator.SetIKPosition(AvatarIKGoal.LeftHand, m_LeftHandLockPosition);
            m_Animator.SetIKPositionWeight(AvatarIKGoal.RightHand, m_ArmLockWeight);
            m_Animator.SetIKPosition(AvatarIKGoal.RightHand, m_RightHandLockPosition);
        }
    }

    private Vector3 ClampToLocalPos(Vector3 _world_pos) {
        Vector3 p = InstanceUtil.WorldToLocalPoint(transform, _world_pos);
        float yaw = Mathf.Atan2(p.x, p.z);
        float side = Mathf.Sign(yaw);
        float angle = yaw * side;
        // The range is the full cone, so half of it applies to each side; 45° gives ±22.5°.
        float range = m_LookAtAngleRange * Mathf.Deg2Rad * 0.5f;
        if(angle > range) {
            float py = p.y;
            p.y = 0.0f;
            float magnitude = p.magnitude;
            float r = range * side;
            // The point is put on the cone edge with the same horizontal distance and height kept,
            // and the side set by the sign.
            Vector3 clamped = new Vector3( magnitude * Mathf.Sin(r), py, magnitude * Mathf.Cos(r) );
            return clamped;
        }else{
            return p;
        }
    }

    private void SetupAnimationOverrides() {
        // A new override controller is only created when at least one clip is supplied.
        if(m_SeatedIdleOverride != null || m_SeatedEngagedOverride != null) {
            m_OverrideController = new AnimatorOverrideController(m_Animator.runtimeAnimatorController);
            m_Animator.runtimeAnimatorController = m_OverrideController;
            List<KeyValuePair<AnimationClip, AnimationClip>> clip_list = new List<KeyValuePair<AnimationClip, AnimationClip>>();
            if(m_SeatedIdleOverride != null) {
                clip_list.Add(new KeyValuePair<AnimationClip, AnimationClip>(m_OverrideController["SeatedIdle"], m_SeatedIdleOverride));
            }
            if(m_SeatedEngagedOverride != null) {
                clip_list.Add(new KeyValuePair<AnimationClip, AnimationClip>(m_OverrideController["SeatedEngaged"], m_SeatedEngagedOverride));
            }
            m_OverrideController.ApplyOverrides(clip_list);
        }
    }
	
	/// Get our animator.
	/// Our animator.
	public Animator GetAnimator() {
		return m_Animator;
	}

	/// Check to see if we're at idle. Useful for synchronization.
	/// true if in our idle state, otherwise false.
	public bool IsIdleAnimation() {
		return (m_Animator.GetCurrentAnimatorStateInfo(0).shortNameHash == s_IdleStateHash);
	}

	/// Get the activation factor for our current walking animation. Useful for synchronization.
	/// active factor. Range: [0, 1]
	public float GetWalkAnimationActivation() {
		if(m_Animator.GetCurrentAnimatorStateInfo(0).shortNameHash == s_WalkStateHash) {
			AnimatorTransitionInfo transition_info = m_Animator.GetAnimatorTransitionInfo(0);
			// While leaving Walk, the activation falls from 1 to 0 over the transition.
			return 1.0f - transition_info.normalizedTime;
		}
		if(m_Animator.GetNextAnimatorStateInfo(0).shortNameHash == s_WalkStateHash) {
			return m_Animator.GetAnimatorTransitionInfo(0).normalizedTime;
		}
		return 0.0f;
	}

	/// Check to see if we're in the sitting transition animation.
	/// true if in the sitting transition animation, otherwise false.
	public bool IsSittingAnimation() {
		return (m_Animator.GetCurrentAnimatorStateInfo(0).shortNameHash == s_SittingStateHash);
	}
	
	/// Check to see if we're in the seated idle animation.
	/// true if in the seated idle animation, otherwise false.
	public bool IsSeatedAnimation() {
		return (m_Animator.GetCurrentAnimatorStateInfo(0).shortNameHash == s_SeatedStateHash);
	}
	
	/// Check to see if we're in an animation related to taking a gun.
	/// true if in such an animation, false otherwise.
	public bool IsGunAnimation() {
		// Without a robot there is no spawn to hold a gun, as Update's seat lookup allows.
		if(m_Robot != null && m_Robot.GetRobotSpawn().GetGunAttach() == RobotSpawn.GunAttach.Hand) {
			AnimatorStateInfo state_info = m_Animator.GetCurrentAnimatorStateInfo(0);
			int id = state_info.shortNameHash;
			if(Array.IndexOf(s_GunAnimationHashList, id) >= 0) {
				return true;
			}
		}
		return false;
	}
	
	/// Get the current animator state's normalized time value.
	/// The normalized time.
	public float GetStateNormalizedTime() {
		return m_Animator.GetCurrentAnimatorStateInfo(0).normalizedTime;
	}

	/// Set the animation speed.
	/// Speed to set.
	public void SetSpeed(float _speed) {
		m_Animator.SetFloat("Speed", _speed);
	}

	/// Trigger a left-turn animation.
	public void TriggerTurnLeft() {
		m_Animator.SetTrigger("TurnLeft");
	}
	
	/// Trigger a right-turn animation.
	public void TriggerTurnRight() {
		m_Animator.SetTrigger("TurnRight");
	}

	/// Set if the robot should be seated or not.
	/// true if the robot should be seated, otherwise false.
	public void SetSeated(bool _seated) {
		m_Animator.SetBool("Seated", _seated);
	}
	
	/// Set a bool field on the animator.
	public void SetBool(string _field, bool _value) {
		m_Animator.SetBool(_field, _value);
	}
	
	/// Set the animation state so that it's instantly at the seated idle state.
	public void SnapToSeated() {
		m_Animator.Play("Seated");
		m_LookAtWeight = 1.0f;
		m_ArmLockWeight = 1.0f;
	}
	
	/// Set the target engaged weight for the robot. Robots at full engagement
	/// are relegated to a more expression-only animation state.
	public void SetEngagedWeight(float _weight) {
		m_TargetEngageWeight = _weight;
	}
	
	/// Set an override pose to use.
	public void SetOverridePose(AnimationClip _idle, AnimationClip _engaged) {
		m_SeatedIdleOverride = _idle;
		m_SeatedEngagedOverride = _engaged;
	}
	
	/// Set the look-at target to use.
	public void SetLookAtTarget(Transform _transform) {
		m_LookAtTarget = _transform;
	}
	
	/// Clear the look-at target to use.
	public void ClearLookAtTarget() {
		m_LookAtTarget = null;
	}
	
	/// Apply a set of overridden parameters.
	/// Params.
	public void ApplyOverrideAmbientParams(AmbientParams _param) {
		// Only fields that are zero or higher override the defaults; -1 keeps the current value.
		m_AmbientParams.m_BreathIntensity = (_param.m_BreathIntensity >= 0.0f) ? _param.m_BreathIntensity : m_AmbientParams.m_BreathIntensity;
		m_AmbientParams.m_BreathSpeed = (_param.m_BreathSpeed >= 0.0f) ? _param.m_BreathSpeed : m_AmbientParams.m_BreathSpeed;
		m_AmbientParams.m_MovementIntensity = (_param.m_MovementIntensity >= 0.0f) ? _param.m_MovementIntensity : m_AmbientParams.m_MovementIntensity;
		m_AmbientParams.m_MovementSpeed = (_param.m_MovementSpeed >= 0.0f) ? _param.m_MovementSpeed : m_AmbientParams.m_MovementSpeed;
	}
}
