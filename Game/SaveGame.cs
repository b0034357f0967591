using System;
using System.Collections.Generic;
using UnityEngine;

//! class SaveGame
[Serializable]
public class SaveGame
//! \cond
{
    // The version of save games supported by the current code-base.
    // There is no support for backtracking.
    [SerializeField]
	public int m_VersionNumber;

    // Sequence state index.
    // Levels in the level order should be grouped by their sequence state.
    [SerializeField]
	public int m_SequenceState;

    // Start sequence index.
    // This should be equal to the sum of all preceding sequences.
    [SerializeField]
	public int m_SequenceIndex;

    // Station state index, matching the level file name.
    [SerializeField]
	public int m_StationState;

    // Data bank index for sequential spawning within the sequence.
    [SerializeField]
	public int m_StationIndex;

    // The current state of any active dialogs, not including random fillers.
    [SerializeField]
	public SaveActiveDialog m_DialogState;

    // Only consider the top two elements for resuming a central dialog sequence.
    [SerializeField]
	public SaveRobot[] m_RobotSpawnState;

    // Generator state tracking used to generate alternating stations.
    [SerializeField]
	public SaveTrackGenerator m_TrackGenerator;

    // Train manager state tracking the number of stations the player's seen.
    [SerializeField]
	public SaveTrainManager m_TrainManager;

    // Flag holding the state of the hint action being presented (or not)
    [SerializeField]
	public SaveHint m_HintState;

    // All variables replacements, pulled from macro manager dictionary.
    [SerializeField]
	public string[] m_VariableState;

    // Focus point state, some of which unlock dialogs.
    [SerializeField]
	public List<SaveFocusPoint> m_FocusPointState = new List<SaveFocusPoint>();

    // Set to true as soon as the first focus point is ever unlocked.
    // This is used for hint prompts and may save time by skipping hint scripting.
    [SerializeField]
	public bool m_FocusPointEverUsed;

    // The current state of the robot history.
    // In addition to the actively spawned robot states, this is used to determine one-time dialog seen state.
    // All the data stored in this list is a subset of all robots which exited.
    [SerializeField]
	public List<SaveRobotHistory> m_RobotHistory = new List<SaveRobotHistory>();

    // The entire state of all objectives in the game, whether they are completed or not.
    [SerializeField]
	public List<SaveObjective> m_ObjectiveState = new List<SaveObjective>();

    // The current state of any active camera, scripted or named.
    [SerializeField]
	public string m_NamedCamera;

    // A way for replacement values to stay in between sequences.
    [SerializeField]
	public List<SaveReplacement> m_ReplacementState = new List<SaveReplacement>();

    // A way for dialogs which have only played once to remain non-spawnable.
    [SerializeField]
	public List<SaveDialog> m_DialogHistoryState = new List<SaveDialog>();

    // Number of characters which have been requested to end the sequence.
    [SerializeField]
	public int m_NextStationRequestCount;

    // The state of weapon parts acquired by the player.
    [SerializeField]
	public PlayerRobot.GunState m_GunState;

    // State of the experimental streamer mode.
    [SerializeField]
    public bool m_StreamerMode;

    // State of the experimental commentary mode.
    [SerializeField]
    public bool m_CommentaryMode;
}
//! \endcond
