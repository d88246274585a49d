/*
 * Struct pairing a RectTransform pointer with integer core tile coordinates.
 */
using UnityEngine;

public struct PointerData {
	public RectTransform pointer;
	public int coreTileX, coreTileY;
}
