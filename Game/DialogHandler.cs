/*
 * Runs one robot's branching conversation: it resolves dialog nodes, shows their player and NPC
 * lines after timed placeholder dots, executes each node's actions, and offers the next choices.
 * StartDialog and RestoreDialog enter the conversation, and each node then runs as a
 * DoDialogNodeSelection coroutine that either chains on its own into the next node or stops at a
 * player choice, which comes back through SelectDialogNode. Progress for each dialog is kept in
 * DialogHistoryState: seen and disabled nodes, the traversed list, a checkpoint index and the last
 * option node. RestoreDialog redraws that history at once, while DoContinueFromCheckpoint replays
 * it from the checkpoint. Checkpoint saves are blocked while a node is being shown, and a save is
 * requested when it finishes.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Video;
using System.Text.RegularExpressions;
using System.Globalization;

public class DialogHandler : MonoBehaviour
{
	/// <summary>
	/// When true, the placeholder waits and the exit delay are skipped, so lines appear at once; it
	/// is static, so it applies to every handler.
	/// </summary>
	public static bool s_SkipTimers = false;
	/// <summary>
	/// Placeholder frames that ShowTextPending cycles through while a line is pending; it starts at
	/// the last entry and wraps to the first.
	/// </summary>
	private static string[] s_PendingTextList = new string[] { ".", "..", "..." };

	private enum InternalState
	{
		Inactive,
		Active
	}

	/// <summary>
	/// Ids for the two nodes built in code rather than read from dialog data; traversal entries can
	/// record them, and GetNodeById maps them back to m_ExitNode and m_CheckpointNode.
	/// </summary>
	private enum SpecialNodeId
	{
		ExitNode = -100,
		CheckpointNode = -101
	}

	private Robot m_Robot;
	private DialogData m_DialogData;
	private DialogNode m_CurrentNode;
	/// <summary>
	/// The exit choice appended to player-choice option lists, either the data's own exit node or
	/// one built from the exit text.
	/// </summary>
	private DialogNode m_ExitNode;
	/// <summary>
	/// NPC-only node whose line is shown first whenever a conversation resumes from a checkpoint.
	/// </summary>
	private DialogNode m_CheckpointNode;

	private InternalState m_State;
	/// <summary>
	/// Set by an EndDialog pre-action, so that the current node closes the conversation instead of
	/// offering options; only SetState(Active) resets it.
	/// </summary>
	private bool m_EndDialog;
	/// <summary>
	/// Set once the player picks the data's exit node; while set, the exit option is not offered
	/// and no new checkpoint is recorded.
	/// </summary>
	private bool m_ExitNodeActivated;
	/// <summary>
	/// Typing time of the last NPC line before blending, used to smooth the next line's delay, the
	/// wait before options and the wait before closing; a player selection resets it to zero.
	/// </summary>
	private float m_PreviousNPCLineDelay;
	/// <summary>
	/// Focus-point and objective actions held back until ExecutePendingActions, so their effects
	/// and notifications appear together with the next shown line or option list.
	/// </summary>
	private List<DialogAction> m_PendingActionList = new List<DialogAction>();

	/// <summary>
	/// Applies the side effects of entering a state. Inactive relaxes both the NPC and the player
	/// pose to weight 0 and tells DialogState the dialog stopped. Active frames the character
	/// camera, sets both poses to 0.5 and clears the end and exit flags so a new session starts
	/// fresh. Both branches need the player robot from MacroManager.
	/// </summary>
	private void SetState(InternalState _state)
	{
		MacroManager macro_manager = LevelUtil.GetMacroManager();
		PlayerRobot player_robot = macro_manager.GetPlayerRobot();
		RobotAnimation player_anim = player_robot.GetRobotAnimation();
		RobotAnimation robot_anim = m_Robot.GetRobotAnimation();

		m_State = _state;
		switch (m_State) 
		{
		case InternalState.Inactive:
			robot_anim.SetEngagedWeight(0.0f);
			player_anim.SetEngagedWeight(0.0f);
			DialogState dialog_state = LevelUtil.GetDialogState();
			dialog_state.StopDialog(m_Robot);
			break;

		case InternalState.Active:
			CameraManager camera_manager = LevelUtil.GetCameraManager();
			RobotSpawn robot_spawn = m_Robot.GetRobotSpawn();
			camera_manager.SetCharacterCamera(robot_spawn, m_Robot.IsCommentary());

			robot_anim.SetEngagedWeight(0.5f);
			player_anim.SetEngagedWeight(0.5f);
			m_EndDialog = false;
			m_ExitNodeActivated = false;
			break;
		}
	}

	private void Update()
	{
		switch (m_State)
		{
		case InternalState.Inactive:
			break;

		case InternalState.Active:
			break;
		}

	}

	public void SetRobot(Robot _robot)
	{
		m_Robot = _robot;
	}

	/// <summary>
	/// Refreshes first, so callers get the robot's current data and the exit and checkpoint nodes
	/// match it.
	/// </summary>
	public DialogData GetDialogData()
	{
		RefreshDialogData();
		return m_DialogData;
	}

	/// <summary>
	/// The handler is bound to the display and the state made Active, which clears m_EndDialog,
	/// before any node runs. A negative checkpoint means there is no resume point, so the data's
	/// starting node is played; otherwise the saved history is replayed from the checkpoint index.
	/// </summary>
	public void StartDialog()
	{
		RefreshDialogData();
		GameUI ui = GameUI.GetInstance();
		DialogDisplay display = ui.GetDialogDisplay();
		display.SetHandler(m_Robot);
		SetState(InternalState.Active);

		DialogHistoryState history_state = LevelUtil.GetDialogHistoryState();
		int checkpoint_index = history_state.GetCheckpoint(m_DialogData);
		if (checkpoint_index < 0)
		{
			int start_node_id = m_DialogData.GetStartingNodeId();
			DialogNode start_node = m_DialogData.GetNodeById(start_node_id);
			StartDialogNode(start_node, false);
		}
		else
		{
			List<SaveDialogTraversedNode> traversed_node_list = history_state.GetTraversedNodeList(m_DialogData);
			StartCoroutine(DoContinueFromCheckpoint(display, traversed_node_list, checkpoint_index));
		}
	}

	/// <summary>
	/// Redraws the saved history instantly, with no delays or actions, then shows the options of
	/// the recorded option node; with no history it plays the starting node instead. It does not
	/// call RefreshDialogData, so m_DialogData must already be set by an earlier StartDialog or
	/// GetDialogData call.
	/// </summary>
	public void RestoreDialog()
	{
		GameUI ui = GameUI.GetInstance();
		DialogDisplay display = ui.GetDialogDisplay();
		display.SetHandler(m_Robot);

		DialogHistoryState history_state = LevelUtil.GetDialogHistoryState();
		List<SaveDialogTraversedNode> traversed_node_list = history_state.GetTraversedNodeList(m_DialogData);
		if (traversed_node_list != null && traversed_node_list.Count > 0) 
		{
			int option_node_id = history_state.GetTraversedOptionNodeId(m_DialogData);
			GenerateTraversedNodeList(traversed_node_list, option_node_id, m_Robot);
		}
		else
		{
			int start_node_id = m_DialogData.GetStartingNodeId();
			DialogNode start_node = m_DialogData.GetNodeById(start_node_id);
			StartDialogNode(start_node, false);
		}

		SetState(InternalState.Active);
	}

	/// <summary>
	/// Makes the checkpoint entry the first one in the history: with checkpoint 3 in a list of 5,
	/// entries 0 to 2 are removed, 2 remain, and the checkpoint is set to 0 so it still points at
	/// the same entry.
	/// </summary>
	public void CloseDialog()
	{
		DialogHistoryState history_state = LevelUtil.GetDialogHistoryState();
		int checkpoint_index = history_state.GetCheckpoint(m_DialogData);
		if (checkpoint_index >= 0)
		{
			List<SaveDialogTraversedNode> traversed_node_list = history_state.GetTraversedNodeList(m_DialogData);
			traversed_node_list.RemoveRange(0, checkpoint_index);
			history_state.SetCheckpoint(m_DialogData, 0);
		}
	}

	public bool IsDialogActive()
	{
		return m_State == InternalState.Active;
	}

	public bool IsExitNodeActivated()
	{
		return m_ExitNodeActivated;
	}

	public void SetIsExitNodeActivated(bool _exit)
	{
		m_ExitNodeActivated = _exit;
	}

	/// <summary>
	/// Keeps the node's option ids that pass CheckNodeAvailable, in data order, which SelectFirst
	/// relies on since it takes element 0. The exit option is appended last, and only for
	/// player-choice nodes that don't disable it and only while the exit has not been picked, so
	/// such a list holds at least the exit option.
	/// </summary>
	public List<DialogNode> GetAvailableOptionList(DialogNode _node)
	{
		List<DialogNode> option_list = new List<DialogNode>();
		int[] node_list = _node.GetOptionList();
		foreach (int node_id in node_list)
		{
			DialogNode current_node = m_DialogData.GetNodeById(node_id);
			if (CheckNodeAvailable(current_node))
			{
				option_list.Add(current_node);
			}
		}
		if (!m_ExitNodeActivated && !_node.GetDisableExitOption() && _node.GetOptionBehavior() == DialogNode.OptionBehavior.PlayerChoice)
		{
			option_list.Add(m_ExitNode);
		}
		return option_list;
	}

	/// <summary>
	/// Entry point for a choice the player made. Clearing the stored NPC delay keeps the first
	/// reply line from blending with the pause before the choice. Only a node whose id equals the
	/// data's exit id sets the exit flag; the node built from the exit text has id -100 and does
	/// not match a data exit id of -1.
	/// </summary>
	public void SelectDialogNode(DialogNode _node)
	{
		m_PreviousNPCLineDelay = 0.0f;
		CameraManager camera_manager = LevelUtil.GetCameraManager();
		RobotSpawn robot_spawn = m_Robot.GetRobotSpawn();
		camera_manager.SetCharacterCamera(robot_spawn, m_Robot.IsCommentary());
		int exit_node_id = m_DialogData.GetExitNodeId();
		if (_node.GetId() == exit_node_id)
		{
			m_ExitNodeActivated = true;
		}
		StartDialogNode(_node, false);
	}

	/// <summary>
	/// Rebuilds the special nodes only when the robot returns a different DialogData. The exit node
	/// comes from the data if its exit id is non-negative and resolves to a node; otherwise one is
	/// built with the reserved id and the exit text. The checkpoint node is rebuilt on each change.
	/// </summary>
	private void RefreshDialogData()
	{
		DialogData robot_dialog_data = m_Robot.GetDialogData();
		if (m_DialogData != robot_dialog_data)
		{
			m_DialogData = robot_dialog_data;
			int exit_node_id = robot_dialog_data.GetExitNodeId();
			m_ExitNode = null;
			if (exit_node_id >= 0) 
			{
				m_ExitNode = robot_dialog_data.GetNodeById(exit_node_id);
			}
			if (m_ExitNode == null)
			{
				string exit_text = robot_dialog_data.GetExitText();
				m_ExitNode = new DialogNode();
				m_ExitNode.SetId((int)SpecialNodeId.ExitNode);
				m_ExitNode.SetupExitNode(exit_text);
			}

			string checkpoint_text = robot_dialog_data.GetCheckpointText();
			m_CheckpointNode = new DialogNode();
			m_CheckpointNode.SetId((int)SpecialNodeId.CheckpointNode);
			m_CheckpointNode.SetupNPCTextNode(checkpoint_text);
		}
	}

	/// <summary>
	/// _automatic is true for nodes chosen by SelectFirst, SelectRandom or a checkpoint recompute;
	/// such nodes never set a checkpoint.
	/// </summary>
	private void StartDialogNode(DialogNode _node, bool _automatic)
	{
		GameUI ui = GameUI.GetInstance();
		DialogDisplay display = ui.GetDialogDisplay();
		StartCoroutine(DoDialogNodeSelection(display, _node, _automatic));
	}

	private IEnumerator DoDialogNodeSelection(DialogDisplay _display, DialogNode _node, bool _automatic)
	{
		SaveGameManager save_game_manager = SaveGameManager.GetInstance();
		// Blocks checkpoint saves until this node has been fully shown; the end branch and each
		// option branch below clear the flag again.
		save_game_manager.SetDisableFlag(SaveGameManager.SaveDisableFlag.CheckpointDialog, true);

		DialogHistoryState dialog_history_state = LevelUtil.GetDialogHistoryState();
		int node_id = _node.GetId();
		// Seen is read before it is marked, so actions gated on it run only the first time this
		// node is shown.
		bool seen = dialog_history_state.IsNodeSeen(m_DialogData, node_id);
		dialog_history_state.SetNodeSeen(m_DialogData, node_id, true);

		// Pre-actions run before any text, so EndDialog, node disabling and variable changes
		// already affect this node's options and flow.
		DialogAction[] action_list = _node.GetActionList();
		foreach (DialogAction action in action_list)
		{
			ExecutePreAction(action, _node, seen);
		}

		// Removes the options being shown, so the chosen option disappears before its response is
		// typed out.
		_display.ClearOptionList();

		List<SaveVolatile> vol_list = new List<SaveVolatile>();
		// The checkpoint becomes the current list length, which is the index this node takes when
		// it is appended below: with 4 entries recorded, checkpoint 4 points at this node. Only
		// player-chosen lines the player speaks qualify, and only when they neither end the dialog
		// nor opt out.
		if (!string.IsNullOrEmpty(_node.GetPlayerText ()) && !_automatic && !m_ExitNodeActivated && !_node.HasEndDialogAction() && !_node.GetDisableCheckpoint()) 
		{
			List<SaveDialogTraversedNode> traversed_node_list = dialog_history_state.GetTraversedNodeList(m_DialogData);
			dialog_history_state.SetCheckpoint(m_DialogData, traversed_node_list.Count);
		}

		// Player line first, then the NPC lines; vol_list collects the volatile replacements used,
		// so later replays can reproduce the same text.
		yield return AddPlayerText(_display, m_Robot, _node, null, vol_list);		
		yield return AddNPCText(_display, m_Robot, _node, null, vol_list);

		// Post-actions run only after all of the node's text has appeared.
		foreach (DialogAction action in action_list)
		{
			ExecutePostAction(action, _node, seen);
		}

		// Recorded after the text so that vol_list already holds this node's replacements.
		dialog_history_state.AddNodeToTraversedNodeList(m_DialogData, node_id, vol_list);

		// Closing waits for the last NPC line's delay plus a read-speed-scaled extra, then flushes
		// the queued actions, unblocks saves and deactivates.
		if (m_EndDialog)
		{
			if (!s_SkipTimers)
			{
				GlobalData global_data = LevelUtil.GetGlobalData();
				float extra_delay = global_data.GetExtraDelaySecondsOnExit(_display.GetReadSpeedScale());
				yield return new WaitForSeconds(m_PreviousNPCLineDelay + extra_delay);
			}
			ExecutePendingActions();
			save_game_manager.SetDisableFlag(SaveGameManager.SaveDisableFlag.CheckpointDialog, false);
			SetState(InternalState.Inactive);
		}
		else
		{
			List<DialogNode> option_list = GetAvailableOptionList(_node);
			switch(_node.GetOptionBehavior())
			{
			// The option node is recorded so that RestoreDialog can show the same choices again;
			// queued actions run once the options are visible, and the camera then turns to the
			// player.
			case DialogNode.OptionBehavior.PlayerChoice:
				dialog_history_state.SetTraversedOptionNodeId(m_DialogData, _node.GetId());
				yield return AddOptionList(_display, option_list);
				ExecutePendingActions();
				CameraManager camera_manager = LevelUtil.GetCameraManager();
				RobotSpawn robot_spawn = m_Robot.GetRobotSpawn();
				camera_manager.SetPlayerCamera(robot_spawn, m_Robot.IsCommentary());
				save_game_manager.SetDisableFlag(SaveGameManager.SaveDisableFlag.CheckpointDialog, false);
				break;

			// Automatic chaining: the first available option runs as the next node; if none is
			// available, nothing follows.
			case DialogNode.OptionBehavior.SelectFirst:
				save_game_manager.SetDisableFlag(SaveGameManager.SaveDisableFlag.CheckpointDialog, false);
				if (option_list.Count > 0)
				{
					DialogNode next_node = option_list[0];
					StartDialogNode(next_node, true);
				}
				break;

			// Same as SelectFirst, but one available option is picked at random.
			case DialogNode.OptionBehavior.SelectRandom:
				save_game_manager.SetDisableFlag(SaveGameManager.SaveDisableFlag.CheckpointDialog, false);
				if (option_list.Count > 0)
				{
					int random_index = RandomUtil.RandomInt(option_list.Count);
					DialogNode next_node = option_list[random_index];
					StartDialogNode(next_node, true);
				}
				break;
			}
		}
		// For chained nodes the next coroutine has already run up to its first wait, so it has set
		// the checkpoint-dialog flag again before this request.
		save_game_manager.RequestSave();
	}

	private IEnumerator DoContinueFromCheckpoint(DialogDisplay _display, List<SaveDialogTraversedNode> _traversed_node_list, int _start_index)
	{
		// Copies the tail first, because ClearTraversalList below empties the history that
		// _traversed_node_list may refer to.
		List<SaveDialogTraversedNode> traversed_list_copy = new List<SaveDialogTraversedNode>();
		traversed_list_copy.AddRange(_traversed_node_list.GetRange(_start_index, _traversed_node_list.Count - _start_index));
		
		DialogHistoryState dialog_history = LevelUtil.GetDialogHistoryState();
		// The history is rebuilt from scratch: the checkpoint node's line becomes entry 0, and
		// checkpoint 1 makes a later resume start right after it.
		dialog_history.ClearTraversalList(m_DialogData);

		List<SaveVolatile> vol_list = new List<SaveVolatile>();
		yield return AddNPCText(_display, m_Robot, m_CheckpointNode, null, vol_list);

		dialog_history.AddNodeToTraversedNodeList(m_DialogData, m_CheckpointNode.GetId(), vol_list);
		dialog_history.SetCheckpoint(m_DialogData, 1);

		SaveDialogTraversedNode last_valid_node = null;
		DialogNode option_node = null;
		List<SaveDialogTraversedNode> new_traversed_list = new List<SaveDialogTraversedNode>();
		// Finds the resume point in the saved tail. It stops at the exit node, and each node with
		// text that allows checkpoints becomes the new resume point and drops the entries gathered
		// before it; the walk ends at the first player-choice node. Tail [A text, B no text, C
		// text and choice] yields [C], with C as both the resume point and the option node; [A
		// text, B no text and choice] yields [A, B] with B as the option node.
		foreach (SaveDialogTraversedNode traversed_node in traversed_list_copy)
		{
			DialogNode cur_node = GetNodeById(traversed_node.m_NodeId);
			if (cur_node.GetId() == (int)SpecialNodeId.ExitNode)
			{
				break;
			}
			if (!cur_node.GetDisableCheckpoint())
			{
				if (!string.IsNullOrEmpty(cur_node.GetNPCText ()) || !string.IsNullOrEmpty(cur_node.GetPlayerText ()))
				{
					last_valid_node = traversed_node;
					option_node = null;
					new_traversed_list.Clear();
				}
			}

			new_traversed_list.Add(traversed_node);
			if (cur_node.GetOptionBehavior() == DialogNode.OptionBehavior.PlayerChoice)
			{
				option_node = cur_node;
				break;
			}
		}

		// Re-records the entries kept from the resume point on, after the checkpoint node.
		foreach (SaveDialogTraversedNode new_traversed_node in new_traversed_list)
		{
			dialog_history.AddNodeToTraversedNodeList(m_DialogData, new_traversed_node);
		}

		if (last_valid_node != null)
		{
			DialogNode valid_node = GetNodeById(last_valid_node.m_NodeId);
			// A recompute node is run again as an automatic node, re-executing its actions and
			// choosing its successor again, but only if it still has available options and is not
			// itself the choice node.
			if (valid_node.GetCheckpointRecompute() && valid_node != option_node)
			{
				List<DialogNode> option_list = GetAvailableOptionList(valid_node);
				if (option_list.Count > 0)
				{
					yield return StartCoroutine(DoDialogNodeSelection(_display, valid_node, true));
				}
			}
			else
			{
				// Otherwise only the resume node's text is replayed, without actions: the final
				// NPC line alone, or else its player line.
				if (!string.IsNullOrEmpty(valid_node.GetNPCText ()))
				{
					yield return AddNPCText(_display, m_Robot, valid_node, null, vol_list, true);
				}
				else
				{
					yield return AddPlayerText(_display, m_Robot, valid_node, null, vol_list);
				}

				// Without a player-choice node after the resume point there are no options to show.
				if (option_node != null)
				{
					dialog_history.SetTraversedOptionNodeId(m_DialogData, option_node.GetId());
					List<DialogNode> option_list = GetAvailableOptionList(option_node);
					yield return AddOptionList(_display, option_list);
				}
			}
		}
		else if (option_node != null) 
		{
			dialog_history.SetTraversedOptionNodeId(m_DialogData, option_node.GetId());
			List<DialogNode> option_list = GetAvailableOptionList(option_node);
			yield return AddOptionList(_display, option_list);
		}
		else
		{
			// Neither a resume point nor a choice node was found, so only the checkpoint line is
			// on screen.
			Debug.Log("Checkpoint failed");
		}
	}

	/// <summary>
	/// Shows the processed player text after replacements from the robot instance map, the volatile
	/// map (null during live play) and _vol_list, which collects them. The placeholder waits a
	/// fixed per-line delay scaled by reading speed before the real text is set.
	/// </summary>
	private IEnumerator AddPlayerText(DialogDisplay _display, Robot _robot, DialogNode _node, Dictionary<string, string> _volatile_map, List<SaveVolatile> _vol_list)
	{
		string player_text = _node.GetPlayerTextProcessed();
		if (!string.IsNullOrEmpty(player_text))
		{
			ReplacementState replacement_state = LevelUtil.GetReplacementState();
			player_text = replacement_state.ApplyReplacements(player_text, _robot.GetInstanceReplacementMap(), _volatile_map, _vol_list);

			DialogTextItem new_player_text = _display.AddPlayerTextItem();
			if (!s_SkipTimers)
			{
				GlobalData global_data = LevelUtil.GetGlobalData();
				float player_delay = global_data.GetDelaySecondsPerPlayerLine(_display.GetReadSpeedScale());
				yield return ShowTextPending(_display, new_player_text, player_delay);
			}

			AudioEvents audio_events = AudioEvents.GetInstance();
			audio_events.DialogPlayerTextShown();
			new_player_text.SetText(player_text);
			_display.Refresh();
		}
	}

	/// <summary>
	/// Shows each NPC line in turn. A line's delay is its length times the per-character delay,
	/// blended toward the previous line's delay and then increased by any pause tag: 40 characters
	/// at 0.05 give 2.0; with a previous 1.0 and factor 0.25, Lerp gives 1.75, and a pause tag adds
	/// 1 for 2.75. The stored delay stays 2.0. Length is measured before replacements and before
	/// the tag is removed. _last_only shows just the final line, and an empty split runs no
	/// iteration.
	/// </summary>
	public IEnumerator AddNPCText(DialogDisplay _display, Robot _robot, DialogNode _node, Dictionary<string, string> _volatile_map, List<SaveVolatile> _vol_list, bool _last_only = false)
	{
		string npc_text = _node.GetNPCText();
		if (!string.IsNullOrEmpty(npc_text))
		{
			GlobalData global_data = LevelUtil.GetGlobalData();
			float character_delay = global_data.GetDelaySecondsPerNPCCharacter(_display.GetReadSpeedScale());
			float previous_line_factor = global_data.GetDelayNPCPreviousLineFactor();

			ReplacementState replacement_state = LevelUtil.GetReplacementState();
			Dictionary<string, string> robot_instance_map = _robot.GetInstanceReplacementMap();

			string[] npc_string_list = SplitNPCText(npc_text);
			int num_strings = npc_string_list.Length;
			for (int i = (_last_only ? num_strings - 1 : 0); i < num_strings; i++)
			{
				string loop_string = npc_string_list [i];

				string loop_use_string = replacement_state.ApplyReplacements(loop_string, robot_instance_map, null, _vol_list);
				float extra_delay;
				loop_use_string = ParseNPCText(loop_use_string, out extra_delay);
			
				DialogTextItem new_npc_text = _display.AddNPCTextItem();

				float loop_delay_time = loop_string.Length * character_delay;
				float use_delay_time = Mathf.Lerp(loop_delay_time, m_PreviousNPCLineDelay, previous_line_factor) + extra_delay;
				m_PreviousNPCLineDelay = loop_delay_time;
				if (!s_SkipTimers)
				{
					yield return ShowTextPending(_display, new_npc_text, use_delay_time);
				}

				// Queued actions take effect as each line is revealed, after its wait.
				ExecutePendingActions();

				AudioEvents audio_events = AudioEvents.GetInstance();
				audio_events.DialogNPCTextShown();
				new_npc_text.SetText(loop_use_string);
				_display.Refresh();
			}
		}
	}

	/// <summary>
	/// Turns literal backslash-n sequences into real newlines and drops empty pieces, so "A\\n\\nB"
	/// gives two lines, and text made only of newlines gives none.
	/// </summary>
	private string[] SplitNPCText(string _input)
	{
		string new_line_escaped = _input.Replace("\\n", "\n");
		string[] string_list = new_line_escaped.Split(new string[] { "\n" }, System.StringSplitOptions.RemoveEmptyEntries);

		return string_list;
	}

	/// <summary>
	/// Only the first pause tag is removed and used. "&lt;&lt;pause&gt;&gt;" or an amount that
	/// doesn't parse gives 1 second, and "&lt;&lt;pause:2.5&gt;&gt;" gives 2.5; the colon is
	/// optional. The invariant culture makes '.' the decimal separator in every locale.
	/// </summary>
	private string ParseNPCText(string _input, out float _pause_time)
	{
		string final_string = _input;
		Regex regex = new Regex("\\<\\<pause:?(?<amount>\\d*\\.?\\d*)\\>\\>");
		_pause_time = 0.0f;
		Match match = regex.Match(_input);
		if (match.Success)
		{
			final_string = final_string.Remove(match.Index, match.Length);
			string string_value = match.Groups["amount"].Value;
			if (string.IsNullOrEmpty(string_value) || !float.TryParse(string_value, NumberStyles.Float, CultureInfo.InvariantCulture, out _pause_time))
			{
				_pause_time = 1.0f;
			}
		}
		return final_string;
	}

	/// <summary>
	/// A placeholder on the player side waits previous NPC delay times a factor plus a scaled line
	/// delay, for example 2.0 × 0.5 + 1.0 = 2.0 seconds, and is then removed before the options
	/// appear. When timers are skipped, no placeholder is added.
	/// </summary>
	private IEnumerator AddOptionList(DialogDisplay _display, List<DialogNode> _option_list)
	{
		if (!s_SkipTimers)
		{
			DialogTextItem player_item = _display.AddPlayerTextItem();

			GlobalData global_data = LevelUtil.GetGlobalData();
			float prev_line_factor = global_data.GetDelayAfterNPCPreviousLineFactor();
			float line_delay = global_data.GetDelaySecondsAfterNPCLines(_display.GetReadSpeedScale());
			float delay_time = m_PreviousNPCLineDelay * prev_line_factor + line_delay;
			yield return ShowTextPending(_display, player_item, delay_time);

			_display.RemoveTextItem(player_item);
			_display.Refresh();
		}

		AudioEvents audio_events = AudioEvents.GetInstance();
		audio_events.DialogOptionsAdded();
		_display.AddOptionList(m_Robot, _option_list);
		_display.Refresh();
	}

	/// <summary>
	/// Rebuilds the saved conversation instantly, with no delays, sounds or actions. Each entry's
	/// saved key/value pairs form its volatile map, so replacements give the same text as before;
	/// if a key repeats, the later value wins. A null vol list means nothing is recorded again. The
	/// camera turns to the player only when there are options to show.
	/// </summary>
	private void GenerateTraversedNodeList(List<SaveDialogTraversedNode> _traversed_node_list, int _option_node_id, Robot _robot)
	{
		GameUI ui = GameUI.GetInstance();
		DialogDisplay display = ui.GetDialogDisplay();
		ReplacementState replacement_state = LevelUtil.GetReplacementState();
		Dictionary<string, string> replacement_map = _robot.GetInstanceReplacementMap();

		foreach (SaveDialogTraversedNode traversed_node in _traversed_node_list)
		{
			int node_id = traversed_node.m_NodeId;
			DialogNode node = GetNodeById(node_id);

			Dictionary<string, string> vol_map = null;
			if (traversed_node.m_VolatileReplacementList != null && traversed_node.m_VolatileReplacementList.Length > 0)
			{
				vol_map = new Dictionary<string, string>();
				foreach (SaveVolatile vol in traversed_node.m_VolatileReplacementList)
				{
					vol_map [vol.m_Key] = vol.m_Value;
				}
			}

			string player_text = node.GetPlayerTextProcessed();
			if (!string.IsNullOrEmpty(player_text))
			{
				player_text = replacement_state.ApplyReplacements(player_text, replacement_map, vol_map, null);
				DialogTextItem new_player_text = display.AddPlayerTextItem();
				new_player_text.SetText(player_text);
			}
		
			string npc_text = node.GetNPCText();
			if (!string.IsNullOrEmpty(npc_text))
			{
				string[] string_list = SplitNPCText(npc_text);
				foreach (string loop_string in string_list)
				{
					string loop_use_string = replacement_state.ApplyReplacements(loop_string, replacement_map, vol_map, null);
					DialogTextItem new_npc_text = display.AddNPCTextItem();
					new_npc_text.SetText(loop_use_string);
				}
			}
		}

		// The recorded option node is looked up directly in the data rather than through
		// GetNodeById.
		DialogNode option_node = m_DialogData.GetNodeById(_option_node_id);
		List<DialogNode> option_list = GetAvailableOptionList(option_node);
		if (option_list.Count > 0)
		{
			display.AddOptionList(m_Robot, option_list);

			CameraManager camera_manager = LevelUtil.GetCameraManager();
			RobotSpawn robot_spawn = m_Robot.GetRobotSpawn();
			camera_manager.SetPlayerCamera(robot_spawn, m_Robot.IsCommentary());
		}
		display.Refresh();
		display.SnapScroll();
	}

	/// <summary>
	/// A node disabled in the history is never offered; otherwise every condition must hold, so a
	/// node with no conditions is available.
	/// </summary>
	private bool CheckNodeAvailable(DialogNode _node)
	{
		int node_id = _node.GetId();
		DialogHistoryState dialog_history_state = LevelUtil.GetDialogHistoryState();
		if (dialog_history_state.IsNodeDisabled(m_DialogData, node_id))
		{
			return false;
		}
		DialogCondition[] condition_list = _node.GetConditionList();
		foreach (DialogCondition condition in condition_list)
		{
			if (!CheckNodeCondition(condition))
			{
				return false;
			} 
		}
		return true;
	}

	/// <summary>
	/// Condition types not handled here count as met.
	/// </summary>
	private bool CheckNodeCondition(DialogCondition _condition)
	{
		switch (_condition.GetCondition())
		{
		case DialogCondition.Condition.FocusPoint:
			string focus_point = _condition.GetFocusPoint();
			FocusPointState focus_point_state = LevelUtil.GetFocusPointState();
			return focus_point_state.CheckFocusPoint(focus_point);
			
		case DialogCondition.Condition.ObjectiveComplete:
			string objective_id = _condition.GetObjectiveId();
			ObjectiveState objective_state = LevelUtil.GetObjectiveState();
			return objective_state.IsObjectiveComplete(objective_id);

		case DialogCondition.Condition.ObjectiveNotComplete:
			string incomplete_objective_id = _condition.GetObjectiveId();
			ObjectiveState incomplete_objective_state = LevelUtil.GetObjectiveState();
			return !incomplete_objective_state.IsObjectiveComplete(incomplete_objective_id);

		case DialogCondition.Condition.VariableSet:
			string variable_name = _condition.GetVariableName();
			VariableState variable_state = LevelUtil.GetVariableState();
			return variable_state.IsVariableSet(variable_name);

		case DialogCondition.Condition.VariableNotSet:
			string unset_variable_name = _condition.GetVariableName();
			VariableState unset_variable_state = LevelUtil.GetVariableState();
			return !unset_variable_state.IsVariableSet(unset_variable_name);

		case DialogCondition.Condition.RobotPresent:
			string robot_spawn_id = _condition.GetRobotSpawnId();
			RobotSpawnState robot_spawn_state = LevelUtil.GetRobotSpawnState();
			return robot_spawn_state.IsRobotPresent(robot_spawn_id);

		case DialogCondition.Condition.RobotNotPresent:
			string absent_robot_spawn_id = _condition.GetRobotSpawnId();
			RobotSpawnState absent_robot_spawn_state = LevelUtil.GetRobotSpawnState();
			return !absent_robot_spawn_state.IsRobotPresent(absent_robot_spawn_id);

		case DialogCondition.Condition.RobotDeparted:
			string departed_robot_spawn_id = _condition.GetRobotSpawnId();
			RobotSpawnState departed_robot_spawn_state = LevelUtil.GetRobotSpawnState();
			return departed_robot_spawn_state.IsRobotDeparted(departed_robot_spawn_id);
		}

		return true;
	}

	/// <summary>
	/// Traversal entries can hold the reserved ids of the nodes built in code, so replays resolve
	/// ids here rather than in m_DialogData directly.
	/// </summary>
	private DialogNode GetNodeById(int _node_id)
	{
		switch (_node_id) 
		{
		case (int)SpecialNodeId.ExitNode:
			return m_ExitNode;

		case (int)SpecialNodeId.CheckpointNode:
			return m_CheckpointNode;
		}
		return m_DialogData.GetNodeById(_node_id);
	}

	/// <summary>
	/// Runs before the node's text. Focus-point changes are only queued. RemoveSelf and RemoveOther
	/// disable nodes so CheckNodeAvailable stops offering them, and AddOther enables one again.
	/// TriggerNextStation fires only the first time the node is seen. Reading-speed changes are
	/// saved and applied to the display immediately.
	/// </summary>
	private void ExecutePreAction(DialogAction _action, DialogNode _node, bool _seen)
	{
		switch (_action.GetAction())
		{
		case DialogAction.Action.AddFocusPoint:
		case DialogAction.Action.RemoveFocusPoint:
			m_PendingActionList.Add(_action);
			break;
			
		case DialogAction.Action.RemoveSelf:
			DialogHistoryState dialog_history_state = LevelUtil.GetDialogHistoryState();
			int node_id = _node.GetId();
			dialog_history_state.SetNodeDisabled(m_DialogData, node_id, true);
			break;

		case DialogAction.Action.AddOther:
			DialogHistoryState add_other_history_state = LevelUtil.GetDialogHistoryState();
			int other_node_id = _action.GetOtherNodeId();
			add_other_history_state.SetNodeDisabled(m_DialogData, other_node_id, false);
			break;

		case DialogAction.Action.RemoveOther:
			DialogHistoryState remove_other_history_state = LevelUtil.GetDialogHistoryState();
			int remove_other_node_id = _action.GetOtherNodeId();
			remove_other_history_state.SetNodeDisabled(m_DialogData, remove_other_node_id, true);
			break;

		case DialogAction.Action.EndDialog:
			m_EndDialog = true;
			break;
		
		case DialogAction.Action.SetVariable:
			string variable_name = _action.GetVariableName();
			VariableState variable_state = LevelUtil.GetVariableState();
			variable_state.SetVariable(variable_name);
			break;

		case DialogAction.Action.ClearVariable:
			string clear_variable_name = _action.GetVariableName();
			VariableState clear_variable_state = LevelUtil.GetVariableState();
			clear_variable_state.ClearVariable(clear_variable_name);
			break;

		case DialogAction.Action.SetReplacement:
			string replacement_name = _action.GetVariableName();
			string variable_value = _action.GetVariableValue();
			ReplacementState replacement_state = LevelUtil.GetReplacementState();
			replacement_state.SetReplacement(replacement_name, variable_value, false);
			break;

		case DialogAction.Action.TriggerNextStation:
			if (!_seen)
			{
				MacroManager macro_manager = LevelUtil.GetMacroManager();
				macro_manager.RequestNextStation();
			}
			break;

		case DialogAction.Action.SetNamedCamera:
			CameraManager camera_manager = LevelUtil.GetCameraManager();
			camera_manager.SetNamedCamera(_action.GetNamedCamera());
			break;

		case DialogAction.Action.ClearNamedCamera:
			CameraManager clear_camera_manager = LevelUtil.GetCameraManager();
			clear_camera_manager.ClearNamedCamera();
			break;

		case DialogAction.Action.SetHint:
			string hint_id = _action.GetHintId();
			HintState hint_state = LevelUtil.GetHintState();
			hint_state.SetCurrentHint(hint_id);
			break;

		case DialogAction.Action.ClearHint:
			HintState clear_hint_state = LevelUtil.GetHintState();
			clear_hint_state.ClearHint();
			break;

		case DialogAction.Action.FasterReadingSpeed:
			SaveGameManager save_game_instance = SaveGameManager.GetInstance();
			MacroSave macro_save = save_game_instance.GetMacroSave();
			// Steps of 0.25 capped at 1, so 0.9 becomes 1.0.
			macro_save.m_ReadingSpeed = Mathf.Min(macro_save.m_ReadingSpeed + 0.25f, 1.0f);
			save_game_instance.SaveMacroSave();
			GameUI game_ui = GameUI.GetInstance();
			DialogDisplay dialog_display = game_ui.GetDialogDisplay();
			dialog_display.RefreshReadingSpeed();
			break;

		case DialogAction.Action.SlowerReadingSpeed:
			SaveGameManager slower_save_game_instance = SaveGameManager.GetInstance();
			MacroSave slower_macro_save = slower_save_game_instance.GetMacroSave();
			// Steps of 0.25 floored at 0, so 0.1 becomes 0.0.
			slower_macro_save.m_ReadingSpeed = Mathf.Max(slower_macro_save.m_ReadingSpeed - 0.25f, 0.0f);
			slower_save_game_instance.SaveMacroSave();
			GameUI slower_game_ui = GameUI.GetInstance();
			DialogDisplay slower_dialog_display = slower_game_ui.GetDialogDisplay();
			slower_dialog_display.RefreshReadingSpeed();
			break;
		}
	}

	/// <summary>
	/// Applies the queued actions in the order they were added, empties the queue, then has the
	/// notification display show what is pending; it is called even when the queue is empty.
	/// </summary>
	private void ExecutePendingActions()
	{
		foreach (DialogAction action in m_PendingActionList)
		{
			switch (action.GetAction())
			{
			case DialogAction.Action.AddFocusPoint:
				FocusPointState focus_point_state = LevelUtil.GetFocusPointState();
				string add_focus_point = action.GetFocusPoint();
				focus_point_state.SetFocusPoint(add_focus_point, true, false);
				break;

			case DialogAction.Action.RemoveFocusPoint:
				FocusPointState remove_focus_point_state = LevelUtil.GetFocusPointState();
				string remove_focus_point = action.GetFocusPoint();
				remove_focus_point_state.SetFocusPoint(remove_focus_point, false, false);
				break;

			case DialogAction.Action.StartObjective:
				string start_objective_id = action.GetObjectiveId();
				ObjectiveState start_objective_state = LevelUtil.GetObjectiveState();
				start_objective_state.StartObjective(start_objective_id);
				break;

			case DialogAction.Action.AddObjectiveProgress:
				string add_objective_id = action.GetObjectiveId();
				ObjectiveState add_objective_state = LevelUtil.GetObjectiveState();
				add_objective_state.AddObjectiveProgress(add_objective_id);
				break;

			}
		}
		m_PendingActionList.Clear();

		GameUI game_ui = GameUI.GetInstance();
		NotificationDisplay notification_display = game_ui.GetNotificationDisplay();
		notification_display.DisplayPending();
	}

	/// <summary>
	/// Runs after the node's text. Objective actions are queued, and like CompleteLevel they act
	/// only the first time the node is seen. The other cases change the video, lights, environment
	/// text, poses and animator flags each time.
	/// </summary>
	private void ExecutePostAction(DialogAction _action, DialogNode _node, bool _seen)
	{
		switch (_action.GetAction())
		{
		case DialogAction.Action.StartObjective:
		case DialogAction.Action.AddObjectiveProgress:
			if (!_seen)
			{
				m_PendingActionList.Add(_action);
			}
			break;

		case DialogAction.Action.CompleteLevel:
			if (!_seen)
			{
				RobotSpawn robot_spawn = m_Robot.GetRobotSpawn();
				int sequence_index = robot_spawn.GetSequenceIndex();
				MacroManager sequence_macro_manager = LevelUtil.GetMacroManager();
				sequence_macro_manager.RequestSequenceComplete(sequence_index);
				Debug.Log("Sequence Marked Complete");
			}
			break;

		case DialogAction.Action.PlayVideo:
			VideoClip video_clip = _action.GetVideoClip();
			TrainManager train_manager_play = LevelUtil.GetTrainManager();
			VideoPlayer bottom_video_play = train_manager_play.GetBottomVideoPlayer();
			// The clip is set only when the train has a bottom video player.
			if (bottom_video_play != null)
			{
				bottom_video_play.clip = video_clip;
			}
			break;

		case DialogAction.Action.DefaultVideo:
			TrainManager train_manager_default = LevelUtil.GetTrainManager();
			train_manager_default.DefaultBottomVideoPlayer();
			break;

		case DialogAction.Action.SetLightColor:
			TrainManager train_manager_color = LevelUtil.GetTrainManager();
			DynamicLightSetting light_setting = _action.GetLightSetting();
			float light_time = _action.GetTime();
			train_manager_color.ApplyLightSetting(light_setting, light_time);
			break;

		case DialogAction.Action.DefaultLight:
			TrainManager train_manager_light = LevelUtil.GetTrainManager();
			float default_time = _action.GetTime();
			train_manager_light.DefaultAllLights(default_time);
			break;

		case DialogAction.Action.SetEnvironmentText:
			string env_text = _action.GetVariableValue();
			TrainManager train_manager_environment = LevelUtil.GetTrainManager();
			train_manager_environment.SetEnvironmentText(env_text);
			break;

		case DialogAction.Action.SetEngagePose:
			RobotAnimation robot_anim = m_Robot.GetRobotAnimation();
			float robot_pose_weight = _action.GetWeight();
			robot_anim.SetEngagedWeight(robot_pose_weight);
			break;

		case DialogAction.Action.SetPlayerEngagePose:
			MacroManager macro_manager = LevelUtil.GetMacroManager();
			PlayerRobot player_robot = macro_manager.GetPlayerRobot();
			RobotAnimation player_anim = player_robot.GetRobotAnimation();
			float player_pose_weight = _action.GetWeight();
			player_anim.SetEngagedWeight(player_pose_weight);
			break;

		case DialogAction.Action.UnlockAchievement:
			string achievement_id = _action.GetAchievementId();
			SteamGameInterface steam_interface = SteamGameInterface.GetInstance();
			steam_interface.UnlockAchievement(achievement_id);
			break;

		case DialogAction.Action.SetPlayerAnimatorBool:
			MacroManager set_bool_macro_manager = LevelUtil.GetMacroManager();
			PlayerRobot set_bool_player_robot = set_bool_macro_manager.GetPlayerRobot();
			string player_bool_name = _action.GetAnimatorField();
			set_bool_player_robot.SetAnimationBool(player_bool_name, true);
			break;

		case DialogAction.Action.SetRobotAnimatorBool:
			string robot_bool_name = _action.GetAnimatorField();
			RobotAnimation set_bool_robot_anim = m_Robot.GetRobotAnimation();
			set_bool_robot_anim.SetBool(robot_bool_name, true);
			break;

		case DialogAction.Action.SetGunAnimatorBool:
			string gun_anim_set = _action.GetAnimatorField();
			m_Robot.SetGunBool(gun_anim_set, true);
			break;

		case DialogAction.Action.ClearPlayerAnimatorBool:
			MacroManager clear_bool_macro_manager = LevelUtil.GetMacroManager();
			PlayerRobot clear_bool_player_robot = clear_bool_macro_manager.GetPlayerRobot();
			string clear_player_bool_name = _action.GetAnimatorField();
			clear_bool_player_robot.SetAnimationBool(clear_player_bool_name, false);
			break;

		case DialogAction.Action.ClearNPCAnimatorBool:
			string clear_robot_bool_name = _action.GetAnimatorField();
			RobotAnimation clear_bool_robot_anim = m_Robot.GetRobotAnimation();
			clear_bool_robot_anim.SetBool(clear_robot_bool_name, false);
			break;

		case DialogAction.Action.ClearGunAnimatorBool:
			string gun_anim_clear = _action.GetAnimatorField();
			m_Robot.SetGunBool(gun_anim_clear, false);
			break;
		}
	}

	/// <summary>
	/// Cycles the placeholder frames once per dot interval and ends with a shorter final wait, so
	/// the total wait equals _time. For 1.0 seconds at 0.4: "..." for 0.4, "." for 0.4, then ".."
	/// for 0.2. The display is refreshed once, for the first frame. A time of zero or less returns
	/// without setting text.
	/// </summary>
	private IEnumerator ShowTextPending(DialogDisplay _display, DialogTextItem _item, float _time)
	{
		GlobalData global_data = LevelUtil.GetGlobalData();
		float increment_time = global_data.GetDelayDotTime();
		
		bool refreshed = false;

		float time_left = _time;
		int text_index = s_PendingTextList.Length - 1;
		while (time_left > 0.0f)
		{
			_item.SetText(s_PendingTextList[text_index]);
			if (!refreshed)
			{
				_display.Refresh();
				refreshed = true;
			}
			if (time_left > increment_time)
			{
				yield return new WaitForSeconds(increment_time);
				text_index = (text_index + 1) % s_PendingTextList.Length;
				time_left -= increment_time;
			}
			else
			{
				yield return new WaitForSeconds(time_left);
				break;
			}
		}
	}
}
