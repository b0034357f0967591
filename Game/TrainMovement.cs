/*
 * Moves the train along the track generator each frame by m_Speed times deltaTime, under a small
 * state machine. Public calls pick the state. StartMoving ramps from zero to m_MaxSpeed and then
 * travels at that speed. RequestStation advances with the generator's flag set. StopAtStation
 * cruises until the distance to the next station drops below the braking distance, then brakes to
 * land on the station and stops. SetState also sets the speed: zero for Stopped and Accelerating,
 * and m_MaxSpeed for every other state, so entering any other state snaps to full speed.
 */
using UnityEngine;

public class TrainMovement : MonoBehaviour
{
	private enum InternalState
	{
		Stopped,
		Accelerating,
		Travelling,
		StationRequested,
		WaitingToSlow,
		Decelerating,
	}

	private InternalState m_State = InternalState.Stopped;

	[SerializeField]
	private float m_MaxSpeed = 100.0f;

	[SerializeField]
	private float m_Acceleration = 100.0f;

	[SerializeField]
	private float m_Deceleration = 100.0f;

	private float m_Speed = 0.0f;

	//------------------------------------------------------------------------//
	private void SetState(InternalState _state)
	{
		m_State = _state;

		switch(m_State)
		{
			case InternalState.Stopped:
			{
				m_Speed = 0.0f;
			}
			break;

			case InternalState.Accelerating:
			{
				m_Speed = 0.0f;
			}
			break;

			case InternalState.Travelling:
			{
				m_Speed = m_MaxSpeed;
			}
			break;

			case InternalState.StationRequested:
			{
				m_Speed = m_MaxSpeed;
			}
			break;

			case InternalState.WaitingToSlow:
			{
				m_Speed = m_MaxSpeed;
			}
			break;

			case InternalState.Decelerating:
			{
				m_Speed = m_MaxSpeed;
			}
			break;
		}
	}

	//------------------------------------------------------------------------//
	private void Update()
	{
		TrainManager train = LevelUtil.GetTrainManager();
		TrackGenerator generator = train.GetTrackGenerator();

		float delta_time = Time.deltaTime;

		switch(m_State)
		{
			case InternalState.Stopped:
				break;

			case InternalState.Accelerating:
			{
				// Speed is capped at the maximum, and reaching it switches to Travelling; this
				// frame still advances at the capped speed.
				m_Speed = Mathf.Min(m_Speed + m_Acceleration * delta_time, m_MaxSpeed);
				if(m_Speed >= m_MaxSpeed)
				{
					SetState(InternalState.Travelling);
				}

				generator.AdvancePosition(m_Speed * delta_time, false);
			}
			break;

			case InternalState.Travelling:
				generator.AdvancePosition(m_Speed * delta_time, false);
				break;

			case InternalState.StationRequested:
				// Only this state passes true to AdvancePosition.
				generator.AdvancePosition(m_Speed * delta_time, true);
				break;

			case InternalState.WaitingToSlow:
			{
				generator.AdvancePosition(m_Speed * delta_time, false);

				float dist_to_station = generator.GetDistanceToNextStation();
				// Only a positive remaining distance can start braking.
				if(dist_to_station > 0.0f)
				{
					float stop_dist = CalculateStopDistance();
					if(dist_to_station < stop_dist)
					{
						SetState(InternalState.Decelerating);
					}
				}
			}
			break;

			case InternalState.Decelerating:
			{
				float dist_to_station = generator.GetDistanceToNextStation();
				// Braking needed to stop in the remaining distance, v² / 2d, scaled by 0.9 and
				// clamped to 1 to 2 times m_Deceleration; e.g. speed 100 with 40 left gives 125 ×
				// 0.9 = 112.5.
				float max_accel = Mathf.Max((m_Speed * m_Speed) / (2.0f * dist_to_station) * 0.9f, 0.0f);
				float accel = Mathf.Clamp(max_accel, m_Deceleration, m_Deceleration * 2.0f);
				// Speed never falls below 1% of the maximum, so the train keeps creeping until it
				// reaches the station.
				m_Speed = Mathf.Max(m_Speed - accel * delta_time, m_MaxSpeed * 0.01f);

				// Capping the step at the remaining distance keeps the train from passing the
				// station; with zero distance left the step is zero and the check below stops it.
				float advance = Mathf.Min(m_Speed * delta_time, dist_to_station);
				if(advance > 0.0f)
				{
					generator.AdvancePosition(advance, false);
				}

				if(advance >= dist_to_station || m_Speed <= 0.0f)
				{
					SetState(InternalState.Stopped);
				}
			}

			break;
		}
	}

	//------------------------------------------------------------------------//
	private float CalculateStopDistance()
	{
		// Braking distance v² / 2a at m_Deceleration; e.g. speed 100 and deceleration 100 take 1 s
		// and cover 50.
		float time_to_stop = m_Speed / m_Deceleration;
		float dist = 0.5f * m_Speed * time_to_stop;

		return dist;
	}

	//------------------------------------------------------------------------//
	private float GetAccelParam()
	{
		if(m_State == InternalState.Accelerating)
		{
			return 1.0f;
		}

		else if(m_State == InternalState.Decelerating)
		{
			return -1.0f;
		}

		return 0.0f;
	}

	//------------------------------------------------------------------------//
	public void Stop()
	{
		SetState(InternalState.Stopped);
	}

	//------------------------------------------------------------------------//
	public void StartMoving()
	{
		SetState(InternalState.Accelerating);
	}

	//------------------------------------------------------------------------//
	public void SetTravelling()
	{
		SetState(InternalState.Travelling);
	}

	//------------------------------------------------------------------------//
	public bool IsTravelling()
	{
		return m_State == InternalState.Travelling;
	}

	//------------------------------------------------------------------------//
	public void RequestStation()
	{
		SetState(InternalState.StationRequested);
	}

	//------------------------------------------------------------------------//
	public bool IsReadyForStation()
	{
		TrainManager train = LevelUtil.GetTrainManager();
		TrackGenerator generator = train.GetTrackGenerator();

		return generator.IsReadyForStation();
	}

	//------------------------------------------------------------------------//
	public void StopAtStation()
	{
		SetState(InternalState.WaitingToSlow);
	}

	//------------------------------------------------------------------------//
	public bool IsStopped()
	{
		return m_State == InternalState.Stopped;
	}

	//------------------------------------------------------------------------//
	public float CalculateStopTime()
	{
		// Assumes constant m_Deceleration; the Decelerating state may brake up to twice as hard,
		// so the actual stop can be shorter.
		float time_to_stop = m_Speed / m_Deceleration;

		return time_to_stop;
	}

	//------------------------------------------------------------------------//
	public float GetSpeedParam()
	{
		// Fraction of maximum speed, e.g. 50 of 100 gives 0.5.
		return m_Speed / m_MaxSpeed;
	}
}
