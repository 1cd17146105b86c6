/*
 * Switches the main camera's LevelManager into or out of the cave environment, so the main camera
 * must carry a LevelManager.
 */
using UnityEngine;

public class CaveEffect : MonoBehaviour {

	public void SwitchToCaveEnvironment() {
		Camera.main.GetComponent<LevelManager> ().SwitchCaveEnvironment (true);
	}

	public void SwitchFromCaveEnvironment() {
		Camera.main.GetComponent<LevelManager> ().SwitchCaveEnvironment (false);
	}
}
