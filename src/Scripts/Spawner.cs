/*
 * Spawns Prefab under the shared Parent while the shared Active flag is set, the shared Target is
 * within Range on the horizontal plane, and Interval times IntervalMultipler has passed since the
 * last spawn or Start.
 */
using UnityEngine;

public class Spawner : MonoBehaviour {
	public static Transform Target;
	public static Transform Parent;
	public static bool Active;
	public static float IntervalMultipler = 1;
	public GameObject Prefab;
	public float Interval = 2;
	public float Range = 20;
	private float lastSpawnTime;

	// Use this for initialization
	void Start () {
		lastSpawnTime = Time.time;
	}

	// Update is called once per frame
	void Update () {
		float now = Time.time;
		Vector3 r = Target.position - transform.position;
		if (Active && now - lastSpawnTime >= Interval * IntervalMultipler && r.x*r.x + r.z*r.z <= Range*Range) {
			Instantiate(Prefab, transform.position, transform.rotation, Parent);
			lastSpawnTime = now;
		}
	}
}
