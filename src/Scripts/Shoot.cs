/*
 * Fires bullets from this barrel while the shared Fire control reads positive or auto-fire is on,
 * at most RateOfFire shots a second, each moving at Speed with mass set to Damage and destroyed
 * after Lifetime; at 4 shots a second they come every 0.25 s.
 */
using UnityEngine;

public class Shoot : MonoBehaviour {
	public static UserControl Fire;
	public GameObject BulletPrefab;
	public float Speed = 20;
	public float RateOfFire = 1;
	public float Damage = 1;
	public float Lifetime = 1;
	private float nextShotTime;

	public void SetRateOfFire(float shotsPerSecond) { RateOfFire = shotsPerSecond; }
	public void SetDamage(float damage) { Damage = damage; }
	public void SetLifetime(float seconds) { Lifetime = seconds; }

	// Update is called once per frame
	void Update () {
		float now = Time.time;
		if ((Fire.GetValue() > 0 || Menu.AutoFire) && now >= nextShotTime) {
			GameObject bullet = Instantiate(BulletPrefab, transform.position, transform.rotation);
			Rigidbody body = bullet.GetComponent<Rigidbody>();
			body.velocity = transform.forward * Speed;
			// Destructible takes the mass as the hit
			body.mass = Damage;
			Destroy(bullet, Lifetime);
			nextShotTime = now + 1 / RateOfFire;
		}
	}
}
