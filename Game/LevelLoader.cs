/*
 * Loads the game scene, then either starts a new game or restores one from a save file chosen by
 * path: the main save, a per-level sequence save or a debug slot. Loading runs as a coroutine on
 * an object kept across scene loads, and that object destroys itself once the game has been handed
 * to MacroManager.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using System.Collections;

public class LevelLoader : MonoBehaviour
{
  private void Awake()
  {
    // Without this, the object and the coroutine running on it would be destroyed by the LoadScene
    // call below.
    GameObject.DontDestroyOnLoad( gameObject );
  }

  public void LoadNewGame()
  {
    StartCoroutine( DoLoadNewGame() );
  }

  public void LoadFromSave()
  {
    StartCoroutine( DoLoadFromSave( SaveGameManager.GetSaveGamePath() ) );
  }

  public void LoadFromSequenceSave( int _index )
  {
    StartCoroutine( DoLoadFromSave( SaveGameManager.GetLevelSavePath( _index ) ) );
  }

  public void LoadDebugSlot( int _slot_index )
  {
    StartCoroutine( DoLoadFromSave( SaveGameManager.GetDebugSlotPath( _slot_index ) ) );
  }

  private IEnumerator DoLoadNewGame()
  {
    MacroManager.DisableDevMode();
    SaveGameManager save_game_manager = SaveGameManager.GetInstance();
    // The Loader flag blocks saving while the scene loads, so no half-built state is saved.
    save_game_manager.SetDisableFlag( 
      SaveGameManager.SaveDisableFlag.Loader, true
    );

    SceneManager.LoadScene( "GameScene" );
    // LoadScene finishes on the next frame, so waiting one frame lets the new scene's objects
    // exist before they are used.
    yield return null;

    save_game_manager.SetDisableFlag( 
      SaveGameManager.SaveDisableFlag.Loader, false
    );

    MacroManager macro_manager = MacroManager.GetInstance();
    macro_manager.StartNewGame();

    InstanceUtil.DestroyInstance( gameObject );
  }

  private IEnumerator DoLoadFromSave( string _save_path )
  {
    MacroManager.DisableDevMode();
    
    SaveGameManager save_game_manager = SaveGameManager.GetInstance();
    save_game_manager.SetDisableFlag( 
      SaveGameManager.SaveDisableFlag.Loader, true
    );

    SceneManager.LoadScene( "GameScene" );
    yield return null;

    // The save is read while saving is still blocked, and the block is lifted before
    // StartFromSaveGame runs.
    save_game_manager.LoadSave( _save_path );

    save_game_manager.SetDisableFlag( 
      SaveGameManager.SaveDisableFlag.Loader, false
    );

    SaveGame save_game = save_game_manager.GetSaveGame();
    
    MacroManager macro_manager = MacroManager.GetInstance();
    macro_manager.StartFromSaveGame( save_game );

    InstanceUtil.DestroyInstance( gameObject );
  }
}
