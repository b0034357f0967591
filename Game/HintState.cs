/*
 * Holds the hint table from the global data and which hint, if any, is current, with the current
 * id and the ever-clicked flag kept in the save record. SetupHints must run before
 * ApplySaveGameData, which adopts the save record the other setters write to. Each change to the
 * current hint refreshes whether the hint button shows.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class HintState
{
  private Dictionary<string, Hint> m_HintMap;
  private SaveHint m_SaveHint;
  private Hint m_CurrentHint;

  public HintState()
  {

  }

  public void SetupHints( GlobalData _global_data )
  {
    m_HintMap = new Dictionary<string, Hint>();
    
    Hint[] hints = _global_data.GetHintList();
    foreach( Hint hint in hints )
    {
      // The indexer lets a later hint with the same id replace an earlier one.
      m_HintMap[ hint.GetId() ] = hint;
    }
  }

  public void SetCurrentHint( string _hint_id )
  {
    Hint available_hint;
    // Unknown ids are ignored and leave the current hint as it was.
    if( m_HintMap.TryGetValue( _hint_id, out available_hint ) )
    {
      m_SaveHint.m_CurrentHint = _hint_id;
      m_CurrentHint = available_hint;
      
      UpdateHintButton();
    }
  }

  public void ClearHint()
  {
    m_SaveHint.m_CurrentHint = null;
    m_CurrentHint = null;
    
    UpdateHintButton();
  }

  public Hint GetCurrentHint()
  {
    return m_CurrentHint;
  }

  public Hint GetHintById( string _hint_id )
  {
    Hint hint_data;
    if( m_HintMap.TryGetValue( _hint_id, out hint_data ) )
    {
      return hint_data;
    }

    return null;
  }

  public bool CheckEverClicked()
  {
    return m_SaveHint.m_EverClicked;
  }

  public void SetClicked()
  {
    m_SaveHint.m_EverClicked = true;
  }

  public void UpdateHintButton()
  {
    // The button shows until the player has clicked it once, and afterwards only while a hint is
    // current; SetClicked alone does not refresh it.
    bool activation_state = !m_SaveHint.m_EverClicked 
      || m_CurrentHint != null;

    GameUI game_ui = GameUI.GetInstance();
    HintButton hint_button = game_ui.GetHintButton();
    hint_button.gameObject.SetActive( activation_state ); 
  }

  public void ApplySaveGameData( SaveHint _save_data )
  {
    m_SaveHint = _save_data;
    m_CurrentHint = null;

    if( !string.IsNullOrEmpty( m_SaveHint.m_CurrentHint ) )
    {
      // If the saved id is not in the table, m_CurrentHint stays null while the saved id is kept.
      m_HintMap.TryGetValue(
        m_SaveHint.m_CurrentHint, out m_CurrentHint
      );
    }

    UpdateHintButton();
  }
}
