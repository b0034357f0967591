/*
 * Builds walking paths between a door side and a seat from serialized transforms. An entry path is
 * the side's intro nodes, then the seat's intermediate and destination transforms, and an exit
 * path is the same route reversed. The intro paths are indexed by Side value and the seat
 * transforms by Seat value.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class TrainPathing : MonoBehaviour
{
	[Serializable]
	private class IntroPath
	{
		[SerializeField]
		public Transform[]	m_NodeList;
	}

	[SerializeField]
	private IntroPath[] m_IntroPathBySide;

	[SerializeField]
	private Transform[] m_IntermediateBySeat;

	[SerializeField]
	private Transform[] m_DestinationBySeat;

	//------------------------------------------------------------------------//
	public Transform[] CalculateEnterPath(TrainManager.Side _side, TrainManager.Seat _seat)
	{
		// E.g. intro nodes A, B give A, B, intermediate, destination.
		List<Transform> path_list = new List<Transform>();

		IntroPath intro_path = m_IntroPathBySide[(int)_side];
		path_list.AddRange(intro_path.m_NodeList);

		int seat_index = (int)_seat;
		Transform intermediate_xform = m_IntermediateBySeat[seat_index];
		Transform destination_xform = m_DestinationBySeat[seat_index];

		path_list.Add(intermediate_xform);
		path_list.Add(destination_xform);

		return path_list.ToArray();
	}

	//------------------------------------------------------------------------//
	public Transform[] CalculateExitPath(TrainManager.Seat _seat, TrainManager.Side _side)
	{
		// Arguments come seat first, the reverse of CalculateEnterPath.
		List<Transform> path_list = new List<Transform>();

		int seat_index = (int)_seat;
		Transform destination_xform = m_DestinationBySeat[seat_index];
		Transform intermediate_xform = m_IntermediateBySeat[seat_index];

		path_list.Add(destination_xform);
		path_list.Add(intermediate_xform);

		IntroPath intro_path = m_IntroPathBySide[(int)_side];
		int num_nodes = intro_path.m_NodeList.Length;
		// Intro nodes are added last to first, so intro A, B yields destination, intermediate, B,
		// A.
		for(int i = num_nodes - 1; i >= 0; --i)
		{
			path_list.Add(intro_path.m_NodeList[i]);
		}

		return path_list.ToArray();
	}

	//------------------------------------------------------------------------//
	public Transform GetSeatTransform(TrainManager.Seat _seat)
	{
		int seat_index = (int)_seat;
		Transform destination_xform = m_DestinationBySeat[seat_index];

		return destination_xform;
	}
}
