/*
 * Holds a node's Rect, serialized together with the node.
 */
using System;
using UnityEngine;

[Serializable]
public class DialogNodeEditorInfo
{
	[SerializeField] public Rect m_Rect;
}
