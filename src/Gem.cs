/*
 * Gem raises the static HitGem event with its own object when a collider on the Character or
 * hammer layer enters its trigger.
 */
using UnityEngine;
using UnityEngine.UI;
using CodeStage.AntiCheat.ObscuredTypes;

public class Gem : MonoBehaviour {
	public delegate void HitGemHandler(GameObject go);
	public static event HitGemHandler HitGem;

	void OnTriggerEnter2D(Collider2D collider) {
		if (collider.gameObject.layer == LayerMask.NameToLayer("Character") || collider.gameObject.layer == LayerMask.NameToLayer("hammer")) {
			HitGem(gameObject);
		}
	}
}
