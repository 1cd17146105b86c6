/*
 * BreakCage plays a hit sound and starts a coroutine that fires cage, panda and baby animator
 * triggers in timed steps.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;

public class PandaCage : MonoBehaviour {
    public Animator cage;
    public Animator panda;
    public Animator baby;
	public void BreakCage(){
		StartCoroutine("BreakCageRoutine");
		GlobalManager.sfx.PlaySound ("cageHit");
	}

	private IEnumerator BreakCageRoutine(){
		cage.SetTrigger ("break");
		panda.SetTrigger ("jump");
		baby.StopPlayback ();
		// The baby jumps one second after the break, and both celebrate half a second later.
		yield return new WaitForSeconds (1.0f);
		baby.SetTrigger ("jump");
		yield return new WaitForSeconds (.5f);
		baby.SetTrigger ("celebrate");
		panda.SetTrigger ("celebrate");
	}

}
