/*
 * Shows one upgrade's current value, next price and buy button, using static tables that every
 * panel shares: Levels holds each upgrade's level, and Increments and RespawnCosts are fixed once
 * in the static constructor. UpdateUI reads the static PlayerToUpgrade, so that must be set before
 * it runs. A click on the button goes to BuyUpgrade on the Controller field, while Awake registers
 * the panel with the CompleteLevel found in its parents.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class UpgradePanel : MonoBehaviour {
	public const int MaxLevel = 5;
	public const float BaseCost = 500;
	public static PlayerScript PlayerToUpgrade;
	public static UpgradeData Levels = new UpgradeData();
	public static UpgradeData Increments = new UpgradeData();
	public static UpgradeData RespawnCosts = new UpgradeData();

	public Upg Type;
	public Text ValueText;
	public Text CostText;
	public Button BuyButton;
	public CompleteLevel Controller;

	static UpgradePanel () {
		Increments[Upg.HullStrength] = 25;
		Increments[Upg.ArmorStrength] = 10;
		Increments[Upg.ArmorRepair] = 0.5f;
		Increments[Upg.ArmorWeight] = -0.15f;
		Increments[Upg.ShieldStrength] = 10;
		Increments[Upg.ShieldRegen] = 1;
		Increments[Upg.AandSPenalty] = -0.04f;
		Increments[Upg.SingleRateOfFire] = 1;
		Increments[Upg.SingleDamage] = 0.5f;
		Increments[Upg.SingleLifetime] = 0.2f;
		Increments[Upg.SpiniRateOfFire] = 2;
		Increments[Upg.SpiniDamage] = 0.25f;
		Increments[Upg.SpiniLifetime] = 0.15f;
		Increments[Upg.TripleRateOfFire] = 0.5f;
		Increments[Upg.TripleDamage] = 0.5f;
		Increments[Upg.TripleLifetime] = 0.2f;
		Increments[Upg.BeamDamage] = 2.5f;
		Increments[Upg.TurretTurnRate] = 45;
		Increments[Upg.CoreDrag] = 0.25f;
		Increments[Upg.CorePower] = 25;
		Increments[Upg.CoreMass] = -1;
		foreach (Upg type in Enum.GetValues(typeof(Upg))) {
			RespawnCosts[type] = 25;
		}
	}

	// price of the next purchase of an upgrade
	public static float Cost(Upg type) {
		// The price grows linearly with level: at level 2 it is 500 * 3 = 1500.
		return BaseCost * (Levels[type] + 1);
	}

	void Awake () {
		BuyButton.onClick.AddListener(Buy);
		GetComponentInParent<CompleteLevel>().RegisterUpgrade(this);
	}

	public void UpdateUI() {
		int cost = Mathf.FloorToInt(Cost(Type));
		// An upgrade is full from level 5 on, and the price text then shows the localised
		// fully-upgraded string.
		bool full = Levels[Type] >= MaxLevel;
		ValueText.text = PlayerToUpgrade.Upgs[Type].ToString("0.##");
		CostText.text = full ? SimpleLocalise.Instance.GetString(StrID.FullyUpgraded) : cost.ToString();
		// The button is shown only when the upgrade is not full and the bank holds at least the
		// floored price.
		BuyButton.gameObject.SetActive(!full && PlayerToUpgrade.Bank >= cost);
	}

	private void Buy() {
		Controller.BuyUpgrade(Type);
	}
}
