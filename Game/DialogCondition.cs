/*
 * Stores one dialog condition: a Condition kind and the string parameters the kinds use, with
 * getters for reading and Editor-prefixed setters for tooling. EditorClone copies all five fields.
 */
using System;

[Serializable]
public class DialogCondition
{
	/// <summary>
	/// Stored by integer value, so append new members; DialogNode.CheckNodeStartDisabled checks for
	/// ManualUnlock and GetFocusPointCondition checks for FocusPoint.
	/// </summary>
	public enum Condition
	{
		FocusPoint,
		ManualUnlock,
		ObjectiveComplete,
		ObjectiveNotComplete,
		VariableSet,
		VariableNotSet,
		RobotPresent,
		RobotNotPresent,
		RobotDeparted,
	}

	[UnityEngine.SerializeField] private Condition m_Condition;
	[UnityEngine.SerializeField] private string m_FocusPoint = string.Empty;
	[UnityEngine.SerializeField] private string m_ObjectiveId = string.Empty;
	[UnityEngine.SerializeField] private string m_VariableName = string.Empty;
	[UnityEngine.SerializeField] private string m_RobotSpawnId = string.Empty;

	public Condition GetCondition()
	{
		return m_Condition;
	}

	public string GetFocusPoint()
	{
		return m_FocusPoint;
	}

	public string GetObjectiveId()
	{
		return m_ObjectiveId;
	}

	public string GetVariableName()
	{
		return m_VariableName;
	}

	public string GetRobotSpawnId()
	{
		return m_RobotSpawnId;
	}

	public void EditorSetCondition(Condition _condition)
	{
		m_Condition = _condition;
	}

	public void EditorSetFocusPoint(string _focus_point)
	{
		m_FocusPoint = _focus_point;
	}

	public void EditorSetObjectiveId(string _objective_id)
	{
		m_ObjectiveId = _objective_id;
	}

	public void EditorSetVariableName(string _variable_name)
	{
		m_VariableName = _variable_name;
	}

	public void EditorSetRobotSpawnId(string _robot_spawn_id)
	{
		m_RobotSpawnId = _robot_spawn_id;
	}

	public DialogCondition EditorClone()
	{
		// Every field is an enum or an immutable string, so this field-by-field copy shares
		// nothing mutable with the source.
		DialogCondition clone = new DialogCondition
		{
			m_Condition = this.m_Condition,
			m_FocusPoint = this.m_FocusPoint,
			m_ObjectiveId = this.m_ObjectiveId,
			m_VariableName = this.m_VariableName,
			m_RobotSpawnId = this.m_RobotSpawnId,
		};

		return clone;
	}
}
