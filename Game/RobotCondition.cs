/*
 * Evaluates one serializable condition against level state. CheckCondition picks the query named
 * by m_Condition and passes it only the matching string field, so the other string fields are
 * ignored for that condition; the result may then be negated.
 */
using UnityEngine;

[System.Serializable]
public class RobotCondition {
	
	public enum Condition {
		True,
		FocusPointEverUnlocked,
		ObjectiveComplete,
		VariableSet,
		RobotPresent,
		RobotDeparted,
	}
	
	[SerializeField] private Condition m_Condition = Condition.True;
	[SerializeField] private bool m_Inverted = false;
	[SerializeField] private string m_FocusPoint = string.Empty;
	[SerializeField] private string m_ObjectiveId = string.Empty;
	[SerializeField] private string m_VariableName = string.Empty;
	[SerializeField] private string m_RobotId = string.Empty;
	
	/// <summary>
	/// Starts from false, so an enum value with no case returns false before inversion; with
	/// m_Inverted set, Condition.True yields false.
	/// </summary>
	public bool CheckCondition() {
		bool result = false;
		switch(m_Condition) {
			case Condition.True: {
				result = true;
				break;
			}
			case Condition.FocusPointEverUnlocked: {
				FocusPointState focus_point_state = LevelUtil.GetFocusPointState();
				result = focus_point_state.CheckFocusPointEverUnlocked(m_FocusPoint);
				break;
			}
			case Condition.ObjectiveComplete: {
				ObjectiveState objective_state = LevelUtil.GetObjectiveState();
				result = objective_state.IsObjectiveComplete(m_ObjectiveId);
				break;
			}
			case Condition.VariableSet: {
				VariableState variable_state = LevelUtil.GetVariableState();
				result = variable_state.IsVariableSet(m_VariableName);
				break;
			}
			case Condition.RobotPresent: {
				RobotSpawnState robot_spawn_state = LevelUtil.GetRobotSpawnState();
				result = robot_spawn_state.IsRobotPresent(m_RobotId);
				break;
			}
			case Condition.RobotDeparted: {
				RobotSpawnState robot_spawn_state = LevelUtil.GetRobotSpawnState();
				result = robot_spawn_state.IsRobotDeparted(m_RobotId);
				break;
			}
		}
		
		// Inversion applies after every branch, so an inverted RobotPresent check is true whenever
		// IsRobotPresent returns false.
		if(m_Inverted) {
			result = !result;
		}
		
		return result;
	}
}
