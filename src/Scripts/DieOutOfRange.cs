using UnityEngine;

public class DieOutOfRange : MonoBehaviour {
	public static Transform Target;
	public float Range;
	private float rangeSq;

	// Use this for initialization
	void Start () {
		rangeSq = Range*Range;
	}
	
	// Update is called once per frame
	void Update () {
		Vector3 r = Target.position - transform.position;
		if (r.x*r.x + r.z*r.z > rangeSq) {
			Destroy(gameObject);
		}
	}
}
