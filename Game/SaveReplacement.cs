/*
 * Serializable key/value replacement pair with a flag that marks it as volatile.
 */
using System;
using UnityEngine;

//! class SaveReplacement
[Serializable]
public class SaveReplacement
//! \cond
{
    [SerializeField]
	public string m_Key;
    [SerializeField]
	public string m_Value;
    [SerializeField]
	public bool m_Volatile;
}
//! \endcond
