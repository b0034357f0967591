/*
 * Stores one level's settings as a Unity asset: robot spawns, objectives, starting focus points,
 * intro video, starting lights and intro sound. Each getter hands back its serialized field as is,
 * so callers get the stored array itself.
 */
using UnityEngine;
using System;

[Serializable]
public class LevelData : ScriptableObject
{
	[SerializeField] private string m_DisplayName;
	[SerializeField] private GlobalData m_GlobalData;
	[SerializeField] private RobotSpawn[] m_RobotSpawnList;
	[SerializeField] private Objective[] m_ObjectiveList;
	[SerializeField] private string[] m_StartingFocusPointList;
	[SerializeField] private UnityEngine.Video.VideoClip m_StartVideoClip;
	[SerializeField] private DynamicLightSetting[] m_StartLightSettings; 
	[SerializeField] private string m_IntroSound;

	public string GetDisplayName()
	{
		return m_DisplayName;
	}

	public GlobalData GetGlobalData()
	{
		return m_GlobalData;
	}

	public RobotSpawn[] GetRobotSpawnList()
	{
		return m_RobotSpawnList;
	}

	public RobotSpawn GetRobotSpawnById( string _id )
	{
		// Linear search by exact string match. The first matching spawn wins, so later duplicates
		// are never returned. No match yields null.
		int index = Array.FindIndex( m_RobotSpawnList, x => x.GetRobotId() == _id );
		if ( index >= 0 )
			return m_RobotSpawnList[ index ];

		return null;
	}

	public Objective[] GetObjectiveList()
	{
		return m_ObjectiveList;
	}

	public string[] GetStartingFocusPointList()
	{
		return m_StartingFocusPointList;
	}

	public UnityEngine.Video.VideoClip GetStartVideoClip()
	{
		return m_StartVideoClip;
	}

	public DynamicLightSetting[] GetStartLightSettingList()
	{
		return m_StartLightSettings;
	}

	public string GetIntroSound()
	{
		return m_IntroSound;
	}
}
