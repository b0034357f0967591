/*
 * Serializable record of an active dialog's robot id and whether its exit node was activated.
 */
using System;
using UnityEngine;

//! class SaveActiveDialog
[Serializable]
public class SaveActiveDialog
//! \cond
{
    [SerializeField]
	public string m_RobotId;
    [SerializeField]
	public bool m_ExitNodeActivated;
}
//! \endcond
