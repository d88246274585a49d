/*
 * Pulses a UI Text's scale and colour, then destroys its game object 1.8 seconds after Start.
 */
using UnityEngine;
using UnityEngine.UI;

public class AreaTitle : MonoBehaviour {
	private float startTime;
	private Text text;
	// Use this for initialization
	void Start () {
		startTime = Time.time;
		text = GetComponent<Text>();
	}
	
	// Update is called once per frame
	void Update () {
		float elapsed = Time.time - startTime;
		if (elapsed >= 1.8f) {
			Destroy(gameObject);
			return;
		}
		// Rises to 0.9 and falls back once over the 1.8 seconds, so the scale below peaks at 1.0.
		float size = Mathf.PingPong(elapsed, 0.9f);
		Color c = new Color(Mathf.PingPong(elapsed*2, 1),
			Mathf.PingPong(elapsed*3, 1), Mathf.PingPong(elapsed*5, 1), 
			size+0.5f);
		text.color = c;
		transform.localScale = new Vector3(size + 0.1f, size + 0.1f, size + 0.1f);
	}
}
