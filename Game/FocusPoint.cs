using System;
using UnityEngine;

/// <summary>
/// A clue topic; topic buttons are ordered by ascending sort order.
/// </summary>
[Serializable]
public class FocusPoint
{
	[SerializeField]
	private string	m_Id;

	[SerializeField]
	private string	m_DisplayName;

	[SerializeField]
	private int		m_SortOrder;

	//------------------------------------------------------------------------//
	public string GetId()
	{
		return m_Id;
	}

	//------------------------------------------------------------------------//
	public string GetDisplayName()
	{
		return m_DisplayName;
	}

	//------------------------------------------------------------------------//
	public int GetSortOrder()
	{
		return m_SortOrder;
	}
}
