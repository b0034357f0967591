/*
 * Pairs a hint id with its text as a serializable inspector record whose values are only read
 * through getters.
 */
using System;
using UnityEngine;

[Serializable]
public class Hint
{
	[SerializeField]
	private string	m_Id;

	[SerializeField]
	private string	m_Text;

	//------------------------------------------------------------------------//
	public string GetId()
	{
		return m_Id;
	}

	//------------------------------------------------------------------------//
	public string GetText()
	{
		return m_Text;
	}
}
