/*
 * On any collision, spawns the optional death effect at this pose and destroys itself.
 */
using UnityEngine;

public class BulletHit : MonoBehaviour {
	
	public GameObject DeathEffectPrefab;

	void OnCollisionEnter(){
		if (DeathEffectPrefab != null) {
			Instantiate(DeathEffectPrefab, transform.position, transform.rotation);
		}
		Destroy (gameObject);
	}
}
