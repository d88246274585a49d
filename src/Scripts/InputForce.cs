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

	// Update is called once per frame
	void Update () {
		body.AddForce(new Vector3(MoveX.GetValue(), 0, MoveY.GetValue()) * ForceApplied);
	}
}
