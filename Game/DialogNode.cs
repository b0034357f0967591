/*
 * Holds one node of a dialog graph: its id, player and NPC lines, how options are picked, the node
 * ids it leads to, and its conditions and actions. The runtime reads it through getters and
 * helpers that scan conditions and actions; SetupExitNode and SetupNPCTextNode turn a node into a
 * preset shape. Editor methods add and remove entries by resizing the arrays. The scanning helpers
 * iterate the arrays without null checks, so a node needs EditorSetupNew, a setup method or
 * deserialized data before use.
 */
using System;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.Video;

[Serializable]
public class DialogNode
{
	public enum OptionBehavior
	{
		PlayerChoice,
		SelectFirst,
		SelectRandom
	}

	// data stored
	[SerializeField] private int m_Id;
	[SerializeField] private string m_NodeName = string.Empty;
	[SerializeField] private string m_PlayerText = string.Empty;
	[SerializeField] private string m_NPCText = string.Empty;
	[SerializeField] private OptionBehavior m_OptionBehavior;
	/// <summary>
	/// Holds target node ids, not positions in any list.
	/// </summary>
	[SerializeField] private int[] m_OptionList;
	[SerializeField] private DialogCondition[] m_ConditionList;
	[SerializeField] private DialogAction[] m_ActionList;
	[SerializeField] private bool m_DisableCheckpoint;
	[SerializeField] private bool m_CheckpointRecompute;
	[SerializeField] private bool m_DisableExitOption;

	// editor only temporary data not saved across compile
	[SerializeField] private DialogNodeEditorInfo m_EditorInfo;

	public int GetId()
	{
		return m_Id;
	}

	public void SetId(int _id)
	{
		m_Id = _id;
	}

	public string GetNodeName()
	{
		if(string.IsNullOrEmpty(m_NodeName))
		{
			// An unnamed node with id 4 is shown as "Node 4".
			return "Node " + m_Id;
		}

		return m_NodeName;
	}

	public string GetPlayerText()
	{
		return m_PlayerText;
	}

	public string GetPlayerTextProcessed()
	{
		// Removes each bracketed span together with its brackets. For example, "Hi [smile] you"
		// becomes "Hi  you" with two spaces, and a "[" that is never closed stays in the text.
		Regex replace_regex = new Regex("\\[[^]]*\\]"); // regex that only matches [ ... ]
		string processed_player_text = replace_regex.Replace(m_PlayerText, string.Empty);

		return processed_player_text;
	}

	public string GetNPCText()
	{
		return m_NPCText;
	}

	public OptionBehavior GetOptionBehavior()
	{
		return m_OptionBehavior;
	}

	public int[] GetOptionList()
	{
		return m_OptionList;
	}

	public DialogCondition[] GetConditionList()
	{
		return m_ConditionList;
	}

	public DialogAction[] GetActionList()
	{
		return m_ActionList;
	}

	public bool GetDisableCheckpoint()
	{
		return m_DisableCheckpoint;
	}

	public bool GetCheckpointRecompute()
	{
		return m_CheckpointRecompute;
	}

	public bool GetDisableExitOption()
	{
		return m_DisableExitOption;
	}

	/// <summary>
	/// A single ManualUnlock condition is enough for the node to count as starting disabled.
	/// </summary>
	public bool CheckNodeStartDisabled()
	{
		foreach(DialogCondition condition in m_ConditionList)
		{
			DialogCondition.Condition cond = condition.GetCondition();
			if(cond == DialogCondition.Condition.ManualUnlock)
			{
				return true;
			}
		}

		return false;
	}

	/// <summary>
	/// Returns the first FocusPoint condition's value, or null when there is none, which callers
	/// can tell apart from an empty focus point.
	/// </summary>
	public string GetFocusPointCondition()
	{
		foreach(DialogCondition condition in m_ConditionList)
		{
			DialogCondition.Condition cond = condition.GetCondition();
			if(cond == DialogCondition.Condition.FocusPoint)
			{
				return condition.GetFocusPoint();
			}
		}

		return null;
	}

	/// <summary>
	/// Resets the option, condition and action lists so the only effect is a single EndDialog
	/// action. Option behavior, the checkpoint flags and the node name are left as they were.
	/// </summary>
	public void SetupExitNode(string _player_text)
	{
		m_PlayerText = _player_text;
		m_NPCText = string.Empty;
		m_OptionList = new int[0];
		m_ConditionList = new DialogCondition[0];
		m_ActionList = new DialogAction[1];

		DialogAction end_dialog_action = new DialogAction();
		end_dialog_action.SetAction(DialogAction.Action.EndDialog);

		m_ActionList[0] = end_dialog_action;
	}

	/// <summary>
	/// Clears the lists, sets SelectFirst with no options and turns on DisableCheckpoint.
	/// CheckpointRecompute and DisableExitOption are left unchanged.
	/// </summary>
	public void SetupNPCTextNode(string _npc_text)
	{
		m_PlayerText = string.Empty;
		m_NPCText = _npc_text;
		m_OptionBehavior = OptionBehavior.SelectFirst;
		m_OptionList = new int[0];
		m_ConditionList = new DialogCondition[0];
		m_ActionList = new DialogAction[0];
		m_DisableCheckpoint = true;
	}

	public bool HasEndDialogAction()
	{
		foreach(DialogAction ActionItem in m_ActionList)
		{
			if(ActionItem.GetAction() == DialogAction.Action.EndDialog)
			{
				return true;
			}
		}

		return false;
	}

	/// <summary>
	/// Gives every array a non-null, empty value so the scanning helpers can run. Node name,
	/// CheckpointRecompute and DisableExitOption keep their previous values.
	/// </summary>
	public void EditorSetupNew(int _id)
	{
		m_Id = _id;
		m_PlayerText = string.Empty;
		m_NPCText = string.Empty;
		m_OptionBehavior = OptionBehavior.PlayerChoice;
		m_OptionList = new int[0];
		m_ConditionList = new DialogCondition[0];
		m_ActionList = new DialogAction[0];
		m_EditorInfo = new DialogNodeEditorInfo();
		m_DisableCheckpoint = false;
	}

	public void EditorSetNodeName(string _node_name)
	{
		m_NodeName = _node_name;
	}

	public void EditorSetPlayerText(string _text)
	{
		m_PlayerText = _text;
	}

	public void EditorSetNPCText(string _text)
	{
		m_NPCText = _text;
	}

	public void EditorSetOptionBehavior(OptionBehavior _behavior)
	{
		m_OptionBehavior = _behavior;
	}

	/// <summary>
	/// Overwrites an existing slot only; _index must already be inside the option list.
	/// </summary>
	public void EditorSetOption(int _index, int _node_id)
	{
		m_OptionList[_index] = _node_id;
	}

	public void EditorClearOptions()
	{
		m_OptionList = new int[0];
	}

	public void EditorRemoveOption(int _index)
	{
		// Shifts later entries left, then drops the last slot. For example, removing index 1 from
		// [3,5,9] gives [3,9,9], then [3,9].
		for(int i = _index + 1; i < m_OptionList.Length; ++i)
		{
			m_OptionList[i - 1] = m_OptionList[i];
		}

		Array.Resize(ref m_OptionList, m_OptionList.Length - 1);
	}

	public void EditorAddOption(int _node_id)
	{
		// Array.Resize allocates a new array, so arrays obtained earlier from GetOptionList no
		// longer reflect the node.
		Array.Resize(ref m_OptionList, m_OptionList.Length + 1);
		m_OptionList[m_OptionList.Length - 1] = _node_id;
	}

	public void EditorAddCondition()
	{
		Array.Resize(ref m_ConditionList, m_ConditionList.Length + 1);
		// A new condition starts as FocusPoint, the enum's zero value, with empty strings.
		m_ConditionList[m_ConditionList.Length - 1] = new DialogCondition();
	}

	public void EditorRemoveCondition(int _index)
	{
		for(int i = _index + 1; i < m_ConditionList.Length; ++i)
		{
			m_ConditionList[i - 1] = m_ConditionList[i];
		}

		Array.Resize(ref m_ConditionList, m_ConditionList.Length - 1);
	}

	public void EditorAddAction()
	{
		Array.Resize(ref m_ActionList, m_ActionList.Length + 1);
		m_ActionList[m_ActionList.Length - 1] = new DialogAction();
	}

	public void EditorRemoveAction(int _index)
	{
		for(int i = _index + 1; i < m_ActionList.Length; ++i)
		{
			m_ActionList[i - 1] = m_ActionList[i];
		}

		Array.Resize(ref m_ActionList, m_ActionList.Length - 1);
	}

	/// <summary>
	/// Copies everything except m_Id and m_EditorInfo, so the target keeps its own identity and
	/// layout. Conditions and actions are cloned, while option ids are copied as they are and still
	/// point to the same target nodes.
	/// </summary>
	public void EditorCopyValues(DialogNode _source)
	{
		m_NodeName = _source.m_NodeName;
		m_PlayerText = _source.m_PlayerText;
		m_NPCText = _source.m_NPCText;
		m_OptionBehavior = _source.m_OptionBehavior;
		m_DisableCheckpoint = _source.m_DisableCheckpoint;
		m_CheckpointRecompute = _source.m_CheckpointRecompute;
		m_DisableExitOption = _source.m_DisableExitOption;

		int option_list_length = _source.m_OptionList.Length;
		m_OptionList = new int[option_list_length];
		Array.Copy(_source.m_OptionList, m_OptionList, option_list_length);

		int condition_list_length = _source.m_ConditionList.Length;
		m_ConditionList = new DialogCondition[condition_list_length];

		for(int i = 0; i < condition_list_length; ++i)
		{
			m_ConditionList[i] = _source.m_ConditionList[i].EditorClone();
		}

		int action_list_length = _source.m_ActionList.Length;
		m_ActionList = new DialogAction[action_list_length];

		for(int i = 0; i < action_list_length; ++i)
		{
			m_ActionList[i] = _source.m_ActionList[i].EditorClone();
		}
	}

	public void EditorSetDisableCheckpoint(bool _disable)
	{
		m_DisableCheckpoint = _disable;
	}

	public void EditorSetCheckpointRecompute(bool _recompute)
	{
		m_CheckpointRecompute = _recompute;
	}

	public void EditorSetDisableExitOption(bool _disable)
	{
		m_DisableExitOption = _disable;
	}

	public DialogNodeEditorInfo GetEditorInfo()
	{
		return m_EditorInfo;
	}
}
