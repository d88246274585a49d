/*
 * Applies Damage once to the first Player-tagged collider entering the trigger, then destroys
 * itself.
 */
using UnityEngine;

public class DamageField : MonoBehaviour {

	public float Damage = 1;

	void OnTriggerEnter(Collider c) {
		if (c.gameObject.tag == "Player") {
			c.gameObject.GetComponent<PlayerScript>().Damage(Damage);
			Damage = 0;
			Destroy(gameObject);
		}
	}
}
