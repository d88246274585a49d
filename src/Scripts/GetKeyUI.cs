using System;
using UnityEngine;
using UnityEngine.UI;

public class GetKeyUI : MonoBehaviour {
	public static bool Waiting;
	public static KeyCode Key;
	private Text text;
	private bool released;

	// Use this for initialization
	void Start () {
		text = GetComponent<Text>();
		text.text = SimpleLocalise.Instance.GetString(StrID.ReleaseKeys);
	}

	// Update is called once per frame
	void Update () {
		if (!released) {
			if (Input.anyKey) {
				return;
			}
			released = true;
			text.text = SimpleLocalise.Instance.GetString(StrID.PressKey);
		}
		// the next key pressed is the answer; Escape cancels
		foreach (KeyCode code in Enum.GetValues(typeof(KeyCode))) {
			if (Input.GetKeyDown(code)) {
				Key = code;
				Waiting = false;
				Destroy(gameObject);
				return;
			}
		}
	}
}
