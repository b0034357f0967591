using System;
using System.Collections.Generic;
using UnityEngine;

//! class SaveDialog
[Serializable]
public class SaveDialog
//! \cond
{
    // The reference to the dialog data which can be used to fetch it from the macro manager.
    [SerializeField]
	public string m_DialogId;

    // Tracks whether or not dialog has been seen to stay in sync with global tracking.
    [SerializeField]
	public bool m_Seen;

    // Tracks the map of disabled choice states.
    [SerializeField]
	public bool[] m_DisabledMap;

    // Tracks the map of seen choice states.
    [SerializeField]
	public bool[] m_SeenMap;

    // Tracks the last checkpoint id by dialog state so that we can resume at the closest checkpoint.
    [SerializeField]
	public int m_Checkpoint;

    // The full list of all nodes traversed within this dialog.
    [SerializeField]
	public List<SaveDialogTraversedNode> m_TraversedNodeList;

    // The node ID which was last selected that lead to this dialog.
    [SerializeField]
	public int m_TraversedOptionNodeId;
}
//! \endcond
