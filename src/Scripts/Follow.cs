/*
 * Keeps this object at the offset from Target it had at Start, updated in LateUpdate.
 */
using UnityEngine;

public class Follow : MonoBehaviour {
	public static Transform Target;
	private Vector3 offset;

	// Use this for initialization
	void Start () {
		offset = transform.position - Target.position;
	}

	void LateUpdate () {
		transform.position = Target.position + offset;
	}
}
