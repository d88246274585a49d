/*
 * Struct holding three integer indices: used, array and tile index.
 */
using UnityEngine;

public struct TileObjectData {
	public int usedIndex, arrayIndex, tileIndex;
}
