/*
 * Gives a tile health that bullets with a Rigidbody reduce by their mass. It flashes red while it
 * survives; on death it spawns an optional effect, sends TileKilled upward and destroys itself.
 */
using UnityEngine;

public class Destructible : MonoBehaviour {
	public float Health = 1;
	public GameObject DeathEffectPrefab;

	private Rigidbody otherBody;

	void OnCollisionEnter(Collision collision) {
		otherBody = collision.gameObject.GetComponent<Rigidbody>();
		if (collision.gameObject.tag == "Bullet" && otherBody != null) {
			Hit();
		}
	}

	void Hit() {
		//	already dead, waiting to go
		if (Health <= 0)
			return;
		// Health 1 hit by mass 0.4 leaves 0.6, then 0.2, and the third hit reaches -0.2 and kills.
		if ((Health -= otherBody.mass) > 0) {
			BroadcastMessage("FlashMat", Color.red);
			return;
		}
		if (DeathEffectPrefab != null) {
			Instantiate(DeathEffectPrefab, transform.position, transform.rotation);
		}
		SendMessageUpwards("TileKilled", transform.position, SendMessageOptions.DontRequireReceiver);
		Destroy(gameObject);
	}

	/// <summary>
	/// Also fires on each physics step that a bullet trigger stays inside.
	/// </summary>
	void OnTriggerStay(Collider collider) {
		otherBody = collider.gameObject.GetComponent<Rigidbody>();
		if (collider.gameObject.tag == "Bullet" && otherBody != null) {
			Hit();
		}
	}
}
