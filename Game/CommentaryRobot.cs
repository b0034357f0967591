/*
 * Puts a commentary robot at the first station when dev mode is on, no save game exists, or the
 * save has commentary mode set, and hides it otherwise. Its dialog then follows the current level
 * sequence.
 */
using UnityEngine;

public class CommentaryRobot : Robot
{
    [SerializeField]
    private RobotSpawn m_SpawnData;
    [SerializeField]
    private DialogData[] m_DialogDataList;

    private void Start()
    {
        var save_game_manager = Singleton<SaveGameManager>.GetInstance();
        var save_game = save_game_manager.GetSaveGame();

        if (MacroManager.IsDevMode() ||
            save_game == null || save_game.m_CommentaryMode)
        {
            m_SpawnData.SetSequence(0, -1);
            GlobalData global_data = LevelUtil.GetGlobalData();
            Station[] station_list = global_data.GetStationList();
            Create(m_SpawnData, station_list[0], 0, true);
        }
        else
        {
            gameObject.SetActive(false);
        }
    }

    public override DialogData GetDialogData()
    {
        MacroManager macro_manager = MacroManager.GetInstance();
        int level_index = macro_manager.GetSequenceIndex();
        // The sequence index is clamped to the last entry, so with three dialogs a sequence index
        // of 5 still uses the third.
        DialogData dialog_data = m_DialogDataList[Mathf.Min(level_index, m_DialogDataList.Length - 1)];
        m_SpawnData.SetDialogData(dialog_data);
        m_SpawnData.SetSequence(level_index, -1);
        return base.GetDialogData();
    }
}
