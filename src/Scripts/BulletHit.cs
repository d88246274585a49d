using UnityEngine;

public class BulletHit : MonoBehaviour {
	
	public GameObject DeathEffectPrefab;

	void OnCollisionEnter(){
		if (DeathEffectPrefab != null) {
			Instantiate(DeathEffectPrefab, this.transform.position, this.transform.rotation);
		}
		Destroy (gameObject);
	}
}
