/*
 * Holds the data every level reads from one asset, and hands back its arrays by reference, so a
 * change a caller makes to an element is seen by every reader. Station lookup searches by each
 * station's own index, random names draw from two separate pools, and the dialog delay getters
 * multiply authored seconds by a scale the caller passes in.
 */
using System;
using UnityEngine;
using UnityEngine.Video;

/// <summary>
/// Data shared by every level: the level list, stations, robot names, topics, hints, text
/// replacements, global objectives, videos and the dialog timing.
/// </summary>
public class GlobalData : ScriptableObject
{
	[SerializeField] private LevelData[] m_LevelDataList;
	[SerializeField] private Station[] m_StationList;
	[SerializeField] private string[] m_FirstNameList;
	[SerializeField] private string[] m_LastNameList;
	[SerializeField] private FocusPoint[] m_FocusPointList;
	[SerializeField] private Hint[] m_HintList;
	[SerializeField] private Replacement[] m_ReplacementList;
	[SerializeField] private Objective[] m_ObjectiveList;
	[SerializeField] private VideoClip[] m_VideoList;

	// Dialog timing. The seconds are scaled by the reading speed.
	[SerializeField] private float m_DelaySecondsPerPlayerLine = 1.0f;
	/// <summary>
	/// With the default 0.03 and a scale of 2, GetDelaySecondsPerNPCCharacter returns 0.06.
	/// </summary>
	[SerializeField] private float m_DelaySecondsPerNPCCharacter = 0.03f;
	[SerializeField] private float m_DelaySecondsAfterNPCLines = 1.0f;
	[SerializeField] private float m_ExtraDelaySecondsOnExit = 1.0f;
	/// <summary>
	/// Unlike the second values above, these two factors and the dot time are returned by their
	/// getters without any scaling.
	/// </summary>
	[SerializeField] private float m_DelayNPCPreviousLineFactor = 0.25f;
	[SerializeField] private float m_DelayAfterNPCPreviousLineFactor = 0.5f;
	[SerializeField] private float m_DelayDotTime = 0.3f;

	//------------------------------------------------------------------------//
	public LevelData[] GetLevelDataList()
	{
		return m_LevelDataList;
	}

	//------------------------------------------------------------------------//
	public Station[] GetStationList()
	{
		return m_StationList;
	}

	//------------------------------------------------------------------------//
	public Station GetStationByIndex(int _station_index)
	{
		// Matches on the station's m_StationIndex field, not its array position; returns null when
		// no station matches, and the first station when several share an index.
		return Array.Find(m_StationList, x => x.m_StationIndex == _station_index);
	}

	//------------------------------------------------------------------------//
	public FocusPoint[] GetFocusPointList()
	{
		return m_FocusPointList;
	}

	//------------------------------------------------------------------------//
	public Hint[] GetHintList()
	{
		return m_HintList;
	}

	//------------------------------------------------------------------------//
	public Replacement[] GetReplacementList()
	{
		return m_ReplacementList;
	}

	//------------------------------------------------------------------------//
	public Objective[] GetObjectiveList()
	{
		return m_ObjectiveList;
	}

	//------------------------------------------------------------------------//
	public VideoClip[] GetVideoList()
	{
		return m_VideoList;
	}

	//------------------------------------------------------------------------//
	public void GenerateRandomName(out string _first_name, out string _last_name)
	{
		// The first and last names are drawn independently, so any pairing can occur; each index
		// comes from RandomUtil.RandomInt, given the list's length.
		_first_name = m_FirstNameList[RandomUtil.RandomInt(m_FirstNameList.Length)];
		_last_name = m_LastNameList[RandomUtil.RandomInt(m_LastNameList.Length)];
	}

	//------------------------------------------------------------------------//
	public float GetDelaySecondsPerPlayerLine(float _scale)
	{
		// The scale is not clamped, so a scale of 0 gives no delay and a negative scale gives a
		// negative value.
		return m_DelaySecondsPerPlayerLine * _scale;
	}

	//------------------------------------------------------------------------//
	public float GetDelaySecondsPerNPCCharacter(float _scale)
	{
		return m_DelaySecondsPerNPCCharacter * _scale;
	}

	//------------------------------------------------------------------------//
	public float GetDelaySecondsAfterNPCLines(float _scale)
	{
		return m_DelaySecondsAfterNPCLines * _scale;
	}

	//------------------------------------------------------------------------//
	public float GetExtraDelaySecondsOnExit(float _scale)
	{
		return m_ExtraDelaySecondsOnExit * _scale;
	}

	//------------------------------------------------------------------------//
	public float GetDelayNPCPreviousLineFactor()
	{
		return m_DelayNPCPreviousLineFactor;
	}

	//------------------------------------------------------------------------//
	public float GetDelayAfterNPCPreviousLineFactor()
	{
		return m_DelayAfterNPCPreviousLineFactor;
	}

	//------------------------------------------------------------------------//
	public float GetDelayDotTime()
	{
		return m_DelayDotTime;
	}
}
