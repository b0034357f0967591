using System;
using UnityEngine;

//! class SaveVolatile
[Serializable]
public class SaveVolatile
//! \cond
{
    /// <summary>
    /// Key and value pair stored with a traversed dialog node.
    /// </summary>
    [SerializeField]
	public string m_Key;
    [SerializeField]
	public string m_Value;
}
//! \endcond
