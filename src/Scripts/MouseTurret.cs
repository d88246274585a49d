using UnityEngine;

public class MouseTurret : MonoBehaviour {
	public UserControl TurretX;
	public UserControl TurretY;
	private float rate;
	private float angle;

	// degrees a second, sent by PlayerScript
	public void SetRate(float degreesPerSecond) {
		rate = degreesPerSecond;
	}

	// Update is called once per frame
	void Update () {
		float x = TurretX.GetValue();
		float z = TurretY.GetValue();
		if (x == 0 && z == 0) {
			return;
		}
		angle = Mathf.MoveTowardsAngle(angle, Mathf.Atan2(x, z) * Mathf.Rad2Deg, rate * Time.deltaTime);
		transform.rotation = Quaternion.Euler(0, angle, 0);
	}
}
