using UnityEngine;
using CodeStage.AntiCheat.ObscuredTypes;

public class Camp : MonoBehaviour {


	// Use this for initialization
	void Start () {

		// destroy camps for level mode
		if (ObscuredPrefs.GetBool ("levelMode") && ObscuredPrefs.GetInt("level") > 1) {
			// Only level mode past level one removes camps; level one keeps them.
			Destroy(gameObject);
		}

	}
	
	// Update is called once per frame
	void Update () {
	}
}
