/*
 * Stores one configurable dialog action: an Action kind plus every parameter any kind might need,
 * all serialized together. Runtime code reads them through the Get methods, and editor tooling
 * writes them through the Editor-prefixed setters. The light setting is created on demand the
 * first time it is read or written, so its getter never returns null. EditorClone copies every
 * field, so a duplicated action can be edited on its own.
 */
using System;
using UnityEngine;
using UnityEngine.Video;

[Serializable]
public class DialogAction
{
	/// <summary>
	/// Unity stores enum fields by their integer value, so inserting or reordering members changes
	/// what previously saved actions mean; add new members only at the end.
	/// </summary>
	public enum Action
	{
		AddFocusPoint,
		RemoveFocusPoint,
		RemoveSelf,
		AddOther,
		RemoveOther,
		EndDialog,
		StartObjective,
		AddObjectiveProgress,
		SetVariable,
		ClearVariable,
		SetReplacement,
		CompleteLevel,
		TriggerNextStation,
		PlayVideo,
		DefaultVideo,
		SetLightColor,
		DefaultLight,
		SetEnvironmentText,
		SetEngagePose,
		SetPlayerEngagePose,
		UnlockAchievement,
		SetNamedCamera,
		ClearNamedCamera,
		SetPlayerAnimatorBool,
		SetRobotAnimatorBool,
		SetGunAnimatorBool,
		ClearPlayerAnimatorBool,
		ClearNPCAnimatorBool,
		ClearGunAnimatorBool,
		SetHint,
		ClearHint,
		FasterReadingSpeed,
		SlowerReadingSpeed,
	}

	/// <summary>
	/// Every parameter field below is stored whatever the kind is; changing the kind does not reset
	/// them.
	/// </summary>
	[SerializeField] private Action m_Action;
	[SerializeField] private string m_FocusPoint = string.Empty;
	[SerializeField] private string m_ObjectiveId = string.Empty;
	[SerializeField] private string m_AchievementId = string.Empty;
	[SerializeField] private string m_VariableName = string.Empty;
	[SerializeField] private string m_VariableValue = string.Empty;
	[SerializeField] private string m_NamedCamera = string.Empty;
	[SerializeField] private string m_AnimatorField = string.Empty;
	[SerializeField] private string m_HintId = string.Empty;
	/// <summary>
	/// Starts at -1 and stays there until EditorSetOtherNodeId assigns a node id.
	/// </summary>
	[SerializeField] private int m_OtherNodeId = -1;
	[SerializeField] private VideoClip m_VideoClip = null;
	/// <summary>
	/// Has no initializer, so it can be null; reads and writes go through ValidateLightSetting to
	/// replace null with a default DynamicLightSetting.
	/// </summary>
	[SerializeField] private DynamicLightSetting m_LightSetting;
	[SerializeField] private float m_Weight;
	[SerializeField] private float m_Time;

	public Action GetAction()
	{
		return m_Action;
	}

	public void SetAction(Action _action)
	{
		m_Action = _action;
	}

	public string GetFocusPoint()
	{
		return m_FocusPoint;
	}

	public string GetObjectiveId()
	{
		return m_ObjectiveId;
	}

	public string GetAchievementId()
	{
		return m_AchievementId;
	}

	public string GetVariableName()
	{
		return m_VariableName;
	}

	public string GetVariableValue()
	{
		return m_VariableValue;
	}

	public string GetNamedCamera()
	{
		return m_NamedCamera;
	}

	public string GetAnimatorField()
	{
		return m_AnimatorField;
	}

	public string GetHintId()
	{
		return m_HintId;
	}

	public int GetOtherNodeId()
	{
		return m_OtherNodeId;
	}

	public VideoClip GetVideoClip()
	{
		return m_VideoClip;
	}

	/// <summary>
	/// Reading the setting can change the action, because a null setting is replaced by a new
	/// default one before it is returned.
	/// </summary>
	public DynamicLightSetting GetLightSetting()
	{
		ValidateLightSetting();
		return m_LightSetting;
	}

	/// <summary>
	/// Lazily creates the setting; every light getter and setter calls this first, so none of them
	/// dereferences null.
	/// </summary>
	private void ValidateLightSetting()
	{
		if(m_LightSetting == null)
		{
			m_LightSetting = new DynamicLightSetting();
		}
	}

	public float GetWeight()
	{
		return m_Weight;
	}

	public float GetTime()
	{
		return m_Time;
	}

	public void EditorSetFocusPoint(string _focus_point)
	{
		m_FocusPoint = _focus_point;
	}

	public void EditorSetObjectiveId(string _objective_id)
	{
		m_ObjectiveId = _objective_id;
	}

	public void EditorSetAchievementId(string _achievement_id)
	{
		m_AchievementId = _achievement_id;
	}

	public void EditorSetVariableName(string _variable_name)
	{
		m_VariableName = _variable_name;
	}

	public void EditorSetVariableValue(string _variable_value)
	{
		m_VariableValue = _variable_value;
	}

	public void EditorSetNamedCamera(string _named_camera)
	{
		m_NamedCamera = _named_camera;
	}

	public void EditorSetAnimatorField(string _animator_field)
	{
		m_AnimatorField = _animator_field;
	}

	public void EditorSetHintId(string _hint_id)
	{
		m_HintId = _hint_id;
	}

	public void EditorSetOtherNodeId(int _node_id)
	{
		m_OtherNodeId = _node_id;
	}

	public void EditorSetVideoClip(VideoClip _video_clip)
	{
		m_VideoClip = _video_clip;
	}

	public void EditorSetLightIndex(int _light_index)
	{
		ValidateLightSetting();
		// Each light setter writes one field only, so setting the index on a fresh action leaves
		// color, intensity and range at DynamicLightSetting's defaults.
		m_LightSetting.m_Index = _light_index;
	}

	public void EditorSetLightColor(Color _color)
	{
		ValidateLightSetting();
		m_LightSetting.m_Color = _color;
	}

	public void EditorSetLightIntensity(float _intensity)
	{
		ValidateLightSetting();
		m_LightSetting.m_Intensity = _intensity;
	}

	public void EditorSetLightRange(float _range)
	{
		ValidateLightSetting();
		m_LightSetting.m_Range = _range;
	}

	public void EditorSetWeight(float _weight)
	{
		m_Weight = _weight;
	}

	public void EditorSetTime(float _time)
	{
		m_Time = _time;
	}

	/// <summary>
	/// The video clip is shared with the source; the light setting is copied.
	/// </summary>
	public DialogAction EditorClone()
	{
		// Strings are immutable, so sharing them is harmless. A null light setting stays null here
		// instead of being created. Any new field must also be listed in this initializer, or
		// clones silently get its default.
		DialogAction clone = new DialogAction
		{
			m_Action = this.m_Action,
			m_FocusPoint = this.m_FocusPoint,
			m_ObjectiveId = this.m_ObjectiveId,
			m_AchievementId = this.m_AchievementId,
			m_VariableName = this.m_VariableName,
			m_VariableValue = this.m_VariableValue,
			m_NamedCamera = this.m_NamedCamera,
			m_AnimatorField = this.m_AnimatorField,
			m_HintId = this.m_HintId,
			m_OtherNodeId = this.m_OtherNodeId,
			m_VideoClip = this.m_VideoClip,
			m_LightSetting = (this.m_LightSetting == null) ? null : new DynamicLightSetting
			{
				m_Index = this.m_LightSetting.m_Index,
				m_Color = this.m_LightSetting.m_Color,
				m_Intensity = this.m_LightSetting.m_Intensity,
				m_Range = this.m_LightSetting.m_Range,
			},
			m_Weight = this.m_Weight,
			m_Time = this.m_Time,
		};

		return clone;
	}
}
