/*
 * Tile bit flags: four direction bits (allDirs = 15) plus wall, core, boss; bossCore = core|boss.
 */
using UnityEngine;

[System.Flags]
public enum TileFlags : byte {
	space = 0,
	up = 1,
	right = 2,
	down = 4,
	left = 8,
	allDirs = 15,
	wall = 16,
	core = 32,
	boss = 64,
	bossCore = 96
}

public struct ChainData {
	public TileFlags direction;
	public TileFlags match;
	public int next;
}
