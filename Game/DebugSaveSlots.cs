using UnityEngine;

// A utility tool to trigger save and load functionality on debug save slots.
//! class DebugSaveSlots : MonoBehaviour
public class DebugSaveSlots : MonoBehaviour
//! \cond
{
	[SerializeField]
	private MainMenuDisplay m_MainMenuDisplay;

	// intended to be used as a ui button target without match start
	public void SaveSlot(int _slot_index)
	{
		if (m_MainMenuDisplay == null)
		{
			SaveGameManager save_game_manager = Singleton<SaveGameManager>.GetInstance();
			save_game_manager.RequestSaveSlot(_slot_index);
		}
	}

	// intended to be used as a ui button target with or without match start
	public void LoadSlot(int _slot_index)
	{
		SaveGameManager save_game_manager = Singleton<SaveGameManager>.GetInstance();
				
		if (save_game_manager.HasDebugSlotFile(_slot_index))
		{
			// From the main menu a new loader object starts the match for the slot; in a match,
			// the macro state is reset before the save is applied.
			if (m_MainMenuDisplay != null)
			{
				// Handle match spawn for this debug slot.
				GameObject load_game = new GameObject();
				LevelLoader level_loader = load_game.AddComponent<LevelLoader>();
				level_loader.LoadDebugSlot(_slot_index);
			}
			else
			{
				MacroManager macro_manager = MacroManager.GetInstance();	
				macro_manager.DebugReset();
				string save_path = SaveGameManager.GetDebugSlotPath(_slot_index);
				save_game_manager.LoadSave(save_path);
				macro_manager.StartFromSaveGame(save_game_manager.GetSaveGame());
			}
		}
	}

	public void LoadSequence(int _sequence_index)
	{
		MacroManager macro_manager = MacroManager.GetInstance();
		if (macro_manager != null)
		{
			MacroManager.LevelConfig[] level_configs = macro_manager.GetLevelConfigList();
			// Out-of-range indices are ignored rather than reset.
			if (_sequence_index >= 0 && _sequence_index < level_configs.Length)
			{
				macro_manager.DebugReset();
				macro_manager.StartFromSequence(_sequence_index);
			}
		}
	}
}
//! \endcond
