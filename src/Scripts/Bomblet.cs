/*
 * Makes a falling bomb that flashes red about three times a second, then spawns an explosion and
 * removes itself on a collision or once it drops to a height of 0.2 or lower.
 */
using UnityEngine;

public class Bomblet : MonoBehaviour {
	public GameObject ExplodePrefab;
	private float startTime;
	private float lastFlashTime;
	private Collider collide;
	// Use this for initialization
	void Start () {
		lastFlashTime = startTime = Time.time;
		collide = GetComponent<Collider>();
	}
	
	// Update is called once per frame
	void Update () {
		float now = Time.time;
		// A collider that starts disabled is switched on 0.1 seconds after spawning, so the
		// bomblet cannot collide during its first frames.
		if (!collide.enabled && now - startTime > 0.1f) {
			collide.enabled = true;
		}
		if (transform.position.y <= 0.2f) {
			if (ExplodePrefab != null) {
				Instantiate(ExplodePrefab, transform.position, transform.rotation);
			}
			Destroy(gameObject);
			return;
		}
		if (now - lastFlashTime > 0.3333f) {
			BroadcastMessage("FlashMat", Color.red);
			lastFlashTime = now;
		}
	}

	void OnCollisionEnter(Collision collision) {
		if (ExplodePrefab != null) {
			Instantiate(ExplodePrefab, transform.position, transform.rotation);
		}
		Destroy(gameObject);
	}
}
