/*
 * Hands out the train's track generator, movement, pathing, doors and bottom video player, and
 * owns its lights, video defaults and seat layout. Awake records each light's color, intensity and
 * range as defaults and builds the per-seat look-at map, so it must run before the light or seat
 * calls. Light changes go through ApplyLightSetting, which either sets values at once or runs one
 * lerp coroutine per light index, replacing any that is running. GetSaveGameData captures clip
 * names, current and default lights and door flags, and ApplySaveGameData restores them with no
 * transitions. Static helpers turn a Seat into its side, row and enter or exit order.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.Video;

/// <summary>
/// Target values for one light; m_Index is both its position in TrainManager's light array and its
/// transition coroutine slot.
/// </summary>
[Serializable]
public class DynamicLightSetting
{
	[SerializeField]
	public int		m_Index;

	[SerializeField]
	public Color	m_Color;

	[SerializeField]
	public float	m_Intensity;

	[SerializeField]
	public float	m_Range;
}

public class TrainManager : MonoBehaviour
{
	/// <summary>
	/// Values index the door list and the intro paths; Count gives the number of sides.
	/// </summary>
	public enum Side
	{
		Left,
		Right,

		Count
	}

	/// <summary>
	/// Left seats take 0 to 2 and right seats 3 to 5, each running back to front, which the row and
	/// side helpers rely on.
	/// </summary>
	public enum Seat
	{
		Invalid = -1,
		LeftBack,
		LeftMiddle,
		LeftFront,
		RightBack,
		RightMiddle,
		RightFront,

		Count
	}

	[SerializeField]
	private TrackGenerator m_TrackGenerator;

	[SerializeField]
	private TrainMovement m_TrainMovement;

	[SerializeField]
	private TrainDoor[] m_DoorList;

	[SerializeField]
	private VideoPlayer m_BottomVideoPlayer;

	[SerializeField]
	private Light[] m_LightList;

	[SerializeField]
	private TextScroller m_TextScroller;

	[SerializeField]
	private TrainPathing m_TrainPathing;

	/// <summary>
	/// Clip that DefaultBottomVideoPlayer restores; it starts as the player's clip at Awake.
	/// </summary>
	private VideoClip m_DefaultVideoClip;

	/// <summary>
	/// One default per light, stored at that light's index and restored by DefaultAllLights.
	/// </summary>
	private DynamicLightSetting[] m_DefaultLightList;
	/// <summary>
	/// Running transition for each light index, or null when none is running.
	/// </summary>
	private Coroutine[] m_LightCoroutineList;

	/// <summary>
	/// Indexed by Seat value: LeftFront (2) maps to 0, RightFront (5) to 1 and RightBack (3) to 5.
	/// </summary>
	public static int[] s_SeatEntranceOrder = new int[] { 4, 2, 0, 5, 3, 1 };
	public static int[] s_SeatExitOrder = new int[] { 0, 1, 2, 3, 4, 5 };


	[Serializable]
	private class SeatLookAtTarget
	{
		[SerializeField]
		public Seat			m_Seat;

		[SerializeField]
		public Transform[]	m_TargetList;
	}

	[SerializeField]
	private SeatLookAtTarget[] m_SeatLookAtTargetList;

	/// <summary>
	/// Look-at targets indexed by Seat value; seats absent from the serialized list stay null, and
	/// a later entry for the same seat replaces an earlier one.
	/// </summary>
	private Transform[][] m_SeatLookAtTargetMap;


	//------------------------------------------------------------------------//
	public void Awake()
	{
		// Read before any change, so the defaults are the values the scene starts with.
		m_DefaultVideoClip = m_BottomVideoPlayer.clip;
		m_DefaultLightList = CreateLightSettingsListFromCurrent();
		m_LightCoroutineList = new Coroutine[m_LightList.Length];

		int num_seats = (int)Seat.Count;
		m_SeatLookAtTargetMap = new Transform[num_seats][];
		foreach(SeatLookAtTarget data in m_SeatLookAtTargetList)
		{
			m_SeatLookAtTargetMap[(int)data.m_Seat] = data.m_TargetList;
		}
	}

	//------------------------------------------------------------------------//
	public TrackGenerator GetTrackGenerator()
	{
		return m_TrackGenerator;
	}

	//------------------------------------------------------------------------//
	public TrainMovement GetTrainMovement()
	{
		return m_TrainMovement;
	}

	//------------------------------------------------------------------------//
	public TrainPathing GetTrainPathing()
	{
		return m_TrainPathing;
	}

	//------------------------------------------------------------------------//
	public VideoPlayer GetBottomVideoPlayer()
	{
		return m_BottomVideoPlayer;
	}

	//------------------------------------------------------------------------//
	public TrainDoor GetDoorForSide(Side _side)
	{
		// m_DoorList must follow Side order: Left at 0, Right at 1.
		return m_DoorList[(int)_side];
	}

	//------------------------------------------------------------------------//
	public void SetDefaultBottomVideoClip(VideoClip _clip)
	{
		m_DefaultVideoClip = _clip;
	}

	//------------------------------------------------------------------------//
	public void DefaultBottomVideoPlayer()
	{
		m_BottomVideoPlayer.clip = m_DefaultVideoClip;
	}

	//------------------------------------------------------------------------//
	public void SetDefaultLightSetting(DynamicLightSetting _setting)
	{
		// Indexes at or past the light count are ignored; the setting object itself is stored, not
		// copied.
		if(_setting.m_Index < m_DefaultLightList.Length)
		{
			m_DefaultLightList[_setting.m_Index] = _setting;
		}
	}

	//------------------------------------------------------------------------//
	public void DefaultAllLights(float _time)
	{
		// Each default goes through ApplyLightSetting, so one time value fades every light and
		// replaces any transition already running.
		foreach(DynamicLightSetting default_setting in m_DefaultLightList)
		{
			ApplyLightSetting(default_setting, _time);
		}
	}

	//------------------------------------------------------------------------//
	public void ApplyLightSetting(DynamicLightSetting _setting, float _time)
	{
		// Stopping the previous transition first keeps two coroutines from writing the same light.
		if(m_LightCoroutineList[_setting.m_Index] != null)
		{
			StopCoroutine(m_LightCoroutineList[_setting.m_Index]);
			m_LightCoroutineList[_setting.m_Index] = null;
		}

		// Zero or negative time applies the values at once.
		if(_time <= 0.0f)
		{
			Light light = GetLight(_setting.m_Index);
			light.color = _setting.m_Color;
			light.intensity = _setting.m_Intensity;
			light.range = _setting.m_Range;
		}

		else
		{
			m_LightCoroutineList[_setting.m_Index] = StartCoroutine(DoLightTransition(_setting, _time));
		}
	}

	//------------------------------------------------------------------------//
	private IEnumerator DoLightTransition(DynamicLightSetting _setting, float _time)
	{
		Light light = GetLight(_setting.m_Index);

		// Starting from the live values lets a transition that replaced another continue from
		// wherever the light was left.
		Color start_color = light.color;
		float start_intensity = light.intensity;
		float start_range = light.range;

		// param grows by deltaTime / _time each frame and is capped at 1, so the last step lands
		// exactly on the target; e.g. _time 2 at 60 frames per second takes about 120 frames.
		float inv_time = 1.0f / _time;
		float param = 0.0f;
		while(param < 1.0f)
		{
			param = Mathf.Min(param + inv_time * Time.deltaTime, 1.0f);

			light.color		= Color.Lerp(start_color, _setting.m_Color, param);
			light.intensity = Mathf.Lerp(start_intensity, _setting.m_Intensity, param);
			light.range		= Mathf.Lerp(start_range, _setting.m_Range, param);

			yield return null;
		}

		// Clears the slot so the finished transition no longer counts as running.
		m_LightCoroutineList[_setting.m_Index] = null;
	}

	//------------------------------------------------------------------------//
	private Light GetLight(int _index)
	{
		if(_index < m_LightList.Length)
		{
			return m_LightList[_index];
		}

		return null;
	}

	//------------------------------------------------------------------------//
	public void SetEnvironmentText(string _text)
	{
		m_TextScroller.SetText(_text);
	}

	//------------------------------------------------------------------------//
	public Transform GetRandomTransformForSeat(Seat _seat)
	{
		Transform[] xform_array = m_SeatLookAtTargetMap[(int)_seat];

		if(xform_array != null)
		{
			int num_xforms = xform_array.Length;
			if(num_xforms > 0)
			{
				// Random.Range with ints excludes its upper bound, so this picks 0 to Length, and
				// Length yields no target; with 3 targets each target and null have a 1 in 4
				// chance.
				int i = UnityEngine.Random.Range(0, xform_array.Length + 1);
				if(i < num_xforms)
				{
					return xform_array[i];
				}
			}
		}

		return null;
	}

	//------------------------------------------------------------------------//
	private DynamicLightSetting[] CreateLightSettingsListFromCurrent()
	{
		// Builds new setting objects from the lights' live values; during a transition these are
		// the part-way values.
		int num_lights = m_LightList.Length;
		DynamicLightSetting[] setting_list = new DynamicLightSetting[num_lights];

		for(int i = 0; i < num_lights; ++i)
		{
			Light light = m_LightList[i];

			DynamicLightSetting setting = new DynamicLightSetting();
			setting.m_Index = i;
			setting.m_Color = light.color;
			setting.m_Intensity = light.intensity;
			setting.m_Range = light.range;

			setting_list[i] = setting;
		}

		return setting_list;
	}

	//------------------------------------------------------------------------//
	public void ApplySaveGameData(SaveTrainManager _save_data)
	{
		// Names that are empty or not found resolve to a null clip.
		m_DefaultVideoClip = FindVideoClipByName(_save_data.m_DefaultVideo);
		m_BottomVideoPlayer.clip = FindVideoClipByName(_save_data.m_CurrentVideo);

		// Defaults are restored before the current values, which use zero time and so also stop
		// any transition in progress.
		foreach(DynamicLightSetting light_setting in _save_data.m_DefaultLightSettingList)
		{
			SetDefaultLightSetting(light_setting);
		}

		foreach(DynamicLightSetting light_setting in _save_data.m_LightSettingList)
		{
			ApplyLightSetting(light_setting, 0.0f);
		}

		int num_doors = m_DoorList.Length;
		for(int i = 0; i < num_doors; ++i)
		{
			TrainDoor door = m_DoorList[i];
			// Doors past the end of the saved array load as closed.
			bool open = _save_data.m_DoorOpenState.Length > i && _save_data.m_DoorOpenState[i];
			door.ApplySaveGameData(open);
		}
	}

	//------------------------------------------------------------------------//
	public SaveTrainManager GetSaveGameData()
	{
		SaveTrainManager save_data = new SaveTrainManager();
		// Clips are saved by name and looked up again in the global video list on load.
		save_data.m_DefaultVideo = m_DefaultVideoClip == null ? null : m_DefaultVideoClip.name;
		save_data.m_CurrentVideo = m_BottomVideoPlayer != null && m_BottomVideoPlayer.clip != null ? m_BottomVideoPlayer.clip.name : null;

		save_data.m_LightSettingList = CreateLightSettingsListFromCurrent();
		// Shares the default array rather than copying it, so later SetDefaultLightSetting calls
		// also show in this save object.
		save_data.m_DefaultLightSettingList = m_DefaultLightList;

		int num_doors = m_DoorList.Length;
		save_data.m_DoorOpenState = new bool[num_doors];
		for(int i = 0; i < num_doors; ++i)
		{
			TrainDoor door = m_DoorList[i];
			save_data.m_DoorOpenState[i] = door.GetSaveGameData();
		}

		return save_data;
	}

	//------------------------------------------------------------------------//
	private VideoClip FindVideoClipByName(string _name)
	{
		if(string.IsNullOrEmpty(_name))
		{
			return null;
		}

		GlobalData global_data = LevelUtil.GetGlobalData();

		VideoClip[] video_list = global_data.GetVideoList();
		// First clip whose name matches, skipping null entries; Array.Find gives null when none
		// matches.
		VideoClip result = Array.Find(video_list, x => x != null && x.name == _name);

		return result;
	}

	//------------------------------------------------------------------------//
	public static int GetSeatEnterOrder(Seat _seat)
	{
		return s_SeatEntranceOrder[(int)_seat];
	}

	//------------------------------------------------------------------------//
	public static int GetSeatExitOrder(Seat _seat)
	{
		return s_SeatExitOrder[(int)_seat];
	}

	//------------------------------------------------------------------------//
	public static int GetNumSeatRows()
	{
		// 6 seats over 2 sides gives 3 rows.
		return ((int)Seat.Count) / (int)Side.Count;
	}

	//------------------------------------------------------------------------//
	public static int GetSeatRowIndex(Seat _seat)
	{
		// Seat value modulo 3: RightMiddle (4) gives row 1, the same as LeftMiddle (1).
		int row_index = (int)_seat % GetNumSeatRows();

		return row_index;
	}

	//------------------------------------------------------------------------//
	public static Side GetSeatSide(Seat _seat)
	{
		// Left seats are the values below RightBack (3).
		if((int)_seat < (int)Seat.RightBack)
		{
			return Side.Left;
		}

		return Side.Right;
	}
}
