using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A question with yes and no buttons; UIManager wires the buttons for each question it asks.
/// </summary>
public class Popup : MonoBehaviour {
	public Text text;
	public Button buttonYes;
	public Button buttonNo;
}
