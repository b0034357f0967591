/*
 * Holds one conversation tree as an asset: a flat node array searched by id, a starting node id,
 * an optional exit node id, and exit and checkpoint texts. GetDefaultDisabledMap builds a table
 * indexed directly by node id and sized from GetMaxId, giving each node's starting disabled flag.
 */
using System;
using UnityEngine;

/// <summary>
/// One conversation tree. Nodes are found by id; the dialog history keys on the asset name.
/// </summary>
public class DialogData : ScriptableObject
{
	[SerializeField] private DialogNode[] m_NodeList;
	[SerializeField] private int m_StartingNodeId;
	// -1 means no authored exit node; the handler then makes one from m_ExitText.
	[SerializeField] private int m_ExitNodeId = -1;
	[SerializeField] private string m_ExitText;
	[SerializeField] private string m_CheckpointText;

	//------------------------------------------------------------------------//
	public int GetStartingNodeId()
	{
		return m_StartingNodeId;
	}

	//------------------------------------------------------------------------//
	public DialogNode GetNodeById(int _node_id)
	{
		// Linear search that returns the first node with a matching id, or null when no node has
		// that id.
		return Array.Find(m_NodeList, x => x.GetId() == _node_id);
	}

	//------------------------------------------------------------------------//
	public int GetExitNodeId()
	{
		return m_ExitNodeId;
	}

	//------------------------------------------------------------------------//
	public string GetExitText()
	{
		return m_ExitText;
	}

	//------------------------------------------------------------------------//
	public string GetCheckpointText()
	{
		return m_CheckpointText;
	}

	//------------------------------------------------------------------------//
	public int GetMaxId()
	{
		// Starting at -1 means an empty node list yields -1, so GetDefaultDisabledMap then builds
		// an empty array.
		int max_id = -1;
		foreach(DialogNode node in m_NodeList)
		{
			max_id = Mathf.Max(max_id, node.GetId());
		}

		return max_id;
	}

	//------------------------------------------------------------------------//
	public bool[] GetDefaultDisabledMap()
	{
		// Slots are indexed by node id, not array position, so ids must be non-negative and ids
		// that are absent stay false; for ids 0, 2 and 5 the array has 6 entries.
		bool[] disabled_map = new bool[GetMaxId() + 1];
		foreach(DialogNode node in m_NodeList)
		{
			// If two nodes share an id, the later node's flag overwrites the earlier one.
			disabled_map[node.GetId()] = node.CheckNodeStartDisabled();
		}

		return disabled_map;
	}
}
