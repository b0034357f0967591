/*
 * Offers a generic in-place shuffle driven by Unity's Random, so its output follows that
 * generator's current state.
 */
using System.Collections.Generic;
using UnityEngine;

public static class MathN
{
	//------------------------------------------------------------------------//
	public static void Shuffle<T>(IList<T> _list)
	{
		// Fisher-Yates, in place.
		for(int i = _list.Count - 1; i > 0; --i)
		{
			// The integer overload of Random.Range excludes its upper bound, so j falls between 0
			// and i.
			int j = Random.Range(0, i + 1);
			T swap = _list[i];
			_list[i] = _list[j];
			_list[j] = swap;
		}
	}
}
