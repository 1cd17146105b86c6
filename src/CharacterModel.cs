using UnityEngine;

/// <summary>
/// Holds references to the rig parts that Character takes over in its Start.
/// </summary>
public class CharacterModel : MonoBehaviour {

	public GameObject armLeft;
	public GameObject armRight;
	public GameObject handle;
	public GameObject axe;

	// Use this for initialization
	void Start () {
	}
	
	// Update is called once per frame
	void Update () {
	}
}
