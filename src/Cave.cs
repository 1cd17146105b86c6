/*
 * Randomly destroys roughly 30% of caves at start; surviving caves trigger the arrow animation
 * when visible while saved wasInCave is false.
 */
using UnityEngine;
using CodeStage.AntiCheat.ObscuredTypes;

public class Cave : MonoBehaviour {

	void Start () {
		// 30% destroy
		float lottery = Random.value;

		if (lottery < 0.3f) {
			// Destroy (whole object)
			Destroy (gameObject);
		}
	}

	void OnBecameVisible() {

		// trigger arrow
		if (!ObscuredPrefs.GetBool ("wasInCave")) {
			GetComponent<Animator> ().SetTrigger ("arrow");
		}
	}
}
