/*
 * Controls a gift button that unlocks only after a delay since the last claimed gift. OnEnable
 * reads the stored claim time and claim count from ObscuredPrefs and works out the time left. If
 * time is left, it greys out the button and starts a coroutine that updates a countdown every
 * second. Otherwise it enables the button and triggers a shake animation. OnGiftMessage saves a
 * new claim, which later checks read back.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using CodeStage.AntiCheat.ObscuredTypes;
using UnityEngine;
using UnityEngine.UI;

public class GiftManager : MonoBehaviour {

	public GameObject buttonGift;
	/// <summary>
	/// Delay in minutes before each gift, indexed by gifts claimed so far; every entry is 480, or
	/// eight hours.
	/// </summary>
	static int[] minutesBetweenGifts = new[] { 60*8, 60*8, 60*8, 60*8, 60*8, 60*8, 60*8, 60*8, 60*8};
	DateTime lastGiftTime;
	int giftAmount;


	public void OnEnable()
	{
		lastGiftTime = DateTime.FromFileTime(ObscuredPrefs.GetLong("lastGiftTime"));
		// Claim counts past the end of the table use its last entry, e.g. a count of 12 uses index
		// 8.
		int nextGiftIndex = Mathf.Min(ObscuredPrefs.GetInt("giftsCount"), minutesBetweenGifts.Length-1);
		int giftDelayMin = minutesBetweenGifts.Length > nextGiftIndex ? minutesBetweenGifts[nextGiftIndex] : minutesBetweenGifts[minutesBetweenGifts.Length-1];
		// Zero or negative means the delay has passed; e.g. a claim made 9 hours ago gives minus
		// one hour.
		TimeSpan timespan = lastGiftTime + TimeSpan.FromMinutes(giftDelayMin) - DateTime.Now;
		buttonGift.GetComponent<ButtonAvailSwitcher> ().Activate (timespan.TotalSeconds <= 0);

		if (timespan.TotalSeconds > 0) { // ... show delayed timer in button
			// Splitting at the first dot drops fractional seconds, e.g. 07:59:59.1234567 shows as
			// 07:59:59.
			buttonGift.GetComponentInChildren<Text>().text = timespan.ToString().Split('.')[0];
			buttonGift.transform.GetChild(0).GetComponent<Image>().color = new Color(1,1,1,0.5F);
			buttonGift.GetComponent<Button>().interactable = false;
			StartCoroutine("TickTimeTillGift");
		}
		else { // just normal button image
			buttonGift.transform.GetChild(0).GetComponent<Image>().color = Color.white;
			buttonGift.GetComponentInChildren<Text>().text = string.Empty;
			buttonGift.GetComponent<Button>().interactable = true;

			GetComponent<LevelManager>().buttonChooseChar.GetComponent<Animator>().enabled = false;
			LeanTween.cancel(GetComponent<LevelManager>().buttonChooseChar);
			LeanTween.delayedCall(buttonGift, 1, () => buttonGift.GetComponent<Animator>().SetTrigger("shake"));
		}

	}



	IEnumerator TickTimeTillGift()
	{
		yield return new WaitForSeconds(1);
		Text text = buttonGift.GetComponentInChildren<Text>();

		text.enabled = false;
		text.enabled = true;

		while (true) {
			int nextGiftIndex = Mathf.Min(ObscuredPrefs.GetInt("giftsCount"), minutesBetweenGifts.Length-1);
			int giftDelayMin = minutesBetweenGifts[nextGiftIndex];
			TimeSpan timespan = lastGiftTime + TimeSpan.FromMinutes(giftDelayMin) - DateTime.Now;
			text.text = timespan.ToString().Split('.')[0];
			// The one-second threshold unlocks the button on the tick whose display would
			// otherwise reach 00:00:00.
			if (timespan.TotalSeconds <= 1) {
				buttonGift.GetComponent<ButtonAvailSwitcher>().Activate(true);
				buttonGift.GetComponentInChildren<Text>().text = string.Empty;
				buttonGift.GetComponent<Button>().interactable = true;
				buttonGift.transform.GetChild(0).GetComponent<Image>().color = Color.white;
				StopCoroutine("TickTimeTillGift");
			}

			yield return new WaitForSeconds(1);
		}
	}


	
	void OnGiftMessage()
	{
		lastGiftTime = DateTime.Now;
		// Stored as a Windows file time so OnEnable and ScheduleNotification can rebuild it with
		// DateTime.FromFileTime.
		ObscuredPrefs.SetLong("lastGiftTime", lastGiftTime.ToFileTime());
		ObscuredPrefs.SetInt("giftsCount", ObscuredPrefs.GetInt("giftsCount") + 1);
	}


	public static void ScheduleNotification()
	{

		int nextGiftIndex = Mathf.Min(ObscuredPrefs.GetInt("giftsCount"), minutesBetweenGifts.Length-1);
		int giftDelayMin = minutesBetweenGifts[nextGiftIndex];
		var lastGiftTime = DateTime.FromFileTime(ObscuredPrefs.GetLong("lastGiftTime")).AddMinutes(giftDelayMin);

		if (lastGiftTime > DateTime.Now) {
		}
	}
}
