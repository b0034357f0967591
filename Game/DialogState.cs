/*
 * Tracks the one robot the player is talking to and drives entering and leaving a conversation.
 * StartDialog hides the robot list, opens the dialog panel, starts or resumes the robot's dialog
 * handler, turns both robots toward each other and records the robot as active. StopDialog undoes
 * those steps for the same robot. The active robot is the state all methods share and the only
 * thing saved: GetSaveGameData writes its id and exit-node flag, and ApplySaveGameData finds the
 * robot again and reopens its dialog in restore mode.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

public class DialogState
{
  /// <summary>
  /// Null while no conversation is open; set at the end of StartDialog and cleared in StopDialog.
  /// </summary>
  private Robot m_ActiveRobot;

  public DialogState()
  {

  }

  public void StartDialog( Robot _robot, bool _restore, bool _exit )
  {
    // A start while a conversation is already open does nothing, so only one dialog can be active
    // at a time and StopDialog must run first.
    if( m_ActiveRobot == null )
    {
      GameUI game_ui = GameUI.GetInstance();

      DialogDisplay dialog_display = game_ui.GetDialogDisplay();
      RobotListDisplay robot_list_display = game_ui.GetRobotListDisplay();
      
      robot_list_display.Deactivate();

      DialogHandler dialog_handler = _robot.GetDialogHandler();
      DialogData dialog_data = dialog_handler.GetDialogData();

      DialogHistoryState dialog_history_state = LevelUtil.GetDialogHistoryState();
      dialog_history_state.SetDialogSeen( dialog_data, true );

      dialog_display.gameObject.SetActive(true);
      dialog_display.SetHandler( _robot );
      
      // Applied before the handler starts or restores, and read back by GetSaveGameData when the
      // game is saved.
      dialog_handler.SetIsExitNodeActivated( _exit );

      // _restore picks RestoreDialog, which ApplySaveGameData uses to resume a saved conversation,
      // over a fresh start.
      if( _restore )
      {
        dialog_handler.RestoreDialog();
      }
      else
      {
        dialog_handler.StartDialog();
      }

      RobotAnimation robot_animation = _robot.GetRobotAnimation();
      Transform robot_marker_transform = _robot.GetMarkerTransform();

      PlayerRobot player_robot = LevelUtil.GetPlayerRobot();
      RobotAnimation player_robot_animation = player_robot.GetRobotAnimation();
      Transform player_marker_transform = player_robot.GetMarkerTransform();

      // Each robot looks at the other's marker transform; StopDialog clears both targets.
      player_robot_animation.SetLookAtTarget( robot_marker_transform );
      robot_animation.SetLookAtTarget( player_marker_transform );

      m_ActiveRobot = _robot;

      AudioEvents.GetInstance().RobotDialogStart(
        _robot, _robot.GetRobotSpawn()
      );

      // Requests a save with m_ActiveRobot already set, so GetSaveGameData records this
      // conversation.
      SaveGameManager sm = SaveGameManager.GetInstance();
      sm.RequestSave();
    }
  }

  public void StopDialog( Robot _robot )
  {
    // Null, or any robot other than the active one, changes nothing.
    if( _robot != null && m_ActiveRobot == _robot )
    {
      GameUI game_ui = GameUI.GetInstance();
      DialogDisplay dialog_display = game_ui.GetDialogDisplay();
      RobotListDisplay robot_list_display = game_ui.GetRobotListDisplay();
      
      robot_list_display.Activate();
      dialog_display.CloseDialog();
      dialog_display.gameObject.SetActive(false);
      
      RobotAnimation robot_animation = _robot.GetRobotAnimation();
      
      PlayerRobot player_robot = LevelUtil.GetPlayerRobot();
      RobotAnimation player_robot_animation = player_robot.GetRobotAnimation();
      
      player_robot_animation.ClearLookAtTarget();
      robot_animation.ClearLookAtTarget();

      // Read before m_ActiveRobot is cleared below; at this point it is the same robot as _robot.
      DialogHandler dialog_handler = m_ActiveRobot.GetDialogHandler();
      dialog_handler.CloseDialog();

      m_ActiveRobot = null;

      CameraManager camera_manager = LevelUtil.GetCameraManager();
      camera_manager.SetWideCamera();

      AudioEvents.GetInstance().RobotDialogEnd( 
        _robot, _robot.GetRobotSpawn() 
      );

      SaveGameManager save_manager = SaveGameManager.GetInstance();
      // Clears the CheckpointDialog save block right before the save request below.
      save_manager.SetDisableFlag(
        SaveGameManager.SaveDisableFlag.CheckpointDialog, false
      );

      save_manager.RequestSave();
    }
  }

  public Robot GetActiveRobot()
  {
    return m_ActiveRobot;
  }

  public SaveActiveDialog GetSaveGameData()
  {
    SaveActiveDialog save_active_dialog = new SaveActiveDialog();

    // With no active robot the record keeps its default fields, and ApplySaveGameData treats a
    // null or empty id as no open dialog.
    if ( m_ActiveRobot != null )
    {
      save_active_dialog.m_RobotId = m_ActiveRobot.GetRobotSpawn().GetRobotId();
      save_active_dialog.m_ExitNodeActivated = m_ActiveRobot.GetDialogHandler().IsExitNodeActivated();
    }

    return save_active_dialog;
  }

  public void ApplySaveGameData( SaveActiveDialog _save_data )
  {
    bool active_robot_found = false;
    string robot_id = _save_data.m_RobotId;

    // An empty id, or one that GetRobotById does not find, falls through to reactivating the robot
    // list below, the same state StopDialog leaves.
    if( !String.IsNullOrEmpty( robot_id ) )
    {
      MacroManager macro_manager = MacroManager.GetInstance();
      RobotSpawnState spawn_state = macro_manager.GetRobotSpawnState(); 
      Robot robot = spawn_state.GetRobotById( robot_id );

      if( robot != null )
      {
        StartDialog( robot, true, _save_data.m_ExitNodeActivated );
        active_robot_found = true;
      }
    }

    if( !active_robot_found )
    {
      GameUI game_ui = GameUI.GetInstance();
      RobotListDisplay robot_list_display = game_ui.GetRobotListDisplay();
      robot_list_display.Activate();
    }
  }
}
