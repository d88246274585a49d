/*
 * Moves the RectTransform's anchored x from where it was at SlideTo to the target over SlideTime
 * seconds; Lerp clamps at 1, so it lands exactly on the target and then stops updating.
 */
using UnityEngine;

public class SlidePanel : MonoBehaviour {
	public float SlideTime = 0.25f;
	private RectTransform rect;
	private float startX;
	private float targetX;
	private float startTime;

	void Awake () {
		rect = GetComponent<RectTransform>();
		startX = targetX = rect.anchoredPosition.x;
	}

	// Update is called once per frame
	void Update () {
		Vector2 position = rect.anchoredPosition;
		if (position.x != targetX) {
			position.x = Mathf.Lerp(startX, targetX, (Time.time - startTime) / SlideTime);
			rect.anchoredPosition = position;
		}
	}

	public void SlideTo(int x) {
		startX = rect.anchoredPosition.x;
		targetX = x;
		startTime = Time.time;
	}

	public void Hide(bool hidden) {
		gameObject.SetActive(!hidden);
	}
}
