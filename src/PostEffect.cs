using UnityEngine;

/// <summary>
/// The camera's fade effect: 0 shows the scene, 1 hides it.
/// </summary>
public class PostEffect : MonoBehaviour {
	public float intensity;
}
