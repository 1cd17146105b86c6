using UnityEngine;

/// <summary>
/// The hammer's handle; Character turns it toward the hammer every frame and stretches it.
/// </summary>
public class Handle : MonoBehaviour {
	public Transform tip;

	public void Expand(float length) {
		tip.localPosition = new Vector3(0, 0, length);
	}
}
