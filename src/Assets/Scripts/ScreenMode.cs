/*
 * Keeps a UI toggle's checked state matching the window's fullscreen mode, checking every frame.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class ScreenMode : MonoBehaviour
{
    private Toggle toggle;
    private bool fullscreen = true;

    private void Start()
    {
        toggle = GetComponent<Toggle>();
        SetToggle();
    }
    private void Update()
    {
        // The cached flag means the toggle is only written when the mode actually changes.
        if (fullscreen != Screen.fullScreen) SetToggle();
    }
    private void SetToggle()
    {
        fullscreen = Screen.fullScreen;
        toggle.isOn = fullscreen;
    }
}
