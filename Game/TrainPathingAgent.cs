using UnityEngine;

//! class TrainPathingAgent
public class TrainPathingAgent : MonoBehaviour
//! \cond
{
	[SerializeField]
	private Robot m_Robot;
	[SerializeField]
	private RobotAnimation m_RobotAnimation;
	[SerializeField]
	private float m_MaxSpeed = 10.0f;
	[SerializeField]
	private float m_MaxRotationSpeed = 360.0f;
	[SerializeField]
	private float m_RotationAccel = 360.0f;
	[SerializeField]
	private float m_LookForwardTime = 0.5f;
	[SerializeField]
	private float m_StopTime = 0.1f;
	[SerializeField]
	private Transform m_RotationRoot;
	[SerializeField]
	private float m_LinearPathThresh = 1.0f;

	private const float s_AngleThresh = 0.01f;
	private const float s_LinearThresh = 0.01f;

	private InternalState m_State;

	private Transform[] m_Path;
	private Vector4[] m_ControlPath;
	/// <summary>
	/// Path parameter is a float whose integer part is the segment index and fraction is progress
	/// along that segment, e.g. 2.25 is a quarter of the way through segment 2.
	/// </summary>
	private float m_PathParam;

	private float m_TargetPathParam;
	private float m_PathLimit;

	private PathType m_PathType;

	private float m_StartRotation;
	private Vector3 m_StartPosition;

	private float m_RotationSpeed;

	private float m_AnimationParam;

	private bool m_TriggerActivated;

	private float m_Timer;

	/// <summary>
	/// Entering a state sets up its values; Update then drives each state frame by frame.
	/// </summary>
	private void SetState(InternalState _state)
	{
		m_State = _state;

		switch (m_State)
		{
			case InternalState.Inactive:
				break;
			case InternalState.Idle:
				break;
			case InternalState.Walking:
				m_RotationSpeed = 0.0f;
				// For entry the last path node is the seat, so walking targets the second-to-last
				// node, backed off by the distance covered during the stop time. With max speed 10
				// and stop time 0.1 the target sits 1 unit before that node.
				if (m_PathType == PathType.Enter)
				{
					float distance = m_MaxSpeed * m_StopTime;
					m_TargetPathParam = DecrementPathParam(m_Path.Length - 2, distance);
					m_PathLimit = m_Path.Length - 2;
				}
				else
				{
					// Exit walks the full path, including the extra node appended two units along
					// z.
					m_TargetPathParam = m_Path.Length;
					m_PathLimit = m_TargetPathParam;
				}
				m_RobotAnimation.SetSpeed(1.0f);
				break;
			case InternalState.Stopping:
				m_RobotAnimation.SetSpeed(0.0f);
				break;
			case InternalState.Turn:
				m_AnimationParam = 0.0f;
				m_TriggerActivated = false;
				break;
			case InternalState.Sitting:
				m_StartPosition = transform.position;
				m_StartRotation = transform.localEulerAngles.y;
				m_AnimationParam = 0.0f;
				m_RobotAnimation.SetSeated(true);
				break;
			case InternalState.Seated:
				break;
			case InternalState.InStation:
				break;
			case InternalState.Standing:
				m_RobotAnimation.SetSeated(false);
				break;
		}
	}

	private void Update()
	{
		float dt = Time.deltaTime;
		switch (m_State)
		{
			case InternalState.Inactive:
				break;
			case InternalState.Idle:
				break;
			case InternalState.Walking:
				float walk_activation = m_RobotAnimation.GetWalkAnimationActivation();
				// Motion waits until the walk animation has blended in, so the robot does not
				// slide before its legs move.
				if (walk_activation > 0.0f)
				{
					AdvancePosition(m_MaxSpeed, dt);
				
					if (m_PathParam >= m_TargetPathParam)
					{
						if (m_PathType == PathType.Exit)
						{
							SetState(InternalState.InStation);
						}
						else
						{
							SetState(InternalState.Stopping);
						}
					}
				}
				break;
			case InternalState.Stopping:
				float activation = m_RobotAnimation.GetWalkAnimationActivation();
				if (activation > 0.0f)
				{
					// Speed scales with the fading walk activation so the robot eases to a stop
					// instead of halting at once.
					AdvancePosition(m_MaxSpeed * activation, dt);
				}
				if (m_RobotAnimation.IsIdleAnimation())
				{
					if (m_PathType == PathType.Exit)
					{
						SetState(InternalState.Inactive);
					}
					else
					{
						SetupTurn();
					}
				}
				break;
			case InternalState.Turn:
				// The turn trigger first leaves the idle animation; only a later return to idle
				// means the turn has finished.
				if (!m_TriggerActivated)
				{
					// Becomes activated when setting trigger back to idle animation.
					if (!m_RobotAnimation.IsIdleAnimation())
					{
						m_TriggerActivated = true;
					}
				}
				else if (m_RobotAnimation.IsIdleAnimation())
				{
					// Orient towards the direction from end exit to first seat.
					transform.rotation = m_RobotAnimation.transform.rotation;
					m_RobotAnimation.transform.localRotation = Quaternion.identity;

					SetState(InternalState.Sitting);
				}
				break;
			case InternalState.Sitting:
				if ( m_RobotAnimation.IsSittingAnimation() )
				{
					float state_time = m_RobotAnimation.GetStateNormalizedTime();
					// Max keeps the lerp from moving backward if the normalized time drops, for
					// example on an animator transition.
					m_AnimationParam = Mathf.Max(m_AnimationParam, state_time);

					// Snap to seat by the last 50% of the animation.
					float seat_param = Mathf.Min(m_AnimationParam * 2.0f, 1.0f);

					Transform seat = m_Path[m_Path.Length - 1];

					transform.position = Vector3.Lerp(m_StartPosition, seat.position, seat_param);
					
					float rotation = Mathf.LerpAngle(m_StartRotation, seat.eulerAngles.y, seat_param);
					transform.eulerAngles = new Vector3(0.0f, rotation, 0.0f);
				}

				// Can't transition to stopped state at specific time.
				if (m_RobotAnimation.IsSeatedAnimation())
				{
					SetState(InternalState.Seated);
				}
				break;
			case InternalState.Seated:
				// Force in case of animation expended.
				m_Robot.DoGunSwap();
				break;
			case InternalState.InStation:
				Vector3 displacement = new Vector3(0.0f, 0.0f, 1.0f);
				transform.position += displacement * m_MaxSpeed * dt;
				RotateTowardsDirection(displacement, dt);
				break;
			case InternalState.Standing:
				if (m_RobotAnimation.IsIdleAnimation())
				{
					m_Timer -= dt;
					if (m_Timer <= 0.0f)
					{
						SetState(InternalState.Walking);
					}
				}
				break;
		}
	}

	/// <summary>
	/// The first node is replaced by the current position so the curve starts where the robot
	/// stands, not at the door node.
	/// </summary>
	public void StartEntrance()
	{
		TrainManager train_manager = LevelUtil.GetTrainManager();
		TrainPathing train_pathing = train_manager.GetTrainPathing();
		RobotSpawn robot_spawn = m_Robot.GetRobotSpawn();
		m_Path = train_pathing.CalculateEnterPath(robot_spawn.GetEnterSide(), robot_spawn.GetSeat());
		
		int path_length = m_Path.Length;
		Vector3[] pos_path = new Vector3[path_length];
		for (int path_index = 0; path_index < path_length; path_index++)
		{
			if (path_index == 0)
			{
				pos_path[path_index] = transform.position;
			}
			else
			{
				pos_path[path_index] = m_Path[path_index].position;
			}
		}

		m_ControlPath = GenerateControlPath(pos_path);

		m_PathParam = 0.0f;
		m_PathType = PathType.Enter;
		SetState(InternalState.Walking);
	}

	public void StartExit(float _delay_time)
	{
		TrainManager train_manager = LevelUtil.GetTrainManager();
		TrainPathing train_pathing = train_manager.GetTrainPathing();
		RobotSpawn robot_spawn = m_Robot.GetRobotSpawn();
		m_Path = train_pathing.CalculateExitPath(robot_spawn.GetSeat(), robot_spawn.GetExitSide());

		int path_length = m_Path.Length;
		// One extra point two units further along z extends the curve past the exit, so the spline
		// has a node to bend toward and the robot keeps walking out.
		Vector3[] pos_path = new Vector3[path_length + 1];
		for (int path_index = 0; path_index < path_length; path_index++)
		{
			pos_path[path_index] = m_Path[path_index].position;
		}

		pos_path[path_length] = pos_path[path_length - 1];
		pos_path[path_length].z += 2.0f;
		m_ControlPath = GenerateControlPath(pos_path);

		// Standing counts this delay down only while idle, then switches to walking.
		m_Timer = _delay_time;
		m_PathParam = 0.0f;
		m_PathType = PathType.Exit;
		SetState(InternalState.Standing);
	}

	public void SnapToSeat()
	{
		TrainManager train_manager = LevelUtil.GetTrainManager();
		TrainPathing train_pathing = train_manager.GetTrainPathing();
		RobotSpawn robot_spawn = m_Robot.GetRobotSpawn();

		Transform seat = train_pathing.GetSeatTransform(robot_spawn.GetSeat());
		transform.position = seat.position;
		transform.rotation = seat.rotation;

        m_RobotAnimation.SetSpeed(0.0f);
        m_RobotAnimation.SetSeated(true);
        m_RobotAnimation.SnapToSeated();

		m_Robot.DoGunSwap();
    }

	public bool IsEntranceDone()
	{
		return m_State == InternalState.Seated;
	}

	public bool IsExitDone()
	{
		// Exit is done once the param passes the last real node, before the appended extension is
		// reached.
		return m_State == InternalState.Walking && m_PathParam >= m_Path.Length - 1.0f;
	}

	public void MoveToStation()
	{
		SetState(InternalState.InStation);
	}

	private void SetupTurn()
	{
		float start_angle = transform.eulerAngles.y;
		m_StartRotation = start_angle;
		
		Transform end_seat = m_Path[m_Path.Length - 1];		
		float end_angle = end_seat.eulerAngles.y;
		float delta_angle = Mathf.DeltaAngle(start_angle, end_angle);

		// The sign of the shortest signed angle picks the turn direction; zero turns right.
		if (delta_angle < 0.0f)
		{
			m_RobotAnimation.TriggerTurnLeft();
		}
		else
		{
			m_RobotAnimation.TriggerTurnRight();
		}

		SetState(InternalState.Turn);
	}

	/// <summary>
	/// Rotation speed ramps up at the acceleration per second and is capped by a deceleration limit
	/// that shrinks with the remaining angle, with a floor of one tenth of max. At 90 degrees left,
	/// with max 360 and acceleration 360, the cap is 90 degrees per second.
	/// </summary>
	private void RotateTowardsDirection(Vector3 _direction, float _time_step)
	{
		// Compute yaw angle (Y-axis) from direction, in degrees.
		float angle = Mathf.Atan2(_direction.x, _direction.z) * Mathf.Rad2Deg;

		// Compute speed necessary to rotate to target angle.
		Vector3 euler_angles = transform.eulerAngles;
		float delta_angle = Mathf.DeltaAngle(euler_angles.y, angle);

		float angle_sign = Mathf.Sign(delta_angle);
		float angle_mag = delta_angle * angle_sign;

		if (delta_angle * m_RotationSpeed < 0.0f)
		{
			// If we're somehow moving in opposite direction, reset.
			m_RotationSpeed = 0.0f;
		}

		// Compute deceleration speed (magnitude) needed for current angle mag and the max.
		float normalized_angle = angle_mag / m_MaxRotationSpeed;
		float deceleration = Mathf.Max(normalized_angle * m_RotationAccel, m_MaxRotationSpeed * 0.1f);

		// Increment speed.
		float speed = m_RotationSpeed * angle_sign;

		speed = Mathf.Min(speed + m_RotationAccel * _time_step, deceleration);

		m_RotationSpeed = speed * angle_sign;

		// Compute new angle, clamped at target angle.
		float step_angle = Mathf.Min(speed * _time_step, angle_mag) * angle_sign;

		// Update rotation.
		euler_angles.y = MathUtil.AddAngle(euler_angles.y, step_angle);
		transform.eulerAngles = euler_angles;
	}

	private void AdvancePosition(float _speed, float _time_step)
	{
		float distance = _speed * _time_step;
		m_PathParam = IncrementPathParam(m_PathParam, distance);
		// The limit keeps entry walking from running past the node before the seat.
		m_PathParam = Mathf.Min(m_PathParam, m_PathLimit);
		Vector3 position = GetPositionForParam(m_ControlPath, m_PathParam);
		transform.position = position;

		Vector3 direction;

		// Heading is taken from a point ahead on the curve, at the look-forward time multiplied by
		// the speed, so the robot turns into bends early.
		float forward_param = IncrementPathParam(m_PathParam, m_LookForwardTime * _speed);
		if (m_PathType == PathType.Enter && forward_param >= m_TargetPathParam)
		{
			// Prevent drifting into incorrect direction as paths resolve.
			Transform penultimate_transform = m_Path[m_Path.Length - 3];
			Transform final_transform = m_Path[m_Path.Length - 2];
			direction = final_transform.position - penultimate_transform.position;
		}
		else
		{
			Vector3 next_position = GetPositionForParam(m_ControlPath, forward_param);
			direction = next_position - position;
		}
		
		RotateTowardsDirection(direction, _time_step);
	}

	// Calculates cumulative distances along path and increments from starting param.
	public float IncrementPathParam(float _param, float _distance)
	{
		int path_length = m_ControlPath.Length - 2;

		float remaining_distance = _distance;
		int path_index = Mathf.FloorToInt(_param);
		float sub_param = _param - path_index;

		while (remaining_distance > 0.0f)
		{
			// The control path has two padding nodes, so path_length counts the real points and
			// path_length - 1 is the last node.
			if (path_index >= path_length - 1)
			{
				path_index = path_length - 1;
				sub_param = 0;
				break;
			}

			Vector4 next = m_ControlPath[path_index + 1];

			// Distance to next node.
			float segment_distance = next.w;

			// Remaining distance in path segment.
			float param_segment_distance = (1.0f - sub_param) * segment_distance;
			
			// If still more distance to walk, traverse to next node.
			if (remaining_distance >= param_segment_distance)
			{
				remaining_distance -= param_segment_distance;

				// Go to next node.
				path_index++;

				// Reset param.
				sub_param = 0;

				// Carry over remaining distance.
				continue;
			}

			// If end of current node's path is not reached, interpolate the path parameter.
			float sub_param_delta = remaining_distance / segment_distance;
			sub_param += sub_param_delta;

			// Done.
			remaining_distance = 0;

			break;
		}

		return path_index + sub_param;
	}

	/// <summary>
	/// Mirror of IncrementPathParam; it clamps to zero at the start of the path.
	/// </summary>
	public float DecrementPathParam(float _param, float _distance)
	{
		float remaining_distance = _distance;
		int path_index = Mathf.FloorToInt(_param);
		float sub_param = _param - path_index;

		while (remaining_distance > 0.0f)
		{
			if (path_index < 0)
			{
				path_index = 0;
				sub_param = 0;
				break;
			}

			Vector4 curr = m_ControlPath[path_index + 1];

			// Distance to next node.
			float segment_distance = curr.w;

			// Remaining distance in path segment.
			float param_segment_distance = sub_param * segment_distance;

			// If still more distance to walk, traverse to next node.
			if (remaining_distance >= param_segment_distance)
			{
				remaining_distance -= param_segment_distance;

				// Go to start of previous node.
				sub_param = 1.0f;

				path_index--;

				// Carry over remaining distance.
				continue;
			}

			// If end of current node's path is not reached, interpolate the path parameter.
			float sub_param_delta = remaining_distance / segment_distance;
			sub_param -= sub_param_delta;

			// Done.
			remaining_distance = 0;

			break;
		}

		return path_index + sub_param;
	}

	// Expands path to include control points.
	private Vector4[] GenerateControlPath(Vector3[] _point_list)
	{
		int point_count = _point_list.Length;
		Vector4[] control_path = new Vector4[point_count + 2];

		for (int index = 0; index < point_count; index++)
		{
			// Offset by one, nodes represent curve between one end and the next start.
			control_path[index + 1] = _point_list[index];
		}

		// Control nodes at the start and end of the curve, for gradient behavior.
		control_path[0] = control_path[1] + (control_path[1] - control_path[2]);
		control_path[point_count + 1] = control_path[point_count] + (control_path[point_count] - control_path[point_count - 1]);

		// Store distance in the 4th component.	
		for (int index = 0; index < point_count + 1; index++)
		{
			control_path[index].w = Vector3.Distance(control_path[index + 1], control_path[index]);
		}

		return control_path;
	}

	public Vector3 GetPositionForParam(Vector4[] _control_path, float _param)
	{
		int path_index = Mathf.FloorToInt(_param);
		float curve_param = _param - path_index;

		// Past the end, the result is pinned to the final real point.
		if (path_index >= _control_path.Length - 3)
		{
			// Prevent pushing b, c past the last control node.
			path_index = _control_path.Length - 4;
			curve_param = 1.0f;
		}
		
		Vector3 b = _control_path[path_index + 1];
		Vector3 c = _control_path[path_index + 2];
		
		// If distance is within threshold, interpolate linearly.
		if (_control_path[path_index + 1].w < m_LinearPathThresh)
		{
			return Vector3.Lerp(b, c, curve_param);
		}

		// Compute tangent point from three curve basis points and one endpoint as control point.
		Vector3 a = _control_path[path_index];
		Vector3 d = _control_path[path_index + 3];
		Vector3 position = PathFromControlPoints(a, b, c, d, curve_param);

		return position;
	}

	// Computing spline curve between node at "B" and "C", using "A" and "D" element gradients for tangents.
	// (i.e., "A" is previous node, "B" is current node, "C" is the next node, and "D" is node afterwards.)
	public static Vector3 PathFromControlPoints(Vector3 _a, Vector3 _b, Vector3 _c, Vector3 _d, float _t)
	{
		return 0.5f * ((-_a + 3.0f * _b - 3.0f * _c + _d) * (_t * _t * _t)
		               + (2.0f * _a - 5.0f * _b + 4.0f * _c - _d) * (_t * _t)
		               + (-_a + _c) * _t
		               + 2.0f * _b);
	}
	
	private enum InternalState
	{
		Inactive, // No logic.
		Idle, // Target reached, low-energy logic.
		Walking, // Move along path, following curve.
		Stopping, // Slow down and transition to idle.
		Turn,  // When at seat while entering, orient itself towards seat direction.
		Sitting, // Seating animation.
		Seated, // Fully seated, spawning gun.
		InStation, // Walking to station.
		Standing // Wait for start time and start exit.
	}

	private enum PathType
	{
		Enter,
		Exit
	}
}
//! \endcond
