/// <summary>
/// Byte-sized upgrade kinds numbered from 0: hull, armor and shield, per-gun, turret, then core
/// stats.
/// </summary>
public enum Upg : byte {
	HullStrength = 0,
	ArmorStrength,
	ArmorRepair,
	ArmorWeight,
	ShieldStrength,
	ShieldRegen,
	AandSPenalty,
	SingleRateOfFire,
	SingleDamage,
	SingleLifetime,
	SpiniRateOfFire,
	SpiniDamage,
	SpiniLifetime,
	TripleRateOfFire,
	TripleDamage,
	TripleLifetime,
	BeamDamage,
	TurretTurnRate,
	
	CoreDrag,
	CorePower,
	CoreMass
}
