/*
 * Once enabled, waits a random 0 to 3 seconds and then keeps reactivating the shine particle
 * object every 1.4 to 5 seconds, chosen at random.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Shine : MonoBehaviour {
	public ParticleSystem shine;
	void OnEnable(){
		StartCoroutine("Shining");
	}
	IEnumerator Shining() {
        yield return new WaitForSeconds(Random.Range(0f,3f));
		for(;;){
			shine.gameObject.SetActive(true);
			yield return new WaitForSeconds(Random.Range(1.4f,5));
		}
	}
}
