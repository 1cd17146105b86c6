/*
 * Fills a UI ring with copies of its first child, creating one every roundDuration divided by
 * elementsInRing seconds of real time and stepping clockwise around a circle of the given radius.
 * When timer is false, each copy shrinks away and is destroyed after 80% of a round; when timer is
 * true, copies pile up. Disabling stops the spawning and destroys every child except the template.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class SpinnerRing : MonoBehaviour {
	public bool timer;
	public float roundDuration;
	public float radius;
	public int elementsInRing;
	GameObject sourceObject;
	float angle;
	Vector3 pos;

	public GameObject objectToHide;
	void Awake(){
		sourceObject = transform.GetChild(0).gameObject;
		pos = sourceObject.transform.localPosition;
	}
	void OnEnable(){
		sourceObject.SetActive(false);
		angle = 0;
		StartCoroutine("CreateElement");
	}
	void OnDisable(){
		StopCoroutine("CreateElement");
		for(int i = transform.childCount-1; i >= 0; i--){
			if(transform.GetChild(i).gameObject!=sourceObject){
				Destroy(transform.GetChild(i).gameObject);
			}
		}
	}
	public IEnumerator CreateElement(){
		for(;;){
			GameObject newObject = Instantiate(sourceObject);
			newObject.SetActive(true);
			// With 8 elements the step is π/4, so the first copy sits at −45° on the circle and is
			// rotated −45° about z. The angle is never wrapped.
			angle -= 2 * Mathf.PI/elementsInRing;
			newObject.GetComponent<RectTransform>().eulerAngles = new Vector3(0,0,angle*180/Mathf.PI);
			newObject.GetComponent<RectTransform>().SetParent(transform, false);
			newObject.GetComponent<RectTransform>().anchoredPosition = new Vector2(
					pos.x+Mathf.Cos(angle)*radius,
					pos.y+Mathf.Sin(angle)*radius);
			if(!timer){
				StartCoroutine(WaitAndDestroy(roundDuration*0.8f,newObject));
				LeanTween.scale(newObject, Vector3.zero, roundDuration*0.8f);
			}
			float delay = roundDuration/elementsInRing;
			// Waiting in real time keeps the spinner moving even while Time.timeScale is zero.
			yield return new WaitForSecondsRealtime(delay);
		}
	}
	public IEnumerator WaitAndDestroy(float delay, GameObject go){
		yield return new WaitForSecondsRealtime(delay);
		Destroy(go);
	}
}
