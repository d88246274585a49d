/*
 * Shows one of the main, pause and settings panels and hides the other two; keeps auto-fire and
 * music volume in static fields for other scripts, and sets fullscreen on Screen directly.
 */
using UnityEngine;

public class Menu : MonoBehaviour {
	public static float Difficulty = 1;
	public static bool AutoFire;
	public static float MusicVolume = 1;
	public GameObject MainPanel;
	public GameObject PausePanel;
	public GameObject SettingsPanel;

	public void ToMain() {
		MainPanel.SetActive(true);
		PausePanel.SetActive(false);
		SettingsPanel.SetActive(false);
	}

	public void ToPause() {
		PausePanel.SetActive(true);
		MainPanel.SetActive(false);
		SettingsPanel.SetActive(false);
	}

	public void SetAutoFire(bool on) { AutoFire = on; }
	public void SetFullScreen(bool on) { Screen.fullScreen = on; }
	public void SetMusicVolume(float volume) { MusicVolume = volume; }
}
