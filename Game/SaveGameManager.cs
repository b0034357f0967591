/*
 * Keeps one in-memory save game and a separate macro save, and writes each as a binary-formatted
 * file under Application.persistentDataPath. Callers queue saves through RequestSave. Update
 * batches these and calls AttemptSaveImmediate once requests go quiet for 0.5 s, 5 s pass since
 * the first request, or no main save file exists yet. AttemptSaveImmediate writes the main file
 * and copies it to per-sequence level files. While any disable flag is set, an attempt becomes a
 * deferred request that Update retries every frame until the flags clear.
 */
using UnityEngine;
using System.Runtime.Serialization.Formatters.Binary;
using System.IO;

[System.Serializable]
public class SaveTrackNode
{
	[SerializeField] public TrackNode.PrefabSource m_PrefabSource;
	[SerializeField] public int m_PrefabIndex;
	[SerializeField] public int m_StationIndex;
}

[System.Serializable]
public class SaveTrackGenerator
{
	[SerializeField] public float m_CurrentPosition;
	[SerializeField] public SaveTrackNode[] m_NodeList;
}

[System.Serializable]
public class SaveTrainManager
{
	[SerializeField] public string m_DefaultVideo;
	[SerializeField] public string m_CurrentVideo;

	[SerializeField] public DynamicLightSetting[] m_DefaultLightSettingList;
	[SerializeField] public DynamicLightSetting[] m_LightSettingList;

	[SerializeField] public bool[] m_DoorOpenState;
}

[System.Serializable]
public class SaveHint
{
	[SerializeField] public bool m_EverClicked;
	[SerializeField] public string m_CurrentHint;
}

public class SaveGameManager : Singleton<SaveGameManager>
{
	/// <summary>
	/// Each constant is a distinct bit, so several can be combined in m_DisableFlag; the enum
	/// reuses the same values so it can be cast straight to int.
	/// </summary>
	public const int s_DisableMacro = 1;
	public const int s_DisableSequence = 2;
	public const int s_DisableStation = 4;
	public const int s_DisableDialog = 8;
	public const int s_DisableLoader = 16;

	public enum SaveDisableFlag
	{
		Macro = s_DisableMacro,
		Sequence = s_DisableSequence,
		Station = s_DisableStation,
		CheckpointDialog = s_DisableDialog,
		Loader = s_DisableLoader
	}

	private const string s_SaveGameFile = "savegame.sav";
	private const string s_MacroSaveFile = "macrosave.sav";
	private const string s_LevelSaveGameFile = "level";
	private const string s_DebugSaveSlotFile = "debugslot";

	/// <summary>
	/// Created lazily by GetSaveGame and replaced wholesale by LoadSave.
	/// </summary>
	private SaveGame m_SaveGame;
	private byte[] m_SaveGameBytes;
	private MacroSave m_MacroSave;

	// Autosave
	private bool m_SaveRequested;
	/// <summary>
	/// Level index still waiting for a copy after a deferred attempt; -1 means none.
	/// </summary>
	private int m_SequenceIndex;
	/// <summary>
	/// Timers in seconds, advanced only while a request is pending and reset by RequestSave.
	/// </summary>
	private float m_TimeSinceFirstRequest;
	private float m_TimeSinceLastRequest;
	private const float s_SaveBatchDelayMin = 0.5f;
	private const float s_SaveBatchDelayMax = 5.0f;

	// Debugging
	private int m_DisableFlag;
	/// <summary>
	/// Debug slot waiting to be written; -1 means no request.
	/// </summary>
	private int m_SaveSlotRequest = -1;

	void Start()
	{
		LoadMacroSave();

		m_SaveRequested = false;
		m_SequenceIndex = -1;
	}

	void Update()
	{
		// An immediate save may have been requested during loading
		MacroManager macro = MacroManager.GetInstance();
		// With no MacroManager, SaveToDisk would write nothing, so any pending request is dropped.
		if (macro == null)
		{
			m_SaveRequested = false;
		}

		if (m_SaveRequested)
		{
			float delta = Time.deltaTime;
			m_TimeSinceFirstRequest += delta;
			m_TimeSinceLastRequest += delta;

			// Example: requests every 0.3 s keep resetting the quiet timer, so no save fires until
			// the first-request timer reaches 5 s.
			bool has_save_game = HasSaveGameFile();

			// Batch: allow the value to shift until there is a quiet period. Saving every
			// update would ensure no lost work in a browser crash, but saving on this
			// schedule is to make the cost of the saves negligible.
			if (!has_save_game || m_TimeSinceFirstRequest >= s_SaveBatchDelayMax || m_TimeSinceLastRequest >= s_SaveBatchDelayMin)
			{
				AttemptSaveImmediate();
			}
		}

		// A debug slot request waits here until every disable flag is cleared.
		if (m_SaveSlotRequest >= 0 && m_DisableFlag == 0)
		{
			SaveDebugSlotToDisk(m_SaveSlotRequest);
			m_SaveSlotRequest = -1;
		}
	}

	public SaveGame GetSaveGame()
	{
		if (m_SaveGame == null)
		{
			CreateNewSaveGame();
		}

		return m_SaveGame;
	}

	/// <summary>
	/// Serializes through the same formatter as the disk saves, creating an empty save game first
	/// if none exists.
	/// </summary>
	public byte[] GetSaveGameBytes()
	{
		SaveGame save = GetSaveGame();
		BinaryFormatter bf = SerializeUtil.CreateBinaryFormatter();

		MemoryStream stream = new MemoryStream();
		bf.Serialize(stream, save);

		byte[] byte_array = stream.ToArray();
		return byte_array;
	}

	/// <summary>
	/// Every listed member starts non-null and empty, but fields inside the new SaveTrackGenerator,
	/// such as m_NodeList, stay null.
	/// </summary>
	public void CreateNewSaveGame()
	{
		m_SaveGame = new SaveGame();
		m_SaveGame.m_DialogState = new SaveActiveDialog();
		m_SaveGame.m_RobotSpawnState = new SaveRobot[0];
		m_SaveGame.m_TrackGenerator = new SaveTrackGenerator();
		m_SaveGame.m_FocusPointState = new System.Collections.Generic.List<SaveFocusPoint>();
		m_SaveGame.m_VariableState = new string[0];
		m_SaveGame.m_ObjectiveState = new System.Collections.Generic.List<SaveObjective>();
		m_SaveGame.m_ReplacementState = new System.Collections.Generic.List<SaveReplacement>();
		m_SaveGame.m_DialogHistoryState = new System.Collections.Generic.List<SaveDialog>();
	}

	public bool HasSaveGameFile()
	{
		string filename = GetSaveGamePath();
		return File.Exists(filename);
	}

	public void DeleteSaveGameFile()
	{
		string filename = GetSaveGamePath();
		File.Delete(filename);
	}

	public void DeleteSequenceSave(int _index)
	{
		string filename = GetLevelSavePath(_index);
		File.Delete(filename);
	}

	public bool HasDebugSlotFile(int _slot_index)
	{
		string filename = GetDebugSlotPath(_slot_index);
		return File.Exists(filename);
	}

	/// <summary>
	/// Only the first request of a batch starts the 5 s window; later requests just restart the
	/// quiet period.
	/// </summary>
	public void RequestSave()
	{
		if (!m_SaveRequested)
		{
			m_TimeSinceFirstRequest = 0.0f;
		}

		m_TimeSinceLastRequest = 0.0f;
		m_SaveRequested = true;
	}

	public void ClearPendingSaveRequests()
	{
		m_SaveRequested = false;
	}

	/// <summary>
	/// Pushing the first-request timer to the maximum makes the next Update attempt the save at
	/// once.
	/// </summary>
	public void RequestSaveImmediate(int _sequence_index)
	{
		RequestSave();

		// This could be a disabled request, so remember for it; a later retry without an index
		// keeps it
		if (_sequence_index >= 0)
		{
			m_SequenceIndex = _sequence_index;
		}

		// The immediate request should not be delayed
		m_TimeSinceFirstRequest = s_SaveBatchDelayMax;
	}

	/// <summary>
	/// While any flag is set, nothing is written and the call becomes a deferred request that keeps
	/// the sequence index for later.
	/// </summary>
	public void AttemptSaveImmediate(int _sequence_index = -1)
	{
		if (m_DisableFlag == 0)
		{
			string filename = GetSaveGamePath();
			SaveToDisk(filename);

			if (m_SequenceIndex >= 0)
			{
				// The save game might have been requested before in a disabled sequence
				CopySaveFileToLevelSave(m_SequenceIndex);
			}

			// Example: a remembered index of 3 and an argument of 3 give one copy to level3.sav,
			// not two.
			if (_sequence_index >= 0 && _sequence_index != m_SequenceIndex)
			{
				// If the levels have same index (e.g. end of station -> start of station) this would be a double copy
				CopySaveFileToLevelSave(_sequence_index);
			}

			// Clearing these ends the pending batch, so Update stops retrying.
			m_SequenceIndex = -1;
			m_SaveRequested = false;

			if (m_SaveSlotRequest >= 0)
			{
				SaveDebugSlotToDisk(m_SaveSlotRequest);
				m_SaveSlotRequest = -1;
			}
		}
		else
		{
			// The immediate save request has been disabled; just make a batched save request
			RequestSaveImmediate(_sequence_index);
		}
	}

	public void RequestSaveSlot(int _slot_index)
	{
		m_SaveSlotRequest = _slot_index;
	}

	/// <summary>
	/// The save game is refreshed from MacroManager first; FileMode.Create truncates any existing
	/// file, and without a MacroManager no file is touched.
	/// </summary>
	private void SaveToDisk(string _filename)
	{
		MacroManager macro = MacroManager.GetInstance();
		if (macro != null)
		{
			macro.RefreshSaveGame(m_SaveGame);

			BinaryFormatter bf = SerializeUtil.CreateBinaryFormatter();
			using FileStream file = File.Open(_filename, FileMode.Create, FileAccess.Write);
			bf.Serialize(file, m_SaveGame);
		}
	}

	/// <summary>
	/// Writes the current save game to the slot file, then shows the slot index on the debug
	/// display.
	/// </summary>
	private void SaveDebugSlotToDisk(int _index)
	{
		SaveToDisk(GetDebugSlotPath(_index));
		GameUI.GetInstance().GetDebugDisplay().ShowSaveSlot(_index);
	}

	/// <summary>
	/// Replaces the in-memory save game with the file's contents; a missing file or a failed
	/// deserialize throws to the caller.
	/// </summary>
	public void LoadSave(string _filename)
	{
		BinaryFormatter bf = SerializeUtil.CreateBinaryFormatter();
		using FileStream file = File.OpenRead(_filename);
		m_SaveGame = (SaveGame)bf.Deserialize(file);
	}

	/// <summary>
	/// Example: setting Station and CheckpointDialog gives 12; clearing Station leaves 8, which
	/// still blocks saving.
	/// </summary>
	public void SetDisableFlag(SaveDisableFlag _flag, bool _disabled)
	{
		if (_disabled)
		{
			m_DisableFlag |= (int)_flag;
		}
		else
		{
			m_DisableFlag &= ~(int)_flag;
		}
	}

	public void ClearDisableFlag()
	{
		m_DisableFlag = 0;
	}

	/// <summary>
	/// Reads the file only while no macro save is held, so a fresh one built by MacroSave.CreateNew
	/// is kept until saved.
	/// </summary>
	public void LoadMacroSave()
	{
		// Only load if necessary, so it can used for fresh-start data also
		if (m_MacroSave == null)
		{
			string filename = GetMacroSavePath();
			if (File.Exists(filename))
			{
				using FileStream file = File.OpenRead(filename);
				BinaryFormatter bf = SerializeUtil.CreateBinaryFormatter();
				m_MacroSave = (MacroSave)bf.Deserialize(file);
			}
			else
			{
				m_MacroSave = MacroSave.CreateNew();
			}
		}
	}

	public void SaveMacroSave()
	{
		BinaryFormatter bf = SerializeUtil.CreateBinaryFormatter();

		string filename = GetMacroSavePath();
		using FileStream file = File.Open(filename, FileMode.Create, FileAccess.Write);
		bf.Serialize(file, m_MacroSave);
	}

	public MacroSave GetMacroSave()
	{
		if (m_MacroSave == null)
		{
			LoadMacroSave();
		}

		return m_MacroSave;
	}

	public bool IsGameEverCompleted()
	{
		MacroSave save = GetMacroSave();
		return save.m_EverCompleted;
	}

	/// <summary>
	/// Writes the macro save to disk at once rather than waiting for the batching.
	/// </summary>
	public void SetGameCompleted()
	{
		MacroSave save = GetMacroSave();
		save.m_EverCompleted = true;

		SaveMacroSave();
	}

	/// <summary>
	/// Overwrites any earlier copy for that level; the main save file must already exist.
	/// </summary>
	public void CopySaveFileToLevelSave(int _level_index)
	{
		string save_filename = GetSaveGamePath();
		string level_filename = GetLevelSavePath(_level_index);
		File.Copy(save_filename, level_filename, true);
	}

	/// <summary>
	/// Example: index 3 gives "&lt;persistentDataPath&gt;/level3.sav".
	/// </summary>
	public static string GetLevelSavePath(int _index)
	{
		return Application.persistentDataPath + "/" + s_LevelSaveGameFile + _index + ".sav";
	}

	public static string GetSaveGamePath()
	{
		return Application.persistentDataPath + "/" + s_SaveGameFile;
	}

	public static string GetMacroSavePath()
	{
		return Application.persistentDataPath + "/" + s_MacroSaveFile;
	}

	public static string GetDebugSlotPath(int _index)
	{
		return Application.persistentDataPath + "/" + s_DebugSaveSlotFile + _index + ".sav";
	}

	/// <summary>
	/// Static shortcut through the singleton; it creates an empty save game if none exists.
	/// </summary>
	public static SaveGame GetSaveGameInstance()
	{
		SaveGameManager saver = SaveGameManager.GetInstance();
		return saver.GetSaveGame();
	}
}
