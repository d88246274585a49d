/*
 * Destroys itself with an optional explosion on any collision, near the ground, or above a
 * positive ceiling.
 */
using UnityEngine;

public class Crasher : MonoBehaviour {
	public GameObject ExplodePrefab;
	public float ceiling = 10;
	private float crashHeight;

	void Start() {
		// Half the world height plus 0.1: a 2-unit-tall object crashes once its centre reaches y
		// 1.1.
		crashHeight = transform.lossyScale.y/2 + 0.1f;
	}

	// Update is called once per frame
	void Update () {
		var pos = transform.position;
		if (pos.y <= crashHeight || (ceiling > 0 && pos.y > ceiling)) {
			if (ExplodePrefab != null) {
				Instantiate(ExplodePrefab, transform.position, transform.rotation);
			}
			Destroy(gameObject);
		}
	}

	void OnCollisionEnter(Collision collision) {
		if (ExplodePrefab != null) {
			Instantiate(ExplodePrefab, transform.position, transform.rotation);
		}
		Destroy(gameObject);
	}
}
