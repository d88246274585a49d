/// <summary>
/// Four directions stored as bytes 0 to 3, clockwise from up.
/// </summary>
public enum Direction : byte {
	up = 0,
	right,
	down,
	left
}
