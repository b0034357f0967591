/*
 * Serializable snapshot of one spawned robot: its spawn data id, its name, the station index it
 * entered at, an integer state and its entry position.
 */
using System;
using UnityEngine;

//! class SaveRobot
[Serializable]
public class SaveRobot
//! \cond
{
    [SerializeField]
	public string m_SpawnDataId;
    [SerializeField]
	public string m_Name; // recall
    [SerializeField]
	public int m_EnterStationIndex; // recall
    [SerializeField]
	public int m_State;
    [SerializeField]
    public int m_EnterPosition;
}
//! \endcond
