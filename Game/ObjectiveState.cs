/*
 * Keeps objective definitions keyed by id alongside their progress records, and pushes changes to
 * the objective list and notification UI. SetupObjectives must run first to build the definition
 * map. It tags each level's objectives with that level's sequence index and global ones with -1,
 * and ApplySaveGameData then loads the status records and refreshes the list. Status records are
 * created on demand by GetStatusById, which also appends each new one to the save game's objective
 * list. Later ids overwrite earlier ones in the definition map, so a global objective shadows a
 * level objective with the same id.
 */
using System.Collections.Generic;
using UnityEngine;

public class ObjectiveState
{
    private Dictionary<string, SaveObjective> m_ObjectiveStatusMap;
    private Dictionary<string, Objective> m_ObjectiveMap;

    public ObjectiveState()
    {
    }

    public void SetupObjectives(GlobalData _global_data, MacroManager.LevelConfig[] _level_config_list)
    {
        m_ObjectiveMap = new Dictionary<string, Objective>();

        List<Objective> objective_list = new List<Objective>();

        for (int config_index = 0; config_index < _level_config_list.Length; config_index++)
        {
            LevelData level_data = _level_config_list[config_index].m_LevelData;
            Objective[] level_objective_list = level_data.GetObjectiveList();

            foreach (Objective objective in level_objective_list)
            {
                // The sequence index is the position in the level config list, so objectives from
                // the second config get 1.
                objective.SetSequenceIndex(config_index);
            }

            objective_list.AddRange(level_objective_list);
        }


        Objective[] global_objective_list = _global_data.GetObjectiveList();
        foreach (var objective in global_objective_list)
        {
            // -1 for isn't tied to sequence
            objective.SetSequenceIndex(-1);
        }
        objective_list.AddRange(_global_data.GetObjectiveList());

        foreach (Objective obj in objective_list)
        {
            m_ObjectiveMap[obj.m_Id] = obj;
        }

    }

    public void RefreshObjectiveList()
    {
        GameUI game_ui = GameUI.GetInstance();
        ObjectiveDisplay objective_display = game_ui.GetObjectiveDisplay();
        // The display is cleared first so each refresh rebuilds the list from the status records.
        objective_display.ClearList();
        MacroManager macro_manager = MacroManager.GetInstance();
        int sequence_index = macro_manager.GetSequenceIndex();

        foreach (KeyValuePair<string, SaveObjective> status_pair in m_ObjectiveStatusMap)
        {
            SaveObjective status = status_pair.Value;
            Objective objective;
            // Only started, unfinished objectives with a known definition are listed. For example,
            // goal 3 with progress 3 counts as finished and is skipped.
            if (status.m_Started &&
                m_ObjectiveMap.TryGetValue(status_pair.Key, out objective) &&
                status.m_Progress < objective.m_GoalAmount)
            {
                int objective_sequence_index = objective.GetSequenceIndex();

                // by this point, the objective status may have been loaded from the save game 
                // or set during the previous level
                // so we now need to check the sequence index:
                // -1 - always show
                // 0/1/2 - only show if your on level 0/1/2
                if (objective_sequence_index < 0 ||
                    objective_sequence_index == sequence_index)
                {
                    objective_display.OnQuestStart(status_pair.Key);
                }
            }
        }

        // Auto-start objectives not started yet run through StartObjective; started ones were
        // listed above, or are finished.
        foreach (KeyValuePair<string, Objective> objective_pair in m_ObjectiveMap)
        {
            Objective objective = objective_pair.Value;
            if (objective.m_AutoStart)
            {
                int objective_sequence_index = objective.GetSequenceIndex();

                // GetStatusById creates a record when none exists, so checking an auto-start
                // objective here adds an unstarted record to the save game before StartObjective
                // marks it started.
                if ((objective_sequence_index < 0 ||
                    objective_sequence_index == sequence_index) &&
                    !GetStatusById(objective_pair.Key).m_Started)
                {
                    StartObjective(objective_pair.Key);
                }
            }
        }
    }

    public void StartObjective(string _id)
    {
        SaveObjective status = GetStatusById(_id);
        GameUI game_ui = GameUI.GetInstance();
        // The notification is shown only on the first start; starting an already started objective
        // just adds it to the display again.
        if (!status.m_Started)
        {
            NotificationDisplay notification_display = game_ui.GetNotificationDisplay();
            Objective objective = GetObjective(_id);
            notification_display.ObjectiveStarted(objective);
        }
        status.m_Started = true;

        ObjectiveDisplay preview_display = game_ui.GetObjectiveDisplay();
        preview_display.OnQuestStart(_id);
    }

    // the progress here isn't a %, it's earning a number of steps towards an objective
    public void AddObjectiveProgress(string _id)
    {
        SaveObjective status = GetStatusById(_id);
        GameUI game_ui = GameUI.GetInstance();
        Objective objective = GetObjective(_id);
        // The notification fires on the call that reaches the goal. With goal 3 it fires when
        // progress goes from 2 to 3, and later calls keep counting past the goal without
        // notifying.
        if (status.m_Progress == objective.m_GoalAmount - 1)
        {
            NotificationDisplay notification_display = game_ui.GetNotificationDisplay();
            notification_display.ObjectiveCompleted(objective);
        }

        status.m_Progress++;
        ObjectiveDisplay preview_display = game_ui.GetObjectiveDisplay();
        preview_display.OnQuestProgress(_id);
    }

    public int GetObjectiveProgress(string _id)
    {
        SaveObjective status = GetStatusById(_id);
        return status.m_Progress;
    }

    // 0.0 to 1.0
    public float GetObjectiveCompletePercent(string _id)
    {
        Objective objective = GetObjective(_id);
        SaveObjective status = GetStatusById(_id);
        // For example, 1 of 4 steps gives 0.25, and progress past the goal is clamped to 1.
        float out_value = Mathf.Clamp01((float)status.m_Progress / objective.m_GoalAmount);
        return out_value;
    }

    public bool IsObjectiveComplete(string _id)
    {
        Objective objective = GetObjective(_id);
        // An id with no definition is logged and reported as complete.
        if (objective == null)
        {
            Debug.Log("objective not found for: " + _id);
            return true;
        }

        SaveObjective status = GetStatusById(_id);
        if (status != null)
        {
            bool out_value = status.m_Progress >= objective.m_GoalAmount;
            return out_value;
        }

        Debug.Log("status not found for: " + _id);
        return true;
    }

    public Objective GetObjective(string _id)
    {
        Objective objective;
        m_ObjectiveMap.TryGetValue(_id, out objective);
        return objective;
    }

    private SaveObjective GetStatusById(string _id)
    {
        SaveObjective status;
        // A missing record is created, appended to the current save game's objective list and
        // cached, so later lookups of the same id return it.
        if (!m_ObjectiveStatusMap.TryGetValue(_id, out status))
        {
            status = new SaveObjective();
            status.m_Id = _id;

            SaveGame save_game = SaveGameManager.GetSaveGameInstance();
            save_game.m_ObjectiveState.Add(status);
            m_ObjectiveStatusMap[_id] = status;
        }

        return status;
    }

    public void ApplySaveGameData(List<SaveObjective> _save_list)
    {
        // The status map is replaced as a whole, and a later saved record with a repeated id wins.
        // The refresh that follows needs SetupObjectives to have built m_ObjectiveMap.
        m_ObjectiveStatusMap = new Dictionary<string, SaveObjective>();

        foreach (var status in _save_list)
        {
            m_ObjectiveStatusMap[status.m_Id] = status;
        }

        RefreshObjectiveList();
    }
}
