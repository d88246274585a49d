using UnityEngine;

// C# forbids a method named as its class, so the FlashMat message is received here
public abstract class FlashMatReceiver : MonoBehaviour {
	public void FlashMat(Color color) {
		Flash(color);
	}

	protected abstract void Flash(Color color);
}
