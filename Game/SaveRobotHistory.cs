/*
 * Serializable history entry pairing a robot's spawn data id with whether it has departed.
 */
using System;
using UnityEngine;

//! class SaveRobotHistory
[Serializable]
public class SaveRobotHistory
//! \cond
{
    [SerializeField]
	public string m_SpawnDataId;
    [SerializeField]
	public bool m_Departed;
}
//! \endcond
