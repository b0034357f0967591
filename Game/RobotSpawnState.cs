/*
 * Tracks robots across the level sequence with three id-keyed maps: spawn definitions from level
 * data, live Robot instances in the current level, and departure history shared with the save
 * game. SetupRobotStatuses must run before the rest because it creates all three maps, and it tags
 * each spawn with its config index and its position in that level's list. GetSpawnRobotList picks
 * spawns that are neither live nor departed and that pass their own condition. SpawnRobot
 * instantiates one, and DepartRobot moves it from the live map into history. GetSaveGameData and
 * ApplySaveGameData save and restore the live robots as prefab instances.
 */
using System.Collections.Generic;
using UnityEngine;

public class RobotSpawnState
{
    private Dictionary<string, Robot> m_IdToRobotMap;
    private Dictionary<string, SaveRobotHistory> m_IdToHistoryMap;
    private Dictionary<string, RobotSpawn> m_IdToRobotSpawnMap;

    public RobotSpawnState()
    {
    }

    public void SetupRobotStatuses(GlobalData _global_data, MacroManager.LevelConfig[] _level_config_list)
    {
        m_IdToRobotSpawnMap = new Dictionary<string, RobotSpawn>();
        m_IdToRobotMap = new Dictionary<string, Robot>();
        m_IdToHistoryMap = new Dictionary<string, SaveRobotHistory>();

        for (int config_index = 0; config_index < _level_config_list.Length; config_index++)
        {
            LevelData level_data = _level_config_list[config_index].m_LevelData;
            RobotSpawn[] robot_spawn_list = level_data.GetRobotSpawnList();
            int robot_index = 0;
            foreach (RobotSpawn robot_spawn in robot_spawn_list)
            {
                // For example, the third spawn of the second config gets sequence (1, 2).
                robot_spawn.SetSequence(config_index, robot_index);
                string id = robot_spawn.GetRobotId();
                // A later spawn with the same id replaces an earlier one in the map.
                m_IdToRobotSpawnMap[id] = robot_spawn;
                ++robot_index;
            }
        }
    }

    // list of robots eligible to spawn
    public List<RobotSpawn> GetSpawnRobotList(int _sequence_index)
    {
        List<RobotSpawn> spawn_robot_list = new List<RobotSpawn>();

        GlobalData global_data = LevelUtil.GetGlobalData();
        LevelData[] level_data_list = global_data.GetLevelDataList();
        // A sequence index past the end of the level list returns an empty list.
        if (_sequence_index < level_data_list.Length)
        {
            LevelData level_data = level_data_list[_sequence_index];
            RobotSpawn[] robot_spawn_list = level_data.GetRobotSpawnList();

            foreach (RobotSpawn spawn in robot_spawn_list)
            {
                string id = spawn.GetRobotId();

                Robot robot;
                // A live entry that compares equal to null, such as a destroyed Unity object,
                // counts as absent, so its spawn can be chosen again.
                if (!m_IdToRobotMap.TryGetValue(id, out robot) ||
                    robot == null)
                {
                    if (!IsRobotDeparted(id) &&
                        spawn.CheckSpawnCondition(_sequence_index))
                    {
                        spawn_robot_list.Add(spawn);
                    }
                }
            }
        }

        return spawn_robot_list;
    }

    public Robot SpawnRobot(RobotSpawn _robot_spawn, Station _station, int _enter_position)
    {
        Robot prefab = LevelUtil.GetRobotPrefab();
        Robot robot = InstanceUtil.CreateInstance(prefab);
        robot.Create(_robot_spawn, _station, _enter_position, false);

        string robot_id = _robot_spawn.GetRobotId();
        // This replaces any earlier instance stored under the same id.
        m_IdToRobotMap[robot_id] = robot;

        return robot;
    }

    public List<Robot> GetReadyToEnterList()
    {
        List<Robot> robot_list = new List<Robot>();
        foreach (KeyValuePair<string, Robot> pair in m_IdToRobotMap)
        {
            Robot robot = pair.Value;
            if (robot.IsReadyToEnter())
            {
                robot_list.Add(robot);
            }
        }
        return robot_list;
    }

    public List<Robot> GetReadyForExitList()
    {
        List<Robot> robot_list = new List<Robot>();
        foreach (KeyValuePair<string, Robot> pair in m_IdToRobotMap)
        {
            Robot robot = pair.Value;
            if (robot.IsReadyToDepart())
            {
                robot_list.Add(robot);
            }
        }

        return robot_list;
    }

    public void DepartRobot(Robot _robot)
    {
        string robot_id = _robot.GetRobotSpawn().GetRobotId();

        // remove it from the level state as it is no longer in the level
        m_IdToRobotMap.Remove(robot_id);

        SaveRobotHistory robot_history;
        // An existing history record just gets m_Departed set. Otherwise a new one is appended to
        // the save game and cached so IsRobotDeparted sees it.
        if (m_IdToHistoryMap.TryGetValue(robot_id, out robot_history))
        {
            robot_history.m_Departed = true;
        }
        else
        {
            robot_history = new SaveRobotHistory();
            robot_history.m_SpawnDataId = robot_id;
            robot_history.m_Departed = true;

            SaveGameManager save_game_manager = Singleton<SaveGameManager>.GetInstance();
            SaveGame save_game = save_game_manager.GetSaveGame();

            save_game.m_RobotHistory.Add(robot_history);
            m_IdToHistoryMap.Add(robot_id, robot_history);
        }
    }

    public bool IsRobotPresent(string _robot_id)
    {
        Robot robot;
        if (m_IdToRobotMap.TryGetValue(_robot_id, out robot))
        {
            // must check for null since this may have been destroyed outside the automated process
            return robot != null && robot.IsPresent();
        }
        return false;
    }

    public bool IsRobotDeparted(string _robot_id)
    {
        SaveRobotHistory robot_history;
        if (m_IdToHistoryMap.TryGetValue(_robot_id, out robot_history))
        {
            // A robot with no history record counts as not departed.
            return robot_history.m_Departed;
        }
        return false;
    }

    public Dictionary<string, Robot> GetIdToRobotMap()
    {
        // This returns the live map itself, so changes made by a caller affect this state.
        return m_IdToRobotMap;
    }

    public Robot GetRobotById(string _robot_id)
    {
        Robot robot;
        if (m_IdToRobotMap.TryGetValue(_robot_id, out robot))
        {
            return robot;
        }

        return null;
    }

    public RobotSpawn GetRobotSpawnById(string _robot_id)
    {
        RobotSpawn robot_spawn;
        if (m_IdToRobotSpawnMap.TryGetValue(_robot_id, out robot_spawn))
        {
            return robot_spawn;
        }

        return null;
    }

    public void ForceClear()
    {
        GameUI game_ui = GameUI.GetInstance();
        RobotListDisplay list_display = game_ui.GetRobotListDisplay();

        // Each robot's entry is removed from the robot list UI before its object is destroyed,
        // then the map is emptied; the history and spawn maps stay.
        foreach (KeyValuePair<string, Robot> pair in m_IdToRobotMap)
        {
            Robot robot = pair.Value;
            list_display.RemoveItemForRobot(robot);
            InstanceUtil.DestroyInstance(robot.gameObject);
        }
        m_IdToRobotMap.Clear();
    }

    public SaveRobot[] GetSaveGameData()
    {
        List<SaveRobot> save_list = new List<SaveRobot>();
        foreach (var robot_pair in m_IdToRobotMap)
        {
            var robot = robot_pair.Value;
            // Produces one saved record per live robot, in the map's enumeration order.
            var save_robot = robot.GetSaveGameData();
            save_list.Add(save_robot);
        }
        return save_list.ToArray();
    }

    public void ApplySaveGameData(SaveRobot[] _robot_list, List<SaveRobotHistory> _history_list)
    {
        // Entries are dropped from the map, and a new prefab instance is made for every saved
        // robot, keyed by its saved spawn id.
        m_IdToRobotMap.Clear();
        Robot prefab = LevelUtil.GetRobotPrefab();
        foreach (SaveRobot save_robot in _robot_list)
        {
            Robot robot = InstanceUtil.CreateInstance(prefab);
            robot.ApplySaveGameData(save_robot);
            m_IdToRobotMap[save_robot.m_SpawnDataId] = robot;
        }

        // The history map is rebuilt from the loaded list, and a later record with a repeated id
        // wins.
        m_IdToHistoryMap.Clear();
        foreach (SaveRobotHistory history in _history_list)
        {
            m_IdToHistoryMap[history.m_SpawnDataId] = history;
        }
    }
}
