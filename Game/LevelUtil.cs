/*
 * Static shortcuts that reach the game's state objects, managers and the player robot through the
 * MacroManager singleton, so callers need not fetch it themselves. Level data is picked by the
 * macro manager's current sequence index, and global data is reached through that level data.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public static class LevelUtil
{
  public static MacroManager GetMacroManager()
  {
    MacroManager macro_manager = MacroManager.GetInstance();
    return macro_manager;
  }

  public static GlobalData GetGlobalData()
  {
    LevelData level_data = GetLevelData();
    // Returns null when there is no level data for the current index, instead of failing on the
    // call below.
    if( level_data != null )
    {
      GlobalData global_data = level_data.GetGlobalData();
      return global_data;
    }

    return null;
  }

  public static LevelData GetLevelData()
  {
    MacroManager macro_manager = MacroManager.GetInstance();
    // The current position in the level sequence chooses which level's data is returned.
    int sequence_index = macro_manager.GetSequenceIndex();
    LevelData level_data = macro_manager.GetLevelData( sequence_index );

    return level_data;
  }

  public static Robot GetRobotPrefab()
  {
    // Nothing is cached here; each getter asks MacroManager again, so it returns whatever the
    // manager holds at call time.
    MacroManager macro_manager = LevelUtil.GetMacroManager();
    Robot robot_prefab = macro_manager.GetRobotPrefab();
    return robot_prefab;
  }

  public static FocusPointState GetFocusPointState()
  {
    MacroManager macro_manager = LevelUtil.GetMacroManager();
    FocusPointState focus_point_state = macro_manager.GetFocusPointState();
    return focus_point_state;
  }

  public static ObjectiveState GetObjectiveState()
  {
    MacroManager macro_manager = LevelUtil.GetMacroManager();
    ObjectiveState objective_state = macro_manager.GetObjectiveState(); 
    return objective_state;
  }

  public static DialogHistoryState GetDialogHistoryState()
  {
    MacroManager macro_manager = LevelUtil.GetMacroManager();
    DialogHistoryState dialog_history_state = macro_manager.GetDialogHistoryState();
    return dialog_history_state;
  }

  public static VariableState GetVariableState()
  {
    MacroManager macro_manager = LevelUtil.GetMacroManager();
    VariableState variable_state = macro_manager.GetVariableState();
    return variable_state;
  }

  public static ReplacementState GetReplacementState()
  {
    MacroManager macro_manager = LevelUtil.GetMacroManager();
    ReplacementState replace_state = macro_manager.GetReplacementState();
    return replace_state;
  }

  public static RobotSpawnState GetRobotSpawnState()
  {
    MacroManager macro_manager = LevelUtil.GetMacroManager();
    RobotSpawnState spawn_state = macro_manager.GetRobotSpawnState();
    return spawn_state;
  }

  public static DialogState GetDialogState()
  {
    MacroManager macro_manager = MacroManager.GetInstance();
    DialogState dialog_state = macro_manager.GetDialogState();
    return dialog_state;
  }

  public static HintState GetHintState()
  {
    MacroManager macro_manager = MacroManager.GetInstance();
    HintState hint_state = macro_manager.GetHintState();
    return hint_state;
  }

  public static TrainManager GetTrainManager()
  {
    MacroManager macro_manager = MacroManager.GetInstance();
    TrainManager train_manager = macro_manager.GetTrainManager();
    return train_manager;
  }

  public static CameraManager GetCameraManager()
  {
    MacroManager macro_manager = MacroManager.GetInstance();
    CameraManager camera_manager = macro_manager.GetCameraManager();
    return camera_manager;
  }

  public static PlayerRobot GetPlayerRobot()
  {
    MacroManager macro_manager = MacroManager.GetInstance();
    PlayerRobot player_robot = macro_manager.GetPlayerRobot();
    return player_robot;
  }
}
