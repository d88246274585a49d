/*
 * Keeps one float per Upg member, stored at the member's integer value. Copy moves a whole set
 * through the indexer, while ReadFrom and WriteTo stream every entry as a raw single in index
 * order, so a stream must be read back with the same number of Upg members it was written with.
 * UpgToGunType maps each gun upgrade to its gun.
 */
using System;
using System.IO;
using UnityEngine;

public class UpgradeData {
	protected float[] values = new float[Enum.GetValues(typeof(Upg)).Length];

	public UpgradeData () {
	}

	public UpgradeData (UpgradeData source) {
		Copy(source);
	}

	public virtual float this[Upg type] {
		get { return values[(int)type]; }
		set { values[(int)type] = value; }
	}

	public void Copy(UpgradeData source) {
		foreach (Upg type in Enum.GetValues(typeof(Upg))) {
			// Going through the indexer lets an overriding setter see each copied value.
			this[type] = source[type];
		}
	}

	public void ReadFrom(BinaryReader reader) {
		for (int i = 0; i < values.Length; i++) {
			// Writes the array directly, so an overriding setter is not called.
			values[i] = reader.ReadSingle();
		}
	}

	public void WriteTo(BinaryWriter writer) {
		for (int i = 0; i < values.Length; i++) {
			writer.Write(values[i]);
		}
	}

	public static GunType UpgToGunType(Upg type) {
		switch (type) {
		case Upg.SingleRateOfFire:
		case Upg.SingleDamage:
		case Upg.SingleLifetime:
			return GunType.SingleGun;
		case Upg.SpiniRateOfFire:
		case Upg.SpiniDamage:
		case Upg.SpiniLifetime:
			return GunType.Spinigun;
		case Upg.TripleRateOfFire:
		case Upg.TripleDamage:
		case Upg.TripleLifetime:
			return GunType.TripleGun;
		case Upg.BeamDamage:
			return GunType.BeamGun;
		}
		return GunType.Invalidate;
	}
}
