using UnityEngine;

public class EngineToggle : MonoBehaviour {
	public UserControl Axis;
	public float Side = 1;
	private Light engineLight;

	// Use this for initialization
	void Start () {
		engineLight = GetComponent<Light>();
	}

	// Update is called once per frame
	void Update () {
		engineLight.enabled = Axis.GetValue() * Side > 0;
	}
}
