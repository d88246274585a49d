/*
 * Returns from the settings screen to the pause menu while the game is paused, or to the main menu
 * otherwise, and keeps the button label naming whichever menu it will open, including after a
 * language change.
 */
using UnityEngine;
using UnityEngine.UI;

public class SettingsExit : MonoBehaviour, ILocalised
{
    public Menu menu;
    private Text text;

    private void Start()
    {
        (text = (transform.Find("Text").GetComponent<Text>())).text = SimpleLocalise.Instance.Register(this, StrID.BackToMainMenu);
        GetComponent<Button>().onClick.AddListener(OnClick);
    }

    public void OnClick()
    {
        if (PlayerScript.Paused)
            menu.ToPause();
        else
            menu.ToMain();
    }

    public void OnBecameVisible()
    {
        if (PlayerScript.Paused)
            text.text = SimpleLocalise.Instance.GetString(StrID.BackToPauseMenu);
        else
            text.text = SimpleLocalise.Instance.GetString(StrID.BackToMainMenu);
    }
    public void LocaleChanged(string newText)
    {
        // Registration supplies the main-menu label, so while paused the pause-menu string is
        // fetched instead of using newText.
        if (PlayerScript.Paused)
            text.text = SimpleLocalise.Instance.GetString(StrID.BackToPauseMenu);
        else
            text.text = newText;
    }
    private void OnDestroy()
    {
        SimpleLocalise.Instance.Deregister(this);
    }
}
