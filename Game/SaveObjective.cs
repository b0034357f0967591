/*
 * Serializable objective state keyed by id: whether it has started and its integer progress value.
 */
using System;
using UnityEngine;

//! class SaveObjective
[Serializable]
public class SaveObjective
//! \cond
{
    [SerializeField]
	public string m_Id;
    [SerializeField]
	public bool m_Started;
    [SerializeField]
	public int m_Progress;

}
//! \endcond
