/*
 * Shared UI constants; this one holds the engine's black color.
 */
using UnityEngine;

public static class UIUtil
{
	public static readonly Color s_BlackColor = Color.black;
}
