using System;
using UnityEngine;

/// <summary>
/// A global text replacement: "#m_From#" in dialog text becomes m_To.
/// </summary>
[Serializable]
public class Replacement
{
	[SerializeField]
	public string	m_From;

	[SerializeField]
	public string	m_To;
}
