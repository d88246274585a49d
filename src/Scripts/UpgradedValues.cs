/*
 * Holds a tank's upgraded stats. The constructor writes the starting values straight into the
 * array, which skips the notifying setter, and every later write through the indexer also calls
 * the owner's UpdateCallback.
 */
using UnityEngine;

public class UpgradedValues : UpgradeData {
	private IUpgradeable owner;

	// a new tank: armor and shield start at 0 (bought on the level-up screen)
	public UpgradedValues (IUpgradeable owner) {
		values[(int)Upg.HullStrength] = 100;
		values[(int)Upg.ArmorRepair] = 1;
		values[(int)Upg.ArmorWeight] = 1;
		values[(int)Upg.ShieldRegen] = 2;
		values[(int)Upg.AandSPenalty] = 0.25f;
		values[(int)Upg.SingleRateOfFire] = 3;
		values[(int)Upg.SingleDamage] = 1;
		values[(int)Upg.SingleLifetime] = 1;
		values[(int)Upg.SpiniRateOfFire] = 8;
		values[(int)Upg.SpiniDamage] = 0.5f;
		values[(int)Upg.SpiniLifetime] = 0.8f;
		values[(int)Upg.TripleRateOfFire] = 2;
		values[(int)Upg.TripleDamage] = 1;
		values[(int)Upg.TripleLifetime] = 1;
		values[(int)Upg.BeamDamage] = 5;
		values[(int)Upg.TurretTurnRate] = 180;
		values[(int)Upg.CoreDrag] = 1;
		values[(int)Upg.CorePower] = 100;
		values[(int)Upg.CoreMass] = 10;
		this.owner = owner;
	}

	public override float this[Upg type] {
		set {
			base[type] = value;
			// Called after the store, so the new value is already in place when the owner is told.
			owner.UpdateCallback(type, value);
		}
	}
}
