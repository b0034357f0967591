/*
 * Serializable record of one traversed dialog node id with its volatile key/value replacements.
 */
using System;
using UnityEngine;

//! class SaveDialogTraversedNode
[Serializable]
public class SaveDialogTraversedNode
//! \cond
{
    [SerializeField]
	public int m_NodeId;
    [SerializeField]
	public SaveVolatile[] m_VolatileReplacementList;
}
//! \endcond
