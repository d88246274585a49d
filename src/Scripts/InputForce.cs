using UnityEngine;

public class InputForce : MonoBehaviour {
	public UserControl MoveX;
	public UserControl MoveY;
	public float ForceApplied;
	private Rigidbody body;

	// Use this for initialization
	void Start () {
		body = GetComponent<Rigidbody>();
	}

	// FixedUpdate is called once per physics step
	void FixedUpdate () {
		// Input X pushes along world x and input Y along z, with no vertical force.
		body.AddForce(new Vector3(MoveX.GetValue(), 0, MoveY.GetValue()) * ForceApplied);
	}
}
