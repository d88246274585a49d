/*
 * Each frame, this tints the object's Image green while the chosen joystick button is held, and
 * gray otherwise.
 */
using UnityEngine;
using UnityEngine.UI;

public class ButtonLight : MonoBehaviour {

	public int ButtonNumber = 0;
	string buttonName;
	Image image;

	// Use this for initialization
	void Start () {
		buttonName = "button " + ButtonNumber.ToString();
		image = GetComponent<Image>();
	}
	
	// Update is called once per frame
	void Update () {
		string joystick = "joystick ";
		// A StickNumber of 0 gives a name like "joystick button 3"; a StickNumber of 2 gives
		// "joystick 2 button 3".
		if (UserControl.StickNumber != 0) {
			joystick += UserControl.StickNumber.ToString() + " ";
		}

		if (Input.GetKey (joystick + buttonName)) {
			image.color = Color.green;
		}
		else {
			image.color = Color.gray;
		}
	
	
	}
}
