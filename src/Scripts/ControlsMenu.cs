/*
 * Edits the player's input bindings. Dropdowns pick the joystick, a named preset, and the
 * UserControl being edited. UpdateControls redraws the key lists, the ignore-negative toggle and
 * four axis rows from that control, with the updating flag blocking re-entry. Any binding edit
 * switches the preset dropdown to the custom index just past the named presets.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class ControlsMenu : MonoBehaviour {
	public PlayerScript Player;
	/// <summary>
	/// Static, so the chosen joystick name outlives this menu; InitControls matches it to restore
	/// StickNumber.
	/// </summary>
	public static string StickName = string.Empty;
	public GameObject GetKeyPrefab;

	/// <summary>
	/// Starts at presetNames.Length, the custom index, so the first PresetChanged within range
	/// always loads.
	/// </summary>
	private int currentPreset = 3;
	private string[] presetNames = new string[] {
		"Default", "XBox360", "PS4"
	};
	
	private simpleCallback keyPressCallback;
	private GameObject savedSelection;
	private Dropdown controllerDropdown;
	private Dropdown presetDropdown;
	private Dropdown controlDropdown;
	private Dropdown[] axisDropdowns = new Dropdown[4];
	private Toggle[] invertToggles = new Toggle[4];
	private Toggle ignoreNegToggle;
	private GameObject addPosButton;
	private GameObject removePosButton;
	private GameObject addNegButton;
	private GameObject removeNegButton;
	private Text posText;
	private Text negText;
	private UserControl control;
	private bool updating;

	// Use this for initialization
	void Start () {
		controllerDropdown = transform.Find("ControllerDropdown").GetComponent<Dropdown>();
		presetDropdown = transform.Find("PresetDropdown").GetComponent<Dropdown>();
		controlDropdown = transform.Find("ControlPanel/ControlDropdown").GetComponent<Dropdown>();
		control = Player.GetControl(controlDropdown.value);
		ignoreNegToggle = transform.Find("ControlPanel/IgnoreNegToggle").GetComponent<Toggle>();
		posText = transform.Find("ControlPanel/PosKeysText").GetComponent<Text>();
		addPosButton = posText.transform.Find("AddPosKeyButton").gameObject;
		removePosButton = posText.transform.Find("RemovePosKeyButton").gameObject;
		negText = transform.Find("ControlPanel/NegKeysText").GetComponent<Text>();
		addNegButton = negText.transform.Find("AddNegKeyButton").gameObject;
		removeNegButton = negText.transform.Find("RemoveNegKeyButton").gameObject;
		for (int i = 0; i < 4; i++) {
			axisDropdowns[i] = transform.Find("ControlPanel/Axis" + i + "Dropdown").GetComponent<Dropdown>();
			invertToggles[i] = transform.Find("ControlPanel/Axis" + i + "InvertToggle").GetComponent<Toggle>();
		}
	}
	
	// Update is called once per frame
	void Update () {
		// Runs once GetKeyUI clears Waiting after GetKey. Escape skips the callback, but the
		// selection is restored and the callback cleared either way.
		if (keyPressCallback != null && !GetKeyUI.Waiting) {
			if (GetKeyUI.Key != KeyCode.Escape) {
				keyPressCallback();
				UpdateControls();
			}
			EventSystem.current.SetSelectedGameObject(savedSelection);
			keyPressCallback = null;
		}
	}

	public void InitControls() {
		// Index 0 is the None/Any/All entry, and empty joystick names take no index. With names
		// "", "Pad A" and "Pad B", and StickName "Pad B", StickNumber becomes 2; the first match
		// wins, and with no match it stays 0.
		int i = 1;
		System.Collections.Generic.List<string> options = new System.Collections.Generic.List<string>();
		string[] stickNames = Input.GetJoystickNames();
		options.Add("None/Any/All");
		UserControl.StickNumber = 0;
		for (var ix = 0; ix < stickNames.Length; ix++) {
			if (!string.IsNullOrEmpty(stickNames[ix])) {
				if (UserControl.StickNumber == 0 && stickNames[ix] == StickName) {
					UserControl.StickNumber = i;
				}
				options.Add(stickNames[ix]);
				i++;
			}
		}
		controllerDropdown.ClearOptions();
		controllerDropdown.AddOptions(options);
		controllerDropdown.value = UserControl.StickNumber;
		UpdateControls();
	}

	public void StickChanged(int value) {
		UserControl.StickNumber = value;
		StickName = controllerDropdown.options[value].text;
	}

	/// <summary>
	/// Out-of-range values mean custom: nothing loads and currentPreset parks at the custom index.
	/// Reselecting the current preset does nothing.
	/// </summary>
	public void PresetChanged(int value) {
		if (value < presetNames.Length) {
			if (currentPreset != value) {
				currentPreset = value;
				Player.FetchControls(presetNames[value]);
				InitControls();
			}
		} else {
			currentPreset = presetNames.Length;
		}
	}

	/// <summary>
	/// Setting i to 0 ends the loop after this pass; an unknown name leaves the preset as it is.
	/// </summary>
	public void PresetLoaded(string name) {
		for (int i = presetNames.Length - 1; i >= 0; i--) {
			if (presetNames[i] == name) {
				if (currentPreset != i) {
					presetDropdown.value = currentPreset = i;
				}
				i = 0;
			}
		}
	}

	public void PlayerLoaded () {
		// Customized, make it so that the preset is "custom"
		presetDropdown.value = currentPreset = presetNames.Length;
	}

	public void IgnoreNegChanged(bool value) {
		if (control.IgnoreNegative != value) {
			PlayerLoaded();
		}
		// Stores the new value and hides the negative key list while negatives are ignored.
		negText.gameObject.SetActive(!(control.IgnoreNegative = value));
	}

	/// <summary>
	/// The dropdown gives the axis number and the toggle gives its sign, so axis 3 inverted is
	/// stored as -3. A value of 0 deletes the row, a row at or past NumAxes is appended, and any
	/// other row is replaced.
	/// </summary>
	public void AxisChanged(int axisIndex) {
		bool anyChanged = false;
		int axisVal = axisDropdowns[axisIndex].value;
		if (invertToggles[axisIndex].isOn) {
			axisVal = -axisVal;
		}
		if (axisVal == 0) {
			anyChanged = control.DeleteAxisAt(axisIndex);
		}
		else if (control.NumAxes <= axisIndex) {
			anyChanged = control.AddAxis(axisVal);
		}
		else {
			anyChanged = control.ChangeAxisAt(axisIndex, axisVal);
		}
		// While updating is set, the change is not treated as a user edit and the preset stays as
		// it is.
		if (anyChanged && !updating) {
			PlayerLoaded();
		}
		UpdateControls();
	}

	public void UpdateControls() {
		if (updating) {
			return;
		}
		updating = true; // mutex
		
		string names = string.Empty;
		control = Player.GetControl(controlDropdown.value);
		GameObject negObj = negText.gameObject;
		bool ignoreNeg = control.IgnoreNegative;
		ignoreNegToggle.isOn = ignoreNeg;
		negObj.SetActive(!ignoreNeg);
		addPosButton.SetActive(control.NumPosKeys < 4);
		removePosButton.SetActive(control.NumPosKeys > 0);
		addNegButton.SetActive(control.NumNegKeys < 4);
		removeNegButton.SetActive(control.NumNegKeys > 0);

		// positive keys
		if (control.NumPosKeys == 0) {
			posText.text = SimpleLocalise.Instance.GetString(StrID.None);
		}
		else {
			for (var i = 0; i < control.NumPosKeys; i++) {
				names += control.GetPosKeyAt(i).ToString();
				if (i != control.NumPosKeys - 1) {
					names += ", ";
				}
			}
			posText.text = names;
		}

		// negative keys
		if (control.NumNegKeys == 0) {
			negText.text = SimpleLocalise.Instance.GetString(StrID.None);
		}
		else {
			names = string.Empty;
			for (var i = 0; i < control.NumNegKeys; i++) {
				names += control.GetNegKeyAt(i).ToString();
				if (i != control.NumNegKeys - 1) {
					names += ", ";
				}
			}
			negText.text = names;
		}

		// axes
		{
			// Rows below NumAxes show the stored axis, with its sign on the toggle. Row NumAxes is
			// a blank slot for adding, and later rows are hidden; with 2 axes, rows 0-1 are
			// filled, row 2 is blank and row 3 is hidden.
			int[] axes = control.GetAxes();
			for (var i = 0; i < 4; i++) {
				if (control.NumAxes == i) {
					invertToggles[i].gameObject.SetActive(false);
					invertToggles[i].isOn = false;
					axisDropdowns[i].gameObject.SetActive(true);
					axisDropdowns[i].value = 0;
				}
				else if (control.NumAxes < i) {
					axisDropdowns[i].gameObject.SetActive(false);
					invertToggles[i].gameObject.SetActive(false);
				}
				else {
					invertToggles[i].gameObject.SetActive(true);
					invertToggles[i].isOn = axes[i] < 0;
					axisDropdowns[i].gameObject.SetActive(true);
					axisDropdowns[i].value = Mathf.RoundToInt(Mathf.Abs(axes[i]));
				}
			}
			updating = false;
		}
	}

	// called when rebinding
	private void GetKey(simpleCallback callback) {
		// Clears the UI selection while capturing and spawns the capture prefab under this menu;
		// Update later restores savedSelection.
		var eventSys = EventSystem.current;
		GetKeyUI.Waiting = true;
		savedSelection = eventSys.currentSelectedGameObject;
		eventSys.SetSelectedGameObject(null);
		Instantiate(GetKeyPrefab, transform);
		keyPressCallback = callback;
	}

	public void AddPosKey() {
		GetKey(AddPosKeyCallback);
	}
	
	/// <summary>
	/// Each callback applies the captured key, and removal deletes the key that was pressed. The
	/// preset is marked custom only if the control reports a change.
	/// </summary>
	private void AddPosKeyCallback() {
		keyPressCallback = null;
		if (control.AddPosKey(GetKeyUI.Key)) {
			PlayerLoaded();
		}
	}
	
	public void RemovePosKey() {
		GetKey(RemovePosKeyCallback);
	}
	
	private void RemovePosKeyCallback() {
		keyPressCallback = null;
		if (control.DeletePosKey(GetKeyUI.Key)) {
			PlayerLoaded();
		}
	}
	
	public void AddNegKey() {
		GetKey(AddNegKeyCallback);
	}
	
	private void AddNegKeyCallback() {
		keyPressCallback = null;
		if (control.AddNegKey(GetKeyUI.Key)) {
			PlayerLoaded();
		}
	}
	
	public void RemoveNegKey() {
		GetKey(RemoveNegKeyCallback);
	}
	
	private void RemoveNegKeyCallback() {
		keyPressCallback = null;
		if (control.DeleteNegKey(GetKeyUI.Key)) {
			PlayerLoaded();
		}
	}
}
