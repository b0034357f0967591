/*
 * Holds the inspector-set spawn data for one robot: its appearance overrides, gun attachment,
 * enter and exit sides and timings, seat, and the conditions that decide when it spawns and
 * leaves. The sequence and character indices are not serialized; they are assigned at runtime
 * through SetSequence, and CheckSpawnCondition rejects every sequence but that one before it looks
 * at any conditions. Both the spawn check and the exit check go through CheckConditionList, which
 * combines the RobotCondition results with All or Any logic. GetRobotId reads the dialog data's
 * name, so SetDialogData or a serialized reference must supply it first.
 */
using System;
using UnityEngine;

// A host of this data is meant to hold realized gameplay instanced robots.
[Serializable]
//! class RobotSpawn
public class RobotSpawn
//! \cond
{
	[SerializeField]
	private string m_RobotId;
	[SerializeField]
	private DialogData m_DialogData;
	/// <summary>
	/// The enter time and the exit stand and leave times default to -1 when they are not set in the
	/// inspector. How a negative value is treated is up to the callers of the getters.
	/// </summary>
	[SerializeField]
	private float m_EnterTime = -1.0f;
	[SerializeField]
	private ConditionLogic m_SpawnConditionLogic;
	[SerializeField]
	private RobotCondition[] m_SpawnConditionList;
	[SerializeField]
	private ConditionLogic m_ExitConditionLogic;
	[SerializeField]
	private RobotCondition[] m_ExitConditionList;
	[SerializeField]
	private string m_Profession;
	[SerializeField]
	private string m_NamePrefix;
	[SerializeField]
	private string m_OverrideName;
	[SerializeField]
	private Sprite m_ProfessionIcon;
	[SerializeField]
	private TrainManager.Side m_EnterSide;
	[SerializeField]
	private TrainManager.Side m_ExitSide;
	[SerializeField]
	private TrainManager.Seat m_Seat;
	[SerializeField]
	private GameObject m_OverrideHeadPrefab;
	[SerializeField]
	private Vector3 m_OverrideHeadOffset;
	[SerializeField]
	private Material m_OverrideBodyMaterial;
	[SerializeField]
	private Material m_OverrideHeadMaterial;
	[SerializeField]
	private AnimationClip m_OverridePose;
	[SerializeField]
	private AnimationClip m_OverrideEngagedPose;
	[SerializeField]
	private RobotAnimation.AmbientParams m_AmbientParams;
	[SerializeField]
	private GunAttach m_GunAttach;
	[SerializeField]
	private Vector3 m_GunAttachOffset;
	[SerializeField]
	private float m_ExitStandTime = -1.0f;
	[SerializeField]
	private float m_ExitLeaveTime = -1.0f;
	[SerializeField]
	private string m_AudioKey = string.Empty;

	/// <summary>
	/// Not serialized, so it stays 0 until SetSequence runs. Until then, CheckSpawnCondition(0) can
	/// match this spawn.
	/// </summary>
	private int m_SequenceIndex;
	private int m_CharacterIndex;

	public string GetRobotId()
	{
		// Joining the dialog name and the robot id keeps ids from different dialogs apart; dialog
		// "Intro" with robot id "A" gives "Intro_A". A null m_DialogData throws here.
		return this.m_DialogData.name + "_" + this.m_RobotId;
	}

	public void SetDialogData(DialogData _data)
	{
		this.m_DialogData = _data;
	}

	public DialogData GetDialogData()
	{
		return this.m_DialogData;
	}

	public bool CheckSpawnCondition(int _sequence_index)
	{
		// The sequence must match before any condition is evaluated. With m_SequenceIndex 2, a
		// call for sequence 1 returns false even when every condition would pass.
		if (this.m_SequenceIndex != _sequence_index)
		{
			return false;
		}
		//! \note Robots without explicit spawn conditions will always spawn
		//! in their defined sequence. Having a sequence without any spawns
		//! will result in the filler state.
		if(this.m_SpawnConditionList.Length <= 0 )
		{
			return true;
		}
		return this.CheckConditionList(this.m_SpawnConditionLogic, this.m_SpawnConditionList);
	}

	public bool CheckExitCondition()
	{
		// This is the opposite of the spawn case: an empty exit list means the robot never leaves
		// by condition, because this returns false.
		if (this.m_ExitConditionList.Length <= 0 )
		{
			return false;
		}
		return this.CheckConditionList(this.m_ExitConditionLogic, this.m_ExitConditionList);
	}

	/// <summary>
	/// Both indices are written together and only here; the sequence index gates
	/// CheckSpawnCondition.
	/// </summary>
	public void SetSequence(int _sequence_index, int _character_index)
	{
		this.m_SequenceIndex = _sequence_index;
		this.m_CharacterIndex = _character_index;
	}

	public int GetSequenceIndex()
	{
		return this.m_SequenceIndex;
	}

	public int GetCharacterIndex()
	{
		return this.m_CharacterIndex;
	}

	public string GetProfession()
	{
		return this.m_Profession;
	}

	public string GetOverrideName()
	{
		return this.m_OverrideName;
	}

	public string GetNamePrefix()
	{
		return this.m_NamePrefix;
	}

	public Sprite GetProfessionIcon()
	{
		return this.m_ProfessionIcon;
	}

	public GameObject GetOverrideHeadPrefab()
	{
		return this.m_OverrideHeadPrefab;
	}

	public Vector3 GetOverrideHeadOffset()
	{
		return this.m_OverrideHeadOffset;
	}

	public Material GetOverrideBodyMaterial()
	{
		return this.m_OverrideBodyMaterial;
	}

	public Material GetOverrideHeadMaterial()
	{
		return this.m_OverrideHeadMaterial;
	}

	public AnimationClip GetOverridePose()
	{
		return this.m_OverridePose;
	}

	public AnimationClip GetOverrideEngagedPose()
	{
		return this.m_OverrideEngagedPose;
	}

	public TrainManager.Side GetEnterSide()
	{
		return this.m_EnterSide;
	}

	public float GetEnterTime()
	{
		return this.m_EnterTime;
	}

	public TrainManager.Side GetExitSide()
	{
		return this.m_ExitSide;
	}

	public float GetExitStandTime()
	{
		return this.m_ExitStandTime;
	}

	public float GetExitLeaveTime()
	{
		return this.m_ExitLeaveTime;
	}

	public TrainManager.Seat GetSeat()
	{
		return this.m_Seat;
	}

	public RobotAnimation.AmbientParams GetAmbientParams()
	{
		return this.m_AmbientParams;
	}

	public GunAttach GetGunAttach()
	{
		return this.m_GunAttach;
	}

	public Vector3 GetGunAttachOffset()
	{
		return this.m_GunAttachOffset;
	}

	public string GetAudioKey()
	{
		return this.m_AudioKey;
	}

	private bool CheckConditionList(ConditionLogic _logic, RobotCondition[] _condition_list)
	{
		// All stops at the first false and Any stops at the first true, so later conditions are
		// not checked. For the results [true, false], All gives false and Any gives true. The
		// callers only reach this with a non-empty list.
		switch (_logic)
		{
			case ConditionLogic.All:
				foreach (RobotCondition rc in _condition_list)
				{
					if (!rc.CheckCondition())
					{
						return false;
					}
				}
				return true;
			case ConditionLogic.Any:
				foreach (RobotCondition rc in _condition_list)
				{
					if (rc.CheckCondition())
					{
						return true;
					}
				}
				return false;
			default:
				// Any serialized logic value outside All and Any counts as not met.
				return false;
		}
	}

	/// <summary>
	/// In SpawnableRobot.SetupFromSpawn, None skips creating a gun, Hip parents it to the hip joint
	/// and Hand to the hand joint.
	/// </summary>
	public enum GunAttach
	{
		None,
		Hip,
		Hand
	}

	private enum ConditionLogic
	{
		All,
		Any
	}
}
//! \endcond
