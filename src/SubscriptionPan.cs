/*
 * Holds only a public UI Text reference and has no behavior.
 */
using UnityEngine;
using UnityEngine.UI;

public class SubscriptionPan : MonoBehaviour {
    public Text buttonText;
}
