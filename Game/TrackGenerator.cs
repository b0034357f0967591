using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Moves the track toward the train instead of moving the train. The train stands at z = 0 in this
/// object's space; nodes are laid end to end up to the look-ahead distance and destroyed, with
/// anything parented to them, once they are the recycle distance behind.
/// </summary>
public class TrackGenerator : MonoBehaviour
{
	[SerializeField]
	private TrackNode[] m_TunnelPrefabList;

	[SerializeField]
	private TrackStation[] m_StationPrefabList;

	[SerializeField]
	private float m_LookAheadDistance = 400.0f;

	[SerializeField]
	private float m_RecycleDistance = 100.0f;

	private List<TrackNode> m_NodeList = new List<TrackNode>();
	private List<SaveTrackNode> m_NodeDataList = new List<SaveTrackNode>();

	/// <summary>
	/// The train's distance from the start of the first node.
	/// </summary>
	private float m_CurrentPosition;

	private int m_LastStationIndex = -1;
	private bool m_StationRequested;

	/// <summary>
	/// The station laid for the current request, until the train reaches it.
	/// </summary>
	private TrackStation m_RequestedStation;

	//------------------------------------------------------------------------//
	public void ResetAtStation(int _station_index)
	{
		ClearNodes();

		// Station prefabs alternate with the station index.
		TrackStation station = (TrackStation)AddNode(TrackNode.PrefabSource.Station, _station_index % m_StationPrefabList.Length, _station_index);
		m_CurrentPosition = station.GetStoppingPoint();

		UpdateTrack();
	}

	//------------------------------------------------------------------------//
	public void AdvancePosition(float _distance, bool _station_requested)
	{
		// The same test TrainMovement stops on: this step reaches the requested station.
		if(m_RequestedStation != null && _distance >= GetDistanceToNextStation())
		{
			m_RequestedStation = null;
		}

		else if(_station_requested && m_RequestedStation == null)
		{
			m_StationRequested = true;
		}

		m_CurrentPosition += _distance;
		UpdateTrack();
	}

	//------------------------------------------------------------------------//
	public bool IsReadyForStation()
	{
		return m_RequestedStation != null;
	}

	//------------------------------------------------------------------------//
	public float GetDistanceToNextStation()
	{
		if(m_RequestedStation == null)
		{
			return 0.0f;
		}

		return m_RequestedStation.transform.localPosition.z + m_RequestedStation.GetStoppingPoint();
	}

	//------------------------------------------------------------------------//
	public TrackStation GetLastStation()
	{
		for(int i = m_NodeList.Count - 1; i >= 0; --i)
		{
			TrackStation station = m_NodeList[i] as TrackStation;
			if(station != null)
			{
				return station;
			}
		}

		return null;
	}

	//------------------------------------------------------------------------//
	private void UpdateTrack()
	{
		while(m_NodeList.Count > 0 && m_NodeList[0].GetLength() - m_CurrentPosition < -m_RecycleDistance)
		{
			m_CurrentPosition -= m_NodeList[0].GetLength();
			InstanceUtil.DestroyInstance(m_NodeList[0].gameObject);
			m_NodeList.RemoveAt(0);
			m_NodeDataList.RemoveAt(0);
		}

		// Positions are laid out again from the first node each time, so no error builds up.
		float z = -m_CurrentPosition;
		for(int i = 0; i < m_NodeList.Count || z < m_LookAheadDistance; ++i)
		{
			TrackNode node = i < m_NodeList.Count ? m_NodeList[i] : LayNextNode();
			node.transform.localPosition = new Vector3(0.0f, 0.0f, z);
			z += node.GetLength();
		}
	}

	//------------------------------------------------------------------------//
	private TrackNode LayNextNode()
	{
		if(m_StationRequested)
		{
			m_StationRequested = false;

			int station_index = m_LastStationIndex + 1;
			m_RequestedStation = (TrackStation)AddNode(TrackNode.PrefabSource.Station, station_index % m_StationPrefabList.Length, station_index);
			return m_RequestedStation;
		}

		return AddNode(TrackNode.PrefabSource.Tunnel, RandomUtil.RandomInt(m_TunnelPrefabList.Length), -1);
	}

	//------------------------------------------------------------------------//
	private TrackNode AddNode(TrackNode.PrefabSource _source, int _prefab_index, int _station_index)
	{
		TrackNode prefab = _source == TrackNode.PrefabSource.Station ? m_StationPrefabList[_prefab_index] : m_TunnelPrefabList[_prefab_index];
		TrackNode node = InstanceUtil.CreateInstance(prefab);
		node.transform.SetParent(transform, false);

		if(_source == TrackNode.PrefabSource.Station)
		{
			m_LastStationIndex = _station_index;
		}

		SaveTrackNode node_data = new SaveTrackNode();
		node_data.m_PrefabSource = _source;
		node_data.m_PrefabIndex = _prefab_index;
		node_data.m_StationIndex = _station_index;

		m_NodeList.Add(node);
		m_NodeDataList.Add(node_data);

		return node;
	}

	//------------------------------------------------------------------------//
	private void ClearNodes()
	{
		foreach(TrackNode node in m_NodeList)
		{
			InstanceUtil.DestroyInstance(node.gameObject);
		}

		m_NodeList.Clear();
		m_NodeDataList.Clear();
		m_StationRequested = false;
		m_RequestedStation = null;
	}

	//------------------------------------------------------------------------//
	public SaveTrackGenerator GetSaveGameData()
	{
		SaveTrackGenerator save_data = new SaveTrackGenerator();
		save_data.m_CurrentPosition = m_CurrentPosition;
		save_data.m_NodeList = m_NodeDataList.ToArray();

		return save_data;
	}

	//------------------------------------------------------------------------//
	public void ApplySaveGameData(SaveTrackGenerator _save_data)
	{
		ClearNodes();

		foreach(SaveTrackNode node_data in _save_data.m_NodeList)
		{
			AddNode(node_data.m_PrefabSource, node_data.m_PrefabIndex, node_data.m_StationIndex);
		}

		m_CurrentPosition = _save_data.m_CurrentPosition;
		UpdateTrack();

		// A station still ahead of the train is the one it was travelling to.
		m_RequestedStation = GetLastStation();
		if(m_RequestedStation != null && GetDistanceToNextStation() <= 0.01f)
		{
			m_RequestedStation = null;
		}
	}
}
