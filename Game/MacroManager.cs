/*
 * Runs the train journey. It owns the per-game state objects, starts levels in sequence, and steps
 * a station state machine each frame. At a station, robots exit and enter through the doors; once
 * a next-station request is pending, the train departs, travels and arrives at the next station. A
 * new game and a loaded save both go through ApplySaveGame, which pushes save data into every
 * state object, while RefreshSaveGame copies live values back. Other code reaches this class
 * through the static instance set in Awake and signals it with RequestNextStation and
 * RequestSequenceComplete, which Update acts on.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class MacroManager : MonoBehaviour
{
	[Serializable]
	public class LevelConfig
	{
		[SerializeField]
		public LevelData		m_LevelData;

		[SerializeField]
		public LevelCameraList	m_CameraList;
	}

	/// <summary>
	/// Update cycles through Station, Departing, Accelerating, Travelling and Arriving, then back
	/// to Station; Idle only waits for the dev-mode automatic start.
	/// </summary>
	private enum StationState
	{
		Idle,
		Station,
		Departing,
		Accelerating,
		Travelling,
		Arriving
	}

	/// <summary>
	/// Seconds the level title stays up before DoHideSequenceTitle hides it.
	/// </summary>
	private const float s_SequenceTitleTime = 4.0f;
	/// <summary>
	/// Fallback times GetTimeOrDefault uses when a spawn's own time is negative.
	/// </summary>
	private const float s_DefaultEnterTime = 1.5f;
	private const float s_DefaultExitLeaveTime = 0.5f;
	private const float s_DefaultExitStandTime = 1.0f;

	private static MacroManager s_Instance;
	/// <summary>
	/// Starts true, so an Idle manager starts a new game on its first Update; because the field is
	/// static, once DisableDevMode clears it, it stays cleared for the rest of the run.
	/// </summary>
	private static bool s_DevMode = true;

	[SerializeField]
	private LevelConfig[] m_LevelConfigList;

	[SerializeField]
	private TrainManager m_TrainManager;

	[SerializeField]
	private CameraManager m_CameraManager;

	[SerializeField]
	private PlayerRobot m_PlayerRobot;

	[SerializeField]
	private Robot m_RobotPrefab;

	private FocusPointState m_FocusPointState;
	private ObjectiveState m_ObjectiveState;
	private DialogHistoryState m_DialogHistoryState;
	private VariableState m_VariableState;
	private ReplacementState m_ReplacementState;
	private RobotSpawnState m_RobotSpawnState;
	private DialogState m_DialogState;
	private HintState m_HintState;

	/// <summary>
	/// Idle until StartSequence sets Station or StartFromSaveGame sets Station or Departing.
	/// </summary>
	private StationState m_State = StationState.Idle;
	private int m_SequenceIndex;
	private int m_StationIndex;
	/// <summary>
	/// Counts pending next-station requests; each arrival uses up one, so two requests carry the
	/// train through two stations in a row.
	/// </summary>
	private int m_NextStationRequestCount;
	/// <summary>
	/// Index of a level reported complete, or -1 while none is pending.
	/// </summary>
	private int m_CompletedSequenceIndex = -1;
	/// <summary>
	/// Counts down while at a station; a robot may only start entering once it reaches zero, which
	/// spaces entrances apart.
	/// </summary>
	private float m_EnterTimer;

	//------------------------------------------------------------------------//
	public static MacroManager GetInstance()
	{
		return s_Instance;
	}

	//------------------------------------------------------------------------//
	public static bool IsDevMode()
	{
		return s_DevMode;
	}

	//------------------------------------------------------------------------//
	public static void DisableDevMode()
	{
		s_DevMode = false;
	}

	//------------------------------------------------------------------------//
	private void Awake()
	{
		// A newer instance replaces the stored one, and OnDestroy only clears the reference if it
		// still points at itself.
		s_Instance = this;
		CreateStates();
	}

	//------------------------------------------------------------------------//
	private void OnDestroy()
	{
		if(s_Instance == this)
		{
			s_Instance = null;
		}
		// A pause must not outlast the game scene.
		Time.timeScale = 1.0f;
	}

	//------------------------------------------------------------------------//
	private void CreateStates()
	{
		// Global data is read through the first level config, so the list needs at least one
		// entry.
		GlobalData global_data = m_LevelConfigList[0].m_LevelData.GetGlobalData();

		m_FocusPointState = new FocusPointState();
		m_FocusPointState.SetupFocusPoints(global_data);
		m_ObjectiveState = new ObjectiveState();
		m_ObjectiveState.SetupObjectives(global_data, m_LevelConfigList);
		m_DialogHistoryState = new DialogHistoryState();
		m_VariableState = new VariableState();
		m_ReplacementState = new ReplacementState();
		m_ReplacementState.SetGlobalData(global_data);
		m_RobotSpawnState = new RobotSpawnState();
		m_RobotSpawnState.SetupRobotStatuses(global_data, m_LevelConfigList);
		m_DialogState = new DialogState();
		m_HintState = new HintState();
		m_HintState.SetupHints(global_data);
	}

	//------------------------------------------------------------------------//
	public LevelConfig[] GetLevelConfigList()
	{
		return m_LevelConfigList;
	}

	//------------------------------------------------------------------------//
	public LevelData GetLevelData(int _index)
	{
		// Returns null for an index past the last config instead of throwing.
		return _index < m_LevelConfigList.Length ? m_LevelConfigList[_index].m_LevelData : null;
	}

	//------------------------------------------------------------------------//
	public int GetSequenceIndex()
	{
		return m_SequenceIndex;
	}

	//------------------------------------------------------------------------//
	public FocusPointState GetFocusPointState()
	{
		return m_FocusPointState;
	}

	//------------------------------------------------------------------------//
	public ObjectiveState GetObjectiveState()
	{
		return m_ObjectiveState;
	}

	//------------------------------------------------------------------------//
	public DialogHistoryState GetDialogHistoryState()
	{
		return m_DialogHistoryState;
	}

	//------------------------------------------------------------------------//
	public VariableState GetVariableState()
	{
		return m_VariableState;
	}

	//------------------------------------------------------------------------//
	public ReplacementState GetReplacementState()
	{
		return m_ReplacementState;
	}

	//------------------------------------------------------------------------//
	public RobotSpawnState GetRobotSpawnState()
	{
		return m_RobotSpawnState;
	}

	//------------------------------------------------------------------------//
	public DialogState GetDialogState()
	{
		return m_DialogState;
	}

	//------------------------------------------------------------------------//
	public HintState GetHintState()
	{
		return m_HintState;
	}

	//------------------------------------------------------------------------//
	public TrainManager GetTrainManager()
	{
		return m_TrainManager;
	}

	//------------------------------------------------------------------------//
	public CameraManager GetCameraManager()
	{
		return m_CameraManager;
	}

	//------------------------------------------------------------------------//
	public PlayerRobot GetPlayerRobot()
	{
		return m_PlayerRobot;
	}

	//------------------------------------------------------------------------//
	public Robot GetRobotPrefab()
	{
		return m_RobotPrefab;
	}

	//------------------------------------------------------------------------//
	public void StartNewGame()
	{
		StartFromSequence(0);
	}

	//------------------------------------------------------------------------//
	public void StartFromSequence(int _index)
	{
		// Builds a fresh save and gives it a new SaveHint before applying it; the station index
		// and other state come from that fresh save, and StartSequence then sets the sequence
		// index to _index.
		SaveGameManager save_game_manager = SaveGameManager.GetInstance();
		save_game_manager.CreateNewSaveGame();
		SaveGame save_game = save_game_manager.GetSaveGame();
		save_game.m_HintState = new SaveHint();

		ApplySaveGame(save_game);
		StartSequence(_index);
	}

	//------------------------------------------------------------------------//
	public void StartFromSaveGame(SaveGame _save_game)
	{
		// ApplySaveGame leaves m_State untouched; it is set at the end from the left door's saved
		// state.
		m_TrainManager.ApplySaveGameData(_save_game.m_TrainManager);
		// The track comes before the robots, which stand at its last station while waiting to
		// enter.
		m_TrainManager.GetTrackGenerator().ApplySaveGameData(_save_game.m_TrackGenerator);
		ApplySaveGame(_save_game);

		// Closed doors mean the save was made between stations, so the train sets off again.
		bool doors_open = m_TrainManager.GetDoorForSide(TrainManager.Side.Left).GetSaveGameData();
		m_State = doors_open ? StationState.Station : StationState.Departing;
	}

	//------------------------------------------------------------------------//
	private void ApplySaveGame(SaveGame _save_game)
	{
		m_SequenceIndex = _save_game.m_SequenceIndex;
		m_StationIndex = _save_game.m_StationIndex;
		m_NextStationRequestCount = _save_game.m_NextStationRequestCount;

		m_FocusPointState.ApplySaveGameData(_save_game.m_FocusPointState);
		m_ObjectiveState.ApplySaveGameData(_save_game.m_ObjectiveState);
		m_DialogHistoryState.ApplySaveGameData(_save_game.m_DialogHistoryState);
		m_VariableState.ApplySaveGameData(_save_game.m_VariableState);
		m_ReplacementState.ApplySaveGameData(_save_game.m_ReplacementState);
		m_HintState.ApplySaveGameData(_save_game.m_HintState);
		// Robots are rebuilt from the spawn state and robot history here, before the loop below
		// gives each of them the saved gun state.
		m_RobotSpawnState.ApplySaveGameData(_save_game.m_RobotSpawnState, _save_game.m_RobotHistory);

		m_PlayerRobot.ApplyGunState(_save_game.m_GunState);
		foreach(Robot robot in m_RobotSpawnState.GetIdToRobotMap().Values)
		{
			robot.ApplyGunState(_save_game.m_GunState);
		}

		// Starts from the wide camera and only switches to a named camera when the save recorded
		// one.
		m_CameraManager.SnapToWide();
		if(!string.IsNullOrEmpty(_save_game.m_NamedCamera))
		{
			m_CameraManager.SetNamedCamera(_save_game.m_NamedCamera);
		}

		m_DialogState.ApplySaveGameData(_save_game.m_DialogState);
	}

	//------------------------------------------------------------------------//
	public void RefreshSaveGame(SaveGame _save_game)
	{
		_save_game.m_SequenceIndex = m_SequenceIndex;
		_save_game.m_StationIndex = m_StationIndex;
		_save_game.m_NextStationRequestCount = m_NextStationRequestCount;
		// Focus point, objective, replacement and hint state are not written here, so those save
		// fields keep what was stored in them earlier.
		_save_game.m_DialogState = m_DialogState.GetSaveGameData();
		_save_game.m_RobotSpawnState = m_RobotSpawnState.GetSaveGameData();
		_save_game.m_TrackGenerator = m_TrainManager.GetTrackGenerator().GetSaveGameData();
		_save_game.m_TrainManager = m_TrainManager.GetSaveGameData();
		// Variable state is copied only when marked dirty; otherwise the save keeps its previous
		// variable data.
		if(m_VariableState.IsDirty())
		{
			_save_game.m_VariableState = m_VariableState.GetSaveGameData();
		}
		_save_game.m_NamedCamera = m_CameraManager.GetActiveNamedCamera();
		_save_game.m_GunState = m_PlayerRobot.GetGunState();
	}

	//------------------------------------------------------------------------//
	private void StartSequence(int _index)
	{
		m_SequenceIndex = _index;
		// Each level starts with no pending next-station requests.
		m_NextStationRequestCount = 0;
		LevelData level_data = GetLevelData(_index);

		// The title shows now and the coroutine hides it after s_SequenceTitleTime seconds of
		// scaled time.
		GameUI.GetInstance().ShowSequenceTitle(_index, level_data);
		StartCoroutine(DoHideSequenceTitle());

		m_FocusPointState.SetupNewLevel(level_data);
		m_ObjectiveState.RefreshObjectiveList();

		m_TrainManager.SetDefaultBottomVideoClip(level_data.GetStartVideoClip());
		m_TrainManager.DefaultBottomVideoPlayer();
		foreach(DynamicLightSetting light_setting in level_data.GetStartLightSettingList())
		{
			m_TrainManager.SetDefaultLightSetting(light_setting);
		}
		// Applies the level's default lighting with a time argument of 0 after each start light
		// setting has been registered.
		m_TrainManager.DefaultAllLights(0.0f);

		m_CameraManager.SnapToWide();

		m_TrainManager.GetTrainMovement().Stop();
		// Starting a sequence does not change m_StationIndex, so the track resets at the current
		// station and a new level begins where the previous one stopped.
		m_TrainManager.GetTrackGenerator().ResetAtStation(m_StationIndex);
		SetDoorsOpen(true);
		SpawnRobots();
		m_State = StationState.Station;

		// Saves at once, tagged with the level index, after the robots are spawned and the doors
		// are told to open.
		SaveGameManager.GetInstance().AttemptSaveImmediate(_index);
	}

	//------------------------------------------------------------------------//
	private IEnumerator DoHideSequenceTitle()
	{
		yield return new WaitForSeconds(s_SequenceTitleTime);

		GameUI.GetInstance().HideSequenceTitle();
	}

	//------------------------------------------------------------------------//
	private void SpawnRobots()
	{
		Station station = LevelUtil.GetGlobalData().GetStationByIndex(m_StationIndex);
		// Each spawn is passed its position in the list as the third argument, so the list order
		// decides that value.
		List<RobotSpawn> spawn_list = m_RobotSpawnState.GetSpawnRobotList(m_SequenceIndex);
		for(int i = 0; i < spawn_list.Count; ++i)
		{
			m_RobotSpawnState.SpawnRobot(spawn_list[i], station, i);
		}
	}

	//------------------------------------------------------------------------//
	private void Update()
	{
		// A completed level gives way to the next once its last conversation has closed.
		if(m_CompletedSequenceIndex >= 0 && m_DialogState.GetActiveRobot() == null)
		{
			// The pending index is cleared first so the next level starts only once; after the
			// last level, the game is marked complete instead.
			int next_index = m_CompletedSequenceIndex + 1;
			m_CompletedSequenceIndex = -1;
			if(next_index < m_LevelConfigList.Length)
			{
				// The finished level's robots are cleared before the next level spawns its own.
				m_RobotSpawnState.ForceClear();
				StartSequence(next_index);
			}
			else
			{
				SaveGameManager.GetInstance().SetGameCompleted();
			}
		}

		TrainMovement train_movement = m_TrainManager.GetTrainMovement();

		switch(m_State)
		{
			case StationState.Idle:
			{
				// Started from the first frame, so every object of the scene has run its Start.
				if(s_DevMode)
				{
					StartNewGame();
				}
			}
			break;

			case StationState.Station:
			{
				// Robot exits and entrances only run while both doors are fully open.
				if(AreDoorsSettled(true))
				{
					UpdateStationRobots();
				}

				// With no robots the loop never runs and all_seated stays true, so departure
				// depends only on a pending request.
				bool all_seated = true;
				foreach(Robot robot in m_RobotSpawnState.GetIdToRobotMap().Values)
				{
					all_seated &= robot.IsEntranceDone();
				}

				// Robots walking aboard or off are never saved.
				SaveGameManager.GetInstance().SetDisableFlag(SaveGameManager.SaveDisableFlag.Station, !all_seated);

				// Departure needs every entrance finished and at least one pending request; the
				// doors start closing here and Departing waits for them to settle.
				if(all_seated && m_NextStationRequestCount > 0)
				{
					SetDoorsOpen(false);
					m_State = StationState.Departing;
				}
			}
			break;

			case StationState.Departing:
			{
				// The train only starts moving once every door is fully closed.
				if(AreDoorsSettled(false))
				{
					train_movement.StartMoving();
					m_State = StationState.Accelerating;
				}
			}
			break;

			case StationState.Accelerating:
			{
				// The station is requested only after the train reports it is travelling.
				if(train_movement.IsTravelling())
				{
					train_movement.RequestStation();
					m_State = StationState.Travelling;
				}
			}
			break;

			case StationState.Travelling:
			{
				// The train is told to stop only once it reports it is ready for the station.
				if(train_movement.IsReadyForStation())
				{
					train_movement.StopAtStation();
					m_State = StationState.Arriving;
				}
			}
			break;

			case StationState.Arriving:
			{
				if(train_movement.IsStopped())
				{
					// Arrival advances to the next station and uses up one request; that station's
					// robots spawn before the doors open.
					++m_StationIndex;
					--m_NextStationRequestCount;
					SpawnRobots();
					SetDoorsOpen(true);
					m_State = StationState.Station;

					// Here RequestSave is used, whereas StartSequence calls AttemptSaveImmediate.
					SaveGameManager.GetInstance().RequestSave();
				}
			}
			break;
		}
	}

	//------------------------------------------------------------------------//
	private void UpdateStationRobots()
	{
		// Exits are staggered in seat exit order, each robot waiting out the leave times of those
		// before it.
		List<Robot> exit_list = m_RobotSpawnState.GetReadyForExitList();
		SortBySeat(exit_list, TrainManager.GetSeatExitOrder);
		float delay_time = 0.0f;
		foreach(Robot robot in exit_list)
		{
			RobotSpawn spawn = robot.GetRobotSpawn();
			// Leave times add up: with leave times of -1 (defaulting to 0.5), 0.5 and 1.0, the
			// robots begin their exits after 0.5, 1.0 and 2.0 seconds.
			delay_time += GetTimeOrDefault(spawn.GetExitLeaveTime(), s_DefaultExitLeaveTime);
			robot.StartExit(delay_time, GetTimeOrDefault(spawn.GetExitStandTime(), s_DefaultExitStandTime));
		}

		TrackStation track_station = m_TrainManager.GetTrackGenerator().GetLastStation();
		// Loops over a copy of the map's values so DepartRobot can change the map during the loop.
		foreach(Robot robot in new List<Robot>(m_RobotSpawnState.GetIdToRobotMap().Values))
		{
			if(robot.IsExitDone())
			{
				robot.MoveToStation(track_station);
				m_RobotSpawnState.DepartRobot(robot);
			}
		}

		// The timer keeps falling while no robot waits, so the first robot to become ready enters
		// without delay.
		m_EnterTimer -= Time.deltaTime;
		List<Robot> enter_list = m_RobotSpawnState.GetReadyToEnterList();
		if(m_EnterTimer <= 0.0f && enter_list.Count > 0)
		{
			// Only the robot first in seat enter order starts per frame, and the timer is then set
			// to its enter time or 1.5 seconds.
			SortBySeat(enter_list, TrainManager.GetSeatEnterOrder);
			Robot robot = enter_list[0];
			robot.StartEntrance();
			m_EnterTimer = GetTimeOrDefault(robot.GetRobotSpawn().GetEnterTime(), s_DefaultEnterTime);
		}
	}

	//------------------------------------------------------------------------//
	private static void SortBySeat(List<Robot> _robot_list, Func<TrainManager.Seat, int> _get_seat_order)
	{
		// List.Sort is not stable, so robots with equal seat order can end up in any relative
		// order.
		_robot_list.Sort((a, b) => _get_seat_order(a.GetRobotSpawn().GetSeat()).CompareTo(_get_seat_order(b.GetRobotSpawn().GetSeat())));
	}

	//------------------------------------------------------------------------//
	private static float GetTimeOrDefault(float _time, float _default_time)
	{
		// Any negative value means unset, while zero counts as a real time; -1 with a default of
		// 1.5 gives 1.5.
		return _time < 0.0f ? _default_time : _time;
	}

	//------------------------------------------------------------------------//
	private void SetDoorsOpen(bool _open)
	{
		// Visits every side below the Count member of TrainManager.Side.
		for(int i = 0; i < (int)TrainManager.Side.Count; ++i)
		{
			m_TrainManager.GetDoorForSide((TrainManager.Side)i).SetOpen(_open);
		}
	}

	//------------------------------------------------------------------------//
	private bool AreDoorsSettled(bool _open)
	{
		for(int i = 0; i < (int)TrainManager.Side.Count; ++i)
		{
			TrainDoor door = m_TrainManager.GetDoorForSide((TrainManager.Side)i);
			// When opening, each door must be fully open, and when closing, fully closed; one door
			// part-way on either side returns false.
			if(_open ? !door.IsFullyOpen() : !door.IsFullyClosed())
			{
				return false;
			}
		}

		return true;
	}

	//------------------------------------------------------------------------//
	public void RequestNextStation()
	{
		// Requests stack; each arrival in Update uses up one.
		++m_NextStationRequestCount;
	}

	//------------------------------------------------------------------------//
	public void RequestSequenceComplete(int _index)
	{
		// A later call before Update acts replaces an earlier one, and the switch waits until no
		// dialog robot is active.
		m_CompletedSequenceIndex = _index;
	}

	//------------------------------------------------------------------------//
	public void DebugReset()
	{
		// Stops the active dialog, clears robots, the station save flag and any pending
		// completion, then rebuilds every state object and returns to Idle, so with dev mode on
		// the next Update starts a new game.
		m_DialogState.StopDialog(m_DialogState.GetActiveRobot());
		m_RobotSpawnState.ForceClear();
		m_TrainManager.GetTrainMovement().Stop();
		SaveGameManager.GetInstance().SetDisableFlag(SaveGameManager.SaveDisableFlag.Station, false);
		m_CompletedSequenceIndex = -1;
		m_State = StationState.Idle;
		CreateStates();
	}

	//------------------------------------------------------------------------//
	public void SetHintMenuActive(Hint _hint, bool _active)
	{
		HintDisplay hint_display = GameUI.GetInstance().GetHintDisplay();
		if(_active)
		{
			hint_display.Activate(_hint);
		}

		else
		{
			hint_display.Deactivate();
		}
	}

	//------------------------------------------------------------------------//
	public void SetPauseMenuActive(bool _active)
	{
		GameUI.GetInstance().GetPauseMenu().gameObject.SetActive(_active);
		// A time scale of 0 freezes scaled time, including WaitForSeconds coroutines such as the
		// title hide; OnDestroy sets it back to 1.
		Time.timeScale = _active ? 0.0f : 1.0f;
	}
}
