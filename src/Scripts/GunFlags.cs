/// <summary>
/// One bit per gun, shifted by its GunType number; Both and All leave out SingleGun.
/// </summary>
[System.Flags]
public enum GunFlags : byte {
	None = 0,
	
	SingleGun = 1 << (int)GunType.SingleGun,
	Spinigun = 1 << (int)GunType.Spinigun,
	TripleGun = 1 << (int)GunType.TripleGun,
	BeamGun = 1 << (int)GunType.BeamGun,

	Both = Spinigun + TripleGun,
	All = Spinigun + TripleGun + BeamGun
}
