/*
 * Plays the gift's appear animation each time this object is enabled. Each HitGift spawns a
 * decorative gem that arcs away from the gift, then flies to the top-right of the view and adds
 * five to the stored gem count.
 */
using UnityEngine;
using UnityEngine.UI;
using CodeStage.AntiCheat.ObscuredTypes;

public class GiftScene : MonoBehaviour {

	public Camera cam;
	public GameObject gemsText;
	public GameObject gift;
	public int availableGems;
	public UIManager uimanager;

	void Start () 
	{
		GlobalManager.sfx.PlaySound("0hammerHit");
	}
	void OnEnable()
	{
		gift.GetComponent<Animator>().SetTrigger("appear");
	}

	public void HitGift()
	{
		gift.GetComponent<Animator>().SetTrigger("hit");

		GameObject gem = Instantiate(Resources.Load("Gem")) as GameObject;
		// The gem goes on the gift layer and loses its Gem component, so it cannot raise HitGem.
		gem.layer = LayerMask.NameToLayer("gift");
		gem.transform.GetChild(0).gameObject.layer = LayerMask.NameToLayer("gift");
		Destroy(gem.GetComponent<Gem>());
		gem.transform.parent = this.transform;
		gem.transform.position = gift.transform.position;
		LeanTween.rotate(gem, new Vector3(Random.Range(-180, 180), Random.Range(-180, 180), Random.Range(-180, 180)), .5f);
		// LTSpline treats the first and last points as control points, so the gem travels from the
		// gift to the random middle point.
		LTSpline spline = new LTSpline(new Vector3[4] {new Vector3(0, -25, 0), gem.transform.position, new Vector3(Random.Range(-1f,1f), -1.5f, Random.Range(-3.4f,-5)), new Vector3(0, -25,-4)});
		LeanTween.moveSpline(gem, spline, .5f).setOnComplete(()=>{
			GlobalManager.sfx.PlaySound("gemCollected");
			// Viewport point (.95, .97) is near the top-right corner, and z of 10 sets the depth
			// from the camera.
			LeanTween.move(gem, cam.ViewportToWorldPoint(new Vector3(.95f, .97f, 10)), 1f).setEaseInQuad().setOnComplete(()=>{
				Destroy(gem);
				// The count is saved only when the gem arrives, so a stored 12 becomes 17 at that
				// moment.
				ObscuredPrefs.SetInt("gems", ObscuredPrefs.GetInt("gems")+5);
				gemsText.GetComponent<Animator>().SetTrigger("shake");
				gemsText.GetComponent<Text>().text = "" + ObscuredPrefs.GetInt("gems");
				GlobalManager.sfx.PlaySound("gemDisappear");
			});
			LeanTween.scale(gem, Vector3.one*.2f, 1);
		});
	}	
}
