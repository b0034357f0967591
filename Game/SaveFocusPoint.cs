/*
 * Serializable focus point state keyed by id, tracking whether it is unlocked now and whether it
 * was ever unlocked.
 */
using System;
using UnityEngine;

//! class SaveFocusPoint
[Serializable]
public class SaveFocusPoint
//! \cond
{
    [SerializeField]
	public string m_Id;
    [SerializeField]
	public bool m_Unlocked;
    [SerializeField]
	public bool m_EverUnlocked;
}
//! \endcond
