/*
 * Wraps Unity object creation, destruction and transform point conversion in static helpers.
 */
using UnityEngine;

public static class InstanceUtil
{
	//------------------------------------------------------------------------//
	public static T CreateInstance<T>(T _prefab) where T : Object
	{
		// Clones the prefab with its own position and rotation and no parent; callers set the
		// parent themselves.
		return Object.Instantiate(_prefab);
	}

	//------------------------------------------------------------------------//
	public static void DestroyInstance(GameObject _instance)
	{
		Object.Destroy(_instance);
	}

	//------------------------------------------------------------------------//
	public static void DestroyAllChildren(Transform _parent)
	{
		for(int i = _parent.childCount - 1; i >= 0; --i)
		{
			// Destroy is deferred until the end of the frame, so childCount does not change inside
			// this loop; counting down keeps each index valid either way.
			Object.Destroy(_parent.GetChild(i).gameObject);
		}
	}

	//------------------------------------------------------------------------//
	public static Vector3 WorldToLocalPoint(Transform _transform, Vector3 _world_point)
	{
		// Converts a world position into the transform's local space, applying its position,
		// rotation and scale.
		return _transform.InverseTransformPoint(_world_point);
	}

	//------------------------------------------------------------------------//
	public static Vector3 LocalToWorldPoint(Transform _transform, Vector3 _local_point)
	{
		return _transform.TransformPoint(_local_point);
	}
}
