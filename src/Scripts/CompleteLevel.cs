/*
 * Runs the end-of-level settlement screen. Start snapshots the player's bank, upgrades, levels,
 * respawn cost and guns, then banks earnings: score, minus repair costs, plus a time amount. Buy
 * handlers spend from the bank, show the refund button and call updateUpgrades, which toggles shop
 * frames and refreshes every registered UpgradePanel. Refund restores the snapshot but keeps the
 * earnings, and Retry also drops them and restarts. All of this state lives in the static
 * UpgradePanel.PlayerToUpgrade and UpgradePanel.Levels.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class CompleteLevel : MonoBehaviour {
	public Text HeadingText;
	public Text ScoreText;
	public Text HullRepairText;
	public Text ArmorRepairText;
	public Text ShieldRepairText;
	public Text TimeAmountText;
	public Text NetText;
	public EventSystem EventSys;
	public Button RefundButton;
	public Button NextLevelButton;
	public Button DefensesButton;
	public Button NewArmorButton;
	public Button ArmorButton;
	public Button NewShieldButton;
	public Button ShieldButton;
	public Button NewSpinigunButton;
	public Button SpinigunButton;
	public Button NewTripleGunButton;
	public Button TripleGunButton;
	public Button NewBeamGunButton;
	public GameObject NewArmorFrame;
	public GameObject NewShieldFrame;
	public GameObject NewSpinigunFrame;
	public GameObject NewTripleGunFrame;
	public GameObject BeamGunPanel;
	public GameObject BeamDamagePanel;
	public GameObject ArmorUpgradesFrame;
	public GameObject ShieldUpgradesFrame;
	public GameObject SpinigunFrame;
	public GameObject TripleGunFrame;
	public GameObject BeamGunFrame;
	public SlidePanel TopSlider;
	public SlidePanel MiddleSlider;
	private IList<UpgradePanel> panels = new List<UpgradePanel>();
	
	/// <summary>
	/// Snapshot taken in Start before earnings are paid; Refund and Retry restore from it, and
	/// Earnings is the net level result that Refund adds back onto startBank.
	/// </summary>
	private int startBank;
	private int Earnings;
	private int startRespawnCost;
	private GunFlags startGunsOwned;
	private GunType startGunType;
	private UpgradeData startUpgs;
	private UpgradeData startLevels;

	// Use this for initialization
	void Start () {
		// first calc the result of the level
		Earnings = UpgradePanel.PlayerToUpgrade.Score;
		startBank = UpgradePanel.PlayerToUpgrade.Bank;
		// A new UpgradeData is built from the live data so that Refund can Copy it back after
		// purchases.
		startUpgs = new UpgradeData(UpgradePanel.PlayerToUpgrade.Upgs);
		startLevels = new UpgradeData(UpgradePanel.Levels);
		startRespawnCost = UpgradePanel.PlayerToUpgrade.RespawnCost;
		startGunsOwned = UpgradePanel.PlayerToUpgrade.GunsOwned;
		startGunType = UpgradePanel.PlayerToUpgrade.GunType;

		ScoreText.text = UpgradePanel.PlayerToUpgrade.ScoreText.text;
		// damage repair
		int damageRepair = Mathf.RoundToInt((UpgradePanel.PlayerToUpgrade.Upgs[Upg.HullStrength] - UpgradePanel.PlayerToUpgrade.Health) * -5);
		HullRepairText.text = damageRepair.ToString();
		Earnings += damageRepair;
		// armor wear repair
		damageRepair = -Mathf.RoundToInt(UpgradePanel.PlayerToUpgrade.ArmorWear);
		ArmorRepairText.text = damageRepair.ToString();
		Earnings += damageRepair;
		// shield wear repair
		damageRepair = -Mathf.RoundToInt(UpgradePanel.PlayerToUpgrade.ShieldWear);
		ShieldRepairText.text = damageRepair.ToString();
		Earnings += damageRepair;
		// faster bonus
		damageRepair = UpgradePanel.PlayerToUpgrade.TimeLeft;
		// Earnings still equal Score only if the three repair amounts summed to zero; together
		// with no respawns the run counts as flawless, and a positive time bonus triples, so 40
		// pays 120.
		if (Earnings == UpgradePanel.PlayerToUpgrade.Score && UpgradePanel.PlayerToUpgrade.Respawns == 0) {
			HeadingText.text = SimpleLocalise.Instance.GetString(StrID.FLAWLESSVICTORY);
			if (damageRepair > 0) {
				damageRepair *= 3; // bonus for flawless
			}
		}
		else {
			HeadingText.text = string.Format(SimpleLocalise.Instance.GetString(StrID.AreaCleared), UpgradePanel.PlayerToUpgrade.Level);
		}
		if (damageRepair > 0) {
			TimeAmountText.text = "+" + damageRepair.ToString();
		}
		else {
			// minus time has a maximum but is decreased by difficulty
			if (damageRepair < (-200 - Mathf.FloorToInt((Menu.Difficulty*300)))) {
				damageRepair = -200 - Mathf.FloorToInt((Menu.Difficulty*300));
			}
			TimeAmountText.text = damageRepair.ToString();
		}
		Earnings += damageRepair;
		
		// sum it all up
		NetText.text = Earnings.ToString();
		// Actually apply the results
		UpgradePanel.PlayerToUpgrade.Score = 0;
		UpgradePanel.PlayerToUpgrade.Bank += Earnings;
		UpgradePanel.PlayerToUpgrade.HealAll();
		updateUpgrades();
	}
	
	/// <summary>
	/// Each UpgradePanel registers here to be refreshed by updateUpgrades and to receive this
	/// controller.
	/// </summary>
	public void RegisterUpgrade(UpgradePanel panel) {
		panels.Add(panel);
		panel.Controller = this;
	}


	/// <summary>
	/// Refund first sets Bank to startBank + Earnings; resetting it to startBank then discards this
	/// level's earnings before the restart.
	/// </summary>
	public void Retry() {
		Refund();
		UpgradePanel.PlayerToUpgrade.Bank = startBank;
		Destroy(gameObject);
		UpgradePanel.PlayerToUpgrade.Restart();
	}

	// Update buy buttons
	private void updateUpgrades() {
		// An owned item hides its purchase frame and shows its button and upgrade frame. For an
		// unowned item, the buy button appears only when Bank covers the price: 2000 here, 20000
		// for the beam gun.
		if (UpgradePanel.PlayerToUpgrade.Upgs[Upg.ArmorStrength] > 0) {
			NewArmorFrame.SetActive(false);
			ArmorButton.gameObject.SetActive(true);
			ArmorUpgradesFrame.SetActive(true);
		}
		else {
			NewArmorFrame.SetActive(true);
			ArmorButton.gameObject.SetActive(false);
			ArmorUpgradesFrame.SetActive(false);
			NewArmorButton.gameObject.SetActive(UpgradePanel.PlayerToUpgrade.Bank >= 2000);
		}
		if (UpgradePanel.PlayerToUpgrade.Upgs[Upg.ShieldStrength] > 0) {
			NewShieldFrame.SetActive(false);
			ShieldButton.gameObject.SetActive(true);
			ShieldUpgradesFrame.SetActive(true);
		}
		else {
			NewShieldFrame.SetActive(true);
			ShieldButton.gameObject.SetActive(false);
			ShieldUpgradesFrame.SetActive(false);
			NewShieldButton.gameObject.SetActive(UpgradePanel.PlayerToUpgrade.Bank >= 2000);
		}
		if ((UpgradePanel.PlayerToUpgrade.GunsOwned & GunFlags.Spinigun) == GunFlags.Spinigun) {
			NewSpinigunFrame.SetActive(false);
			SpinigunButton.gameObject.SetActive(true);
			SpinigunFrame.SetActive(true);
		}
		else {
			NewSpinigunFrame.SetActive(true);
			SpinigunButton.gameObject.SetActive(false);
			SpinigunFrame.SetActive(false);
			NewSpinigunButton.gameObject.SetActive(UpgradePanel.PlayerToUpgrade.Bank >= 2000);
		}
		if ((UpgradePanel.PlayerToUpgrade.GunsOwned & GunFlags.TripleGun) == GunFlags.TripleGun) {
			NewTripleGunFrame.SetActive(false);
			TripleGunButton.gameObject.SetActive(true);
			TripleGunFrame.SetActive(true);
		}
		else {
			NewTripleGunFrame.SetActive(true);
			TripleGunButton.gameObject.SetActive(false);
			TripleGunFrame.SetActive(false);
			NewTripleGunButton.gameObject.SetActive(UpgradePanel.PlayerToUpgrade.Bank >= 2000);
		}
		// While unowned, the beam gun frame shows only once BeamGunUnlocked is set, whatever the
		// bank.
		if ((UpgradePanel.PlayerToUpgrade.GunsOwned & GunFlags.BeamGun) == GunFlags.BeamGun) {
			BeamDamagePanel.SetActive(true);
			BeamGunPanel.SetActive(false);
			BeamGunFrame.SetActive(true);
		}
		else {
			BeamDamagePanel.SetActive(false);
			BeamGunPanel.SetActive(true);
			NewBeamGunButton.gameObject.SetActive(UpgradePanel.PlayerToUpgrade.Bank >= 20000);
			BeamGunFrame.SetActive(UpgradePanel.PlayerToUpgrade.BeamGunUnlocked);
		}

		foreach (UpgradePanel panel in panels) {
			panel.UpdateUI();
		}
		// If the toggles above just hid the selected control, selection moves to DefensesButton
		// and both slide panels hide.
		GameObject selectedObject = EventSys.currentSelectedGameObject;
		if (selectedObject != null && selectedObject.activeInHierarchy == false) {
			DefensesButton.Select();
			MiddleSlider.Hide(false);
			TopSlider.Hide(false);
		}
	}

	public void Refund() {
		// Undoes every purchase made since Start while keeping this level's earnings; gauges are
		// rescaled for the restored strengths before healing.
		UpgradePanel.PlayerToUpgrade.Bank = startBank + Earnings;
		UpgradePanel.PlayerToUpgrade.Upgs.Copy(startUpgs);
		UpgradePanel.PlayerToUpgrade.ScaleHealthGauges();
		UpgradePanel.PlayerToUpgrade.HealAll();
		UpgradePanel.Levels.Copy(startLevels);
		UpgradePanel.PlayerToUpgrade.RespawnCost = startRespawnCost;
		UpgradePanel.PlayerToUpgrade.GunsOwned = startGunsOwned;
		UpgradePanel.PlayerToUpgrade.GunType = startGunType;
		RefundButton.gameObject.SetActive(false);
		TopSlider.SlideTo(-5);
		updateUpgrades();
	}
	/// <summary>
	/// Armor and shield set strength to 10, cost 2000 and add 50 to respawn cost. This method does
	/// not check the bank; updateUpgrades shows the button only when Bank &gt;= 2000.
	/// </summary>
	public void BuyArmor() {
		UpgradePanel.PlayerToUpgrade.Upgs[Upg.ArmorStrength] = 10;
		UpgradePanel.PlayerToUpgrade.Bank -= 2000;
		RefundButton.gameObject.SetActive(true);
		UpgradePanel.PlayerToUpgrade.RespawnCost += 50;
		updateUpgrades();
	}
	public void BuyShield() {
		UpgradePanel.PlayerToUpgrade.Upgs[Upg.ShieldStrength] = 10;
		UpgradePanel.PlayerToUpgrade.Bank -= 2000;
		RefundButton.gameObject.SetActive(true);
		UpgradePanel.PlayerToUpgrade.RespawnCost += 50;
		updateUpgrades();
	}
	/// <summary>
	/// gun is both a GunFlags bit index and a GunType: gun 2 sets flag 1&lt;&lt;2 = 4 and selects
	/// GunType 2. The beam gun costs 20000 and any other gun 2000; respawn cost is unchanged.
	/// </summary>
	public void BuyGun(int gun) {
		UpgradePanel.PlayerToUpgrade.GunsOwned |= (GunFlags)(1 << gun);
		UpgradePanel.PlayerToUpgrade.GunType = (GunType)gun;
		if ((GunType)gun == GunType.BeamGun) {
			UpgradePanel.PlayerToUpgrade.Bank -= 20000;
		}
		else {
			UpgradePanel.PlayerToUpgrade.Bank -= 2000;
		}
		RefundButton.gameObject.SetActive(true);
		updateUpgrades();
	}
	public void SelectGun(int gun) {
		UpgradePanel.PlayerToUpgrade.GunType = (GunType)gun;
	}

	/// <summary>
	/// Cost(type) is read before Levels[type] is incremented; HealAll then fills the new strengths.
	/// </summary>
	public void BuyUpgrade(Upg type) {
		UpgradePanel.PlayerToUpgrade.Upgs[type] = UpgradePanel.PlayerToUpgrade.Upgs[type] + UpgradePanel.Increments[type];
		UpgradePanel.PlayerToUpgrade.Bank -= Mathf.FloorToInt(UpgradePanel.Cost(type));
		RefundButton.gameObject.SetActive(true);
		UpgradePanel.PlayerToUpgrade.RespawnCost += Mathf.FloorToInt(UpgradePanel.RespawnCosts[type]);
		UpgradePanel.Levels[type] = UpgradePanel.Levels[type] + 1;
		UpgradePanel.PlayerToUpgrade.HealAll();
		updateUpgrades();
	}

	public void NextLevel() {
		Destroy(gameObject);
		UpgradePanel.PlayerToUpgrade.NextLevel();
	}
}
