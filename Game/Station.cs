/*
 * A serializable station record holding a name and its station index.
 */
using System;
using UnityEngine;

[Serializable]
public class Station
{
	[SerializeField]
	public string	m_Name;

	[SerializeField]
	public int		m_StationIndex;
}
