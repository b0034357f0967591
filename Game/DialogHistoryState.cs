/*
 * Tracks per-dialog progress in SaveDialog records, keyed by the DialogData asset's name. Every
 * public method goes through GetHistoryByData, so even a read creates and registers a default
 * record for an unseen dialog. Each new record is also added to the current save game's list, so
 * the map and the save share the same objects. ApplySaveGameData replaces the map with loaded
 * records.
 */
using System.Collections.Generic;
using UnityEngine;

public class DialogHistoryState
{
	/// <summary>
	/// Two DialogData assets with the same name would share one record.
	/// </summary>
	Dictionary<string, SaveDialog> m_DialogHistoryMap = new Dictionary<string, SaveDialog>();

	public void SetDialogSeen(DialogData _data, bool _seen)
	{
		SaveDialog save = GetHistoryByData(_data);
		save.m_Seen = _seen;
	}

	public bool IsDialogSeen(DialogData _data)
	{
		SaveDialog save = GetHistoryByData(_data);
		return save.m_Seen;
	}

	public void SetNodeDisabled(DialogData _data, int _node_id, bool _value)
	{
		SaveDialog save = GetHistoryByData(_data);
		save.m_DisabledMap[_node_id] = _value;
	}

	public bool IsNodeDisabled(DialogData _data, int _node_id)
	{
		SaveDialog save = GetHistoryByData(_data);
		return save.m_DisabledMap[_node_id];
	}

	public void SetNodeSeen(DialogData _data, int _node_id, bool _value)
	{
		SaveDialog save = GetHistoryByData(_data);

		// Ids outside 0..length-1, such as the -1 default of an unset node id, are ignored.
		if(_node_id >= 0 && _node_id < save.m_SeenMap.Length)
		{
			save.m_SeenMap[_node_id] = _value;
		}
	}

	public bool IsNodeSeen(DialogData _data, int _node_id)
	{
		SaveDialog save = GetHistoryByData(_data);

		// Out-of-range ids read as not seen instead of throwing.
		if(_node_id >= 0 && _node_id < save.m_SeenMap.Length)
		{
			return save.m_SeenMap[_node_id];
		}

		return false;
	}

	public int GetCheckpoint(DialogData _data)
	{
		SaveDialog save = GetHistoryByData(_data);
		return save.m_Checkpoint;
	}

	public void SetCheckpoint(DialogData _data, int _checkpoint)
	{
		SaveDialog save = GetHistoryByData(_data);
		save.m_Checkpoint = _checkpoint;
	}

	public List<SaveDialogTraversedNode> GetTraversedNodeList(DialogData _data)
	{
		SaveDialog save = GetHistoryByData(_data);
		// Returns the stored list itself, so callers that change it change the saved state.
		return save.m_TraversedNodeList;
	}

	public void ClearTraversalList(DialogData _data)
	{
		SaveDialog save = GetHistoryByData(_data);
		save.m_TraversedNodeList.Clear();
	}

	public void AddNodeToTraversedNodeList(DialogData _data, int _node_id, List<SaveVolatile> _vol_list)
	{
		SaveDialog save = GetHistoryByData(_data);
		SaveDialogTraversedNode traversed_node = new SaveDialogTraversedNode();
		traversed_node.m_NodeId = _node_id;

		// A null or empty list leaves the replacement array at its default. A non-empty one is
		// copied to an array, so later edits to _vol_list do not reach the record.
		if(_vol_list != null && _vol_list.Count > 0)
		{
			traversed_node.m_VolatileReplacementList = _vol_list.ToArray();
		}

		save.m_TraversedNodeList.Add(traversed_node);
	}

	public void AddNodeToTraversedNodeList(DialogData _data, SaveDialogTraversedNode _traversed_node)
	{
		SaveDialog save = GetHistoryByData(_data);
		save.m_TraversedNodeList.Add(_traversed_node);
	}

	public int GetTraversedOptionNodeId(DialogData _data)
	{
		SaveDialog save = GetHistoryByData(_data);
		return save.m_TraversedOptionNodeId;
	}

	public void SetTraversedOptionNodeId(DialogData _data, int _node_id)
	{
		SaveDialog save = GetHistoryByData(_data);
		save.m_TraversedOptionNodeId = _node_id;
	}

	SaveDialog GetHistoryByData(DialogData _data)
	{
		SaveDialog save;

		if(!m_DialogHistoryMap.TryGetValue(_data.name, out save))
		{
			save = new SaveDialog();
			save.m_DialogId = _data.name;
			save.m_Seen = false;
			// Default disabled flags come from the dialog data, so nodes start disabled as the
			// asset defines.
			save.m_DisabledMap = _data.GetDefaultDisabledMap();

			int max_id = _data.GetMaxId();
			// Sized so every id from 0 to max_id can be used as an index; for example, a max id of
			// 7 gives 8 slots.
			save.m_SeenMap = new bool[max_id + 1];
			save.m_Checkpoint = -1;
			save.m_TraversedNodeList = new List<SaveDialogTraversedNode>();

			m_DialogHistoryMap[_data.name] = save;

			SaveGame sg = SaveGameManager.GetSaveGameInstance();
			// Registering here makes the new record part of the save game, so later changes
			// through the map are saved too.
			sg.m_DialogHistoryState.Add(save);
		}

		return save;
	}

	public void ApplySaveGameData(List<SaveDialog> _save_list)
	{
		// A fresh map drops records made before loading. With duplicate ids in the list, the last
		// one wins.
		m_DialogHistoryMap = new Dictionary<string, SaveDialog>();

		foreach(SaveDialog save in _save_list)
		{
			m_DialogHistoryMap[save.m_DialogId] = save;
		}
	}
}
