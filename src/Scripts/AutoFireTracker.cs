using UnityEngine;
using UnityEngine.UI;

public class AutoFireTracker : MonoBehaviour {
	private Toggle autoFireToggle;

	// Use this for initialization
	void Start () {
		autoFireToggle = GetComponent<Toggle>();
	}
	
	// Update is called once per frame
	void Update () {
		if (autoFireToggle.isOn != Menu.AutoFire) {
			autoFireToggle.isOn = Menu.AutoFire;
		}
	}
}
