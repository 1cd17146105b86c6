using UnityEngine;

/// <summary>
/// Both callbacks are empty; the class adds no behaviour of its own.
/// </summary>
public class StartFlag : MonoBehaviour {
	// Use this for initialization
	void Start () {
		
	}
	
	// Update is called once per frame
	void Update () {
		
	}
}
