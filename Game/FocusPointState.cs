/*
 * Keeps the unlocked status of focus points, pairing a fixed table of definitions from the global
 * data with per-id status records held in the save game. SetFocusPoint changes a point's status,
 * posts added or removed notifications and keeps the focus point display in step, while the Check
 * methods read the status. ApplySaveGameData must run before any status lookup, since it is the
 * only place the status map is created. SetupNewLevel then locks every point and unlocks the
 * level's starting points.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class FocusPointState
{
  /// <summary>
  /// Status per focus point id: the saved records, plus any created on first lookup by
  /// GetStatusById.
  /// </summary>
  private Dictionary<string, SaveFocusPoint> m_FocusPointStatusMap;
  private Dictionary<string, FocusPoint> m_FocusPointMap;
  
  public FocusPointState()
  {
  }

  public void SetupFocusPoints( GlobalData _global_data )
  {
    // Add throws on a duplicate id, so every definition in the global list needs a distinct id.
    m_FocusPointMap = new Dictionary<string, FocusPoint>();
    
    FocusPoint[] focus_points = _global_data.GetFocusPointList();
    foreach( FocusPoint focus_point in focus_points )
    {
      m_FocusPointMap.Add( focus_point.GetId(), focus_point );
    }
  }

  public void SetFocusPoint( 
    string _focus_point, 
    bool _value, 
    bool _level_refresh = false )
  {
    SaveFocusPoint status = GetStatusById( _focus_point );

    GameUI game_ui = GameUI.GetInstance();
    // Posts "added" for a point never unlocked before, or for one currently locked unless this is
    // a level refresh. Example: SetupNewLevel locks a point unlocked in an earlier level and
    // re-adds it with _level_refresh true; m_EverUnlocked is true, so no notification appears,
    // while a starting point never unlocked still notifies.
    if( 
      _value 
      && (
        !status.m_EverUnlocked || (
          !status.m_Unlocked 
          && !_level_refresh 
        )
      )
    )
    {
      NotificationDisplay notification_display = game_ui.GetNotificationDisplay();
      FocusPoint focus_point = GetFocusPoint( _focus_point );
      notification_display.FocusPointAdded( focus_point );
    }
    else if( !_value 
      && status.m_Unlocked 
    )
    {
      // Removal notifies only when the point was unlocked; locking an already locked point is
      // silent.
      NotificationDisplay notification_display = game_ui.GetNotificationDisplay();
      FocusPoint focus_point = GetFocusPoint( _focus_point );
      notification_display.FocusPointRemoved( focus_point );
    }

    status.m_Unlocked = _value;
    // m_EverUnlocked only turns on, so locking a point keeps its history.
    status.m_EverUnlocked = status.m_EverUnlocked || _value;

    FocusPointDisplay focus_point_display = game_ui.GetFocusPointDisplay();

    // The display is updated on every call, whether or not a notification was posted.
    if ( _value )
    {
      focus_point_display.AddFocusPoint( _focus_point );
    }
    else
    {
      focus_point_display.RemoveFocusPoint( _focus_point );
    }
  }

  public bool CheckFocusPoint( string _focus_point )
  {
    SaveFocusPoint status = GetStatusById( _focus_point );
    return status.m_Unlocked;
  }

  public bool CheckFocusPointEverUnlocked( string _focus_point )
  {
    SaveFocusPoint status = GetStatusById( _focus_point );
    return status.m_EverUnlocked;
  }

  public FocusPoint GetFocusPoint( string _focus_point )
  {
    FocusPoint return_value;
    // Returns null for an unknown id, since TryGetValue leaves the out value at its default.
    m_FocusPointMap.TryGetValue( _focus_point, out return_value );
    return return_value;
  }

  public void SetupNewLevel( LevelData _level_data )
  {
    GameUI game_ui = GameUI.GetInstance();
    FocusPointDisplay focus_point_display = game_ui.GetFocusPointDisplay();
    focus_point_display.ClearList();

    foreach( KeyValuePair<string, SaveFocusPoint> fp_pair in m_FocusPointStatusMap )
    {
      SaveFocusPoint status = fp_pair.Value;
      // Only the current unlock is cleared; m_EverUnlocked stays, which the notification check in
      // SetFocusPoint relies on.
      status.m_Unlocked = false;
    }

    string[] starting_points = _level_data.GetStartingFocusPointList();
    foreach( string starting_point in starting_points )
    {
      SetFocusPoint( starting_point, true, true );
    } 
  }

  public bool IsFocusPointEverUsed()
  {
    SaveGameManager save_manager = SaveGameManager.GetInstance();
    SaveGame save_game = save_manager.GetSaveGame();

    return save_game.m_FocusPointEverUsed;
  }

  public void SetFocusPointUsed()
  {
    SaveGameManager save_manager = SaveGameManager.GetInstance();
    SaveGame save_game = save_manager.GetSaveGame();
    
    save_game.m_FocusPointEverUsed = true;
  }

  private SaveFocusPoint GetStatusById( string _id )
  {
    SaveFocusPoint return_value;
    // An unknown id gets a new locked record that is also appended to the save game's list, so
    // checking any id creates saved state.
    if( !m_FocusPointStatusMap.TryGetValue( _id, out return_value ) )
    {
      return_value = new SaveFocusPoint();
      return_value.m_Id = _id;

      SaveGame save = SaveGameManager.GetSaveGameInstance();
      save.m_FocusPointState.Add( return_value );

      m_FocusPointStatusMap[ _id ] = return_value;
    }

    return return_value;
  }

  public void ApplySaveGameData( List<SaveFocusPoint> _save_list )
  {
    GameUI game_ui = GameUI.GetInstance();
    FocusPointDisplay focus_point_display = game_ui.GetFocusPointDisplay();
    focus_point_display.ClearList();

    m_FocusPointStatusMap = new Dictionary<string, SaveFocusPoint>();
    foreach( SaveFocusPoint status in _save_list )
    {
      // A later record with the same id replaces an earlier one in the map.
      m_FocusPointStatusMap[ status.m_Id ] = status;
      
      if( status.m_Unlocked )
      {
        focus_point_display.AddFocusPoint( status.m_Id );
      }
    }
  }
}
