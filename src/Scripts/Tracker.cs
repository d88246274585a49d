using UnityEngine;

public class Tracker : MonoBehaviour {
	public static Transform Target;
	public float Speed = 3;

	// Update is called once per frame
	void Update () {
		transform.position = Vector3.MoveTowards(transform.position, Target.position, Speed * Time.deltaTime);
	}
}
