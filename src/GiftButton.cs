/*
 * Switches the gift button between a small waiting icon and an available icon, enabling its Button
 * and EventTrigger only while a gift can be claimed.
 */
using UnityEngine;
using UnityEngine.UI;

public class GiftButton : MonoBehaviour {

	public Text timeText;
	public GameObject iconGiftSmall;
	public GameObject iconGiftAvailable;

	public void SetGiftAvailable(bool giftAvailable)
	{
		iconGiftSmall.SetActive(!giftAvailable);
		iconGiftAvailable.SetActive(giftAvailable);
		GetComponent<Button>().enabled = giftAvailable;
		GetComponent<UnityEngine.EventSystems.EventTrigger>().enabled = giftAvailable;
		// The first child Text is hidden in both states.
		GetComponentInChildren<Text>().gameObject.SetActive(false);
	}
}
