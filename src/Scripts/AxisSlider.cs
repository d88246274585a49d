using UnityEngine;
using UnityEngine.UI;

public class AxisSlider : MonoBehaviour {
	public Text AxisName;
	private Slider slider;
	// Use this for initialization
	void Start () {
		slider = GetComponent<Slider>();
	}
	
	// Update is called once per frame
	void Update () {
		if (slider.interactable) {
			slider.interactable = false;
		}
		slider.value = Input.GetAxis("Joy" + UserControl.StickNumber + AxisName.text);
	}
}
