using UnityEngine;
using System.Collections.Generic;

/// Class for an individual Robot instance. Meant to be displayed in-world
public class Robot : SpawnableRobot {

	/// Internal state for a robot.
	private enum InternalState : int {
		/// <summary>
		/// The numeric values are written into save data as ints, so reordering or renumbering
		/// these breaks existing saves.
		/// </summary>
		ReadyToEnter = 0,
		Entering = 1,
		Sitting = 2,
		ReadyToDepart = 3,
		ExitDelay = 4,
		Exiting = 5,
		Departed = 6,
	};
	
	/// <summary>
	/// Assigned in the inspector; Setup and Update use it without a null check.
	/// </summary>
	[SerializeField] private DialogHandler m_DialogHandler = null;
	[SerializeField] private TrainPathingAgent m_PathingAgent = null;
	[SerializeField] private Transform m_MarkerTransform = null;
	
	private InternalState m_State = InternalState.ReadyToEnter;
	private RobotSpawn m_RobotSpawn = null;
	private string m_Name = string.Empty;
	private Dictionary<string, string> m_InstanceReplacementMap = null;
	private bool m_IsCommentary = false;
	
	private float m_Timer = 0.0f;
	private float m_ExitDelayTime = 0.0f;
	private float m_ExitStandTime = 0.0f;
	
	private int m_EnterStationIndex = -1;
	private int m_EnterPosition = -1;

	/// Initialize the robot.
	/// Spawn data.
	/// The station where the robot enters the train.
	/// The index of the enter position that the robot started from.
	public void Create(RobotSpawn _spawn_data, Station _station, int _enter_position, bool _commentary) {
		// The spawn must be set before Setup, which reads it for setup, dialog data and audio.
		m_RobotSpawn = _spawn_data;
		// The name is generated before Setup because Setup puts it into the replacement map.
		m_Name = GenerateName(_spawn_data.GetOverrideName(), _spawn_data.GetNamePrefix());
		m_EnterStationIndex = _station.m_StationIndex;
		m_EnterPosition = _enter_position;
		
		// Setup must run before SetState, since the Sitting state adds this robot to the list
		// display, which may read its name and spawn.
		Setup();
		
		m_IsCommentary = _commentary;
		// Commentary robots skip boarding and start seated.
		if(_commentary) {
			SetState(InternalState.Sitting);
		}else{
			SetState(InternalState.ReadyToEnter);
		}
	}

	/// Set the internal state for the robot.
	/// New internal state.
	private void SetState(InternalState _state, bool _snap_animation = false) {
		// Every state change, including restoring from a save, ends in a save request.
		m_State = _state;
		switch(m_State) {
			case InternalState.ReadyToEnter: {
				TrainManager train_manager = LevelUtil.GetTrainManager();
				TrackGenerator track_generator = train_manager.GetTrackGenerator();
				TrackStation track_station = track_generator.GetLastStation();
				// With no last station there is nothing to place the robot at, and it stays
				// ReadyToEnter until something else starts its entrance.
				if(track_station != null) {
					track_station.SetupRobotReadyToEnter(this);
				}
			}
			break;
			case InternalState.Entering: {
				m_PathingAgent.StartEntrance();
			}
			break;
			case InternalState.Sitting: {
				GameUI ui = GameUI.GetInstance();
				RobotListDisplay display = ui.GetRobotListDisplay();
				display.CreateItemForRobot(this);
				
				if(_snap_animation) {
					// Snapping only happens on restore or forced sitting, when there was no
					// entrance animation.
					m_PathingAgent.SnapToSeat();
				}
			}
			break;
			case InternalState.ReadyToDepart: {
				if(_snap_animation) {
					m_PathingAgent.SnapToSeat();
				}
			}
			break;
			case InternalState.ExitDelay: {
				// The timer counts down in Update; a delay of zero or less moves to Exiting on the
				// next frame.
				m_Timer = m_ExitDelayTime;
			}
			break;
			case InternalState.Exiting: {
				GameUI ui = GameUI.GetInstance();
				RobotListDisplay display = ui.GetRobotListDisplay();
				display.RemoveItemForRobot(this);
			
				m_PathingAgent.StartExit(m_ExitStandTime);
			}
			break;
			case InternalState.Departed: {
			}
			break;
		}
		
		SaveGameManager sgm = Singleton<SaveGameManager>.GetInstance();
		sgm.RequestSave();
	}

	private void Update() {
		switch(m_State) {
			case InternalState.Entering: {
				if(m_PathingAgent.IsEntranceDone()) {
					SetState(InternalState.Sitting);
				}
			}
			break;
			case InternalState.Sitting: {
				// The exit condition is only checked while no dialog is active, so a robot never
				// leaves mid-conversation.
				if(!m_DialogHandler.IsDialogActive()) {
					if(m_RobotSpawn.CheckExitCondition()) {
						SetState(InternalState.ReadyToDepart);
					}
				}
			}
			break;
			case InternalState.ReadyToDepart: {
				// Wait for robot controller
			}
			break;
			case InternalState.ExitDelay: {
				float dt = Time.deltaTime;
				m_Timer -= dt;
				if(m_Timer <= 0.0f) {
					SetState(InternalState.Exiting);
				}
			}
			break;
			case InternalState.Exiting: {
				if(m_PathingAgent.IsExitDone()) {
					SetState(InternalState.Departed);
				}
			}
			break;
			case InternalState.Departed: {
			}
			break;
		}
		
		// The marker only follows the head once it is more than 0.5 units away (0.25 squared),
		// which avoids moving it every frame.
		if((m_HeadObject.transform.position - m_MarkerTransform.position).sqrMagnitude > 0.25f) {
			m_MarkerTransform.position = m_HeadObject.transform.position;
		}
	}

	/// Generate the name to use for the robot.
	private string GenerateName(string _override_name, string _name_prefix) {
		string name;
		
		// If override name doesn't exist, generate one from our list
		if(!string.IsNullOrEmpty(_override_name)) {
			name = _override_name;
		}else{
			GlobalData global_data = LevelUtil.GetGlobalData();
			string first_name;
			string last_name;
			global_data.GenerateRandomName(out first_name, out last_name);
			name = first_name + " " + last_name;
		}
		
		// If a prefix exists, prepend it
		if(!string.IsNullOrEmpty(_name_prefix)) {
			// For example, the prefix "Dr." and the name "Ann Lee" give "Dr. Ann Lee".
			name = _name_prefix + " " + name;
		}
		
		return name;
	}

	/// Initialize the robot instance.
	private void Setup() {
		SetupFromSpawn(m_RobotSpawn);
		
		m_DialogHandler.SetRobot(this);
		
		// Dictionary for instance replace strings
		m_InstanceReplacementMap = new Dictionary<string, string>();
		// Add throws on a duplicate key, so Setup must run only once per fresh robot; a second
		// call would need a new map first, which this line provides.
		m_InstanceReplacementMap.Add("robotname", m_Name);
		GlobalData global_data = LevelUtil.GetGlobalData();
		Station station = global_data.GetStationByIndex(m_EnterStationIndex);
		// The station index must be valid in the global data; a missing station fails here.
		m_InstanceReplacementMap.Add("stationenter", station.m_Name);
		
		AudioEvents audio_events = AudioEvents.GetInstance();
		audio_events.RobotSpawned(this, m_RobotSpawn);
	}
	
	/// Get the robot's dialog handler.
	/// The dialog handler.
	public DialogHandler GetDialogHandler() {
		return m_DialogHandler;
	}
	
	/// Get the dialog data.
	/// Note: This calls down to our robot spawn data since robot instances don't hold dialog data.
	/// The dialog data for the robot.
	public virtual DialogData GetDialogData() {
		return m_RobotSpawn.GetDialogData();
	}
	
	/// Has the robot arrived at the station?
	/// true if at the station, otherwise false.
	public bool IsPresent() {
		return m_State == InternalState.Sitting || m_State == InternalState.ReadyToDepart;
	}
	
	/// Is the robot ready to enter?
	/// true if ready to enter, otherwise false.
	public bool IsReadyToEnter() {
		return m_State == InternalState.ReadyToEnter;
    }
    
    /// Begin the enter animation.
    public void StartEntrance() {
        // The robot is detached from the station so it is not moved with the station while it
        // walks aboard.
        transform.parent = null;
        SetState(InternalState.Entering);
    }

	/// Check to see if the enter animation has completed.
	/// true if the enter animation has completed, otherwise false.
	public bool IsEntranceDone() {
		return m_State == InternalState.Sitting;
	}

	/// Is the robot ready to depart?
	/// true if ready to depart, otherwise false.
	public bool IsReadyToDepart() {
		return m_State == InternalState.ReadyToDepart;
	}
	
	/// Begin the exit animation.
	public void StartExit(float _delay_time, float _stand_time) {
		m_ExitDelayTime = _delay_time;
		m_ExitStandTime = _stand_time;
		// The delay and stand time must be stored before the state change, because ExitDelay and
		// Exiting read them.
		SetState(InternalState.ExitDelay);
	}
	
	/// Check to see if the exit animation has completed.
	/// true if the exit animation has completed, otherwise false.
	public bool IsExitDone() {
		return m_State == InternalState.Departed;
	}
	
	/// Move the robot to a new station.
	/// The station to move to.
	public void MoveToStation(TrackStation _station) {
		transform.parent = _station.transform;
		m_PathingAgent.MoveToStation();
	}
	
	/// Is this robot a commentary robot?
	/// true if a commentary robot, otherwise false.
	public bool IsCommentary() {
		return m_IsCommentary;
	}
	
	/// Get the index of the enter position the robot started from.
	/// The enter position index.
	public int GetEnterPosition() {
		return m_EnterPosition;
	}
	
	/// Get the name of the robot.
	/// The robot's name.
	public string GetName() {
		return m_Name;
	}

	/// Get the profession of the robot.
	/// The robot's profession.
	public string GetProfession() {
		RobotSpawn robot_spawn = GetRobotSpawn();
		return robot_spawn.GetProfession();
	}

	/// Get the icon for the robot's profession.
	/// The profession icon.
	public Sprite GetProfessionIcon() {
		RobotSpawn robot_spawn = GetRobotSpawn();
		return robot_spawn.GetProfessionIcon();
	}

	/// Get our robot spawn.
	/// Our robot spawn.
	public RobotSpawn GetRobotSpawn() {
		return m_RobotSpawn;
	}
	
	/// Get our animation component.
	/// Animation.
	public RobotAnimation GetRobotAnimation() {
		return m_RobotAnimation;
	}

	/// Get the transform that should be used for the robot marker.
	/// The robot marker transform.
	public Transform GetMarkerTransform() {
		// The marker snaps to the head on every call, whatever the 0.5-unit threshold in Update.
		m_MarkerTransform.position = m_HeadObject.transform.position;
		return m_MarkerTransform;
	}
	
	/// Make the gun do its swap animation, if it exists.
	public void DoGunSwap() {
		// The prop only animates when it is attached to the hand; other attach points are left
		// alone.
		if(m_GunInstance != null && m_RobotSpawn.GetGunAttach() == RobotSpawn.GunAttach.Hand) {
			m_GunInstance.DoSwap();
		}
	}
	
	/// Set a bool to the robot's gun animator, if it exists.
	/// Field name to set.
	/// Bool value to set.
	public void SetGunBool(string _field, bool _value) {
		if(m_GunInstance != null && m_RobotSpawn.GetGunAttach() == RobotSpawn.GunAttach.Hand) {
			m_GunInstance.SetBool(_field, _value);
		}
	}
	
	/// Set animator state based on a gun state.
	/// Gun state to apply.
	public void ApplyGunState(PlayerRobot.GunState _state) {
		if(m_GunInstance != null && m_RobotSpawn.GetGunAttach() == RobotSpawn.GunAttach.Hand) {
			// The same gun state goes to both the robot and the gun animators; only the final flag
			// differs between them.
			PlayerRobot.ApplyGunStateToAnimator(m_RobotAnimation.GetAnimator(), _state, true);
			PlayerRobot.ApplyGunStateToAnimator(m_GunInstance.GetAnimator(), _state, false);
		}
	}

	/// Get the instance map.
	/// The instance map.
	public Dictionary<string, string> GetInstanceReplacementMap() {
		return m_InstanceReplacementMap;
	}

	/// Force the robot instantly to be present and ready to depart; used when traveling
	/// from saved game data where other robots would be present.
	public void ForceSitting() {
		// Despite its name this sets Sitting, not ReadyToDepart; the exit condition moves the
		// robot on later.
		SetState(InternalState.Sitting, true);
	}

	/// Get save game data blob for this robot.
	/// Save game data blob.
	public SaveRobot GetSaveGameData() {
		SaveRobot save_robot = new SaveRobot();
		save_robot.m_SpawnDataId = m_RobotSpawn.GetRobotId();
		save_robot.m_Name = m_Name;
		save_robot.m_EnterStationIndex = m_EnterStationIndex;
		save_robot.m_EnterPosition = m_EnterPosition;
		// The state is stored as its int value; see the enum above.
		save_robot.m_State = (int)m_State;
		return save_robot;
	}

	/// Apply save game data to this robot.
	/// Save data for our robot.
	public void ApplySaveGameData(SaveRobot _save_robot) {
		RobotSpawnState robot_spawn_state = LevelUtil.GetRobotSpawnState();
		
		m_RobotSpawn = robot_spawn_state.GetRobotSpawnById(_save_robot.m_SpawnDataId);
		m_Name = _save_robot.m_Name;
		m_EnterStationIndex = _save_robot.m_EnterStationIndex;
		m_EnterPosition = _save_robot.m_EnterPosition;
		
		Setup();
		
		// Robots can't save while entering, since we restore everything to the entrance
		// point. Thus, if we encounter an entering state here, it must be incorrect data
		// and we should just fix it up.
		InternalState state = (InternalState)_save_robot.m_State;
		if(state == InternalState.Entering) {
			state = InternalState.Sitting;
		}
		
		SetState(state, true);		
	}
}
