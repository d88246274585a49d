/*
 * Tints the renderer's material with a flash color, then puts back the color read in Awake after
 * FlashTime seconds.
 */
using UnityEngine;

public class FlashMat : FlashMatReceiver {
	public float FlashTime = 0.1f;
	private Material material;
	private Color normalColor;

	void Awake () {
		material = GetComponent<Renderer>().material;
		normalColor = material.color;
	}

	protected override void Flash(Color color) {
		material.color = color;
		Invoke("Restore", FlashTime);
	}

	void Restore () {
		material.color = normalColor;
	}
}
