/// <summary>
/// Gun kinds 0 to 3, used by GunFlags as bit shifts.
/// </summary>
public enum GunType : byte {
	SingleGun = 0, Spinigun, TripleGun, BeamGun,
	Invalidate = 99
}
