/*
 * Drives a collectible letter that twinkles by playing random child particle systems. When a
 * Character or hammer layer object enters its trigger, it raises the persisted letterUnlocked
 * count, flies under the main camera to a slot near the top of the view, fades and destroys
 * itself. Half a second after pickup it asks the letter challenge to show the unlock. Start must
 * run before any pickup, because it fills letterChallenge and word.
 */
using System.Collections;
using System.Collections.Generic;
using CodeStage.AntiCheat.ObscuredTypes;
using UnityEngine;
using UnityEngine.UI;

public class Letter : MonoBehaviour
{
    public ParticleSystem stars;
    private bool taken;
    private LetterChallenge letterChallenge;
    private string word;
    
	void Start ()
    {
        letterChallenge = Camera.main.GetComponent<UIManager>().letterChallenge.GetComponent<LetterChallenge>();
        word = GlobalManager.GetInstance().words[ObscuredPrefs.GetInt("wordUnlocked")];
        StartCoroutine("Blink");
    }

    IEnumerator Blink()
	{

        while (true)
		{
			yield return new WaitForSeconds(0.5f);

			ParticleSystem[] pSystems = GetComponentsInChildren<ParticleSystem>();

			// Integer Range excludes its upper bound, so each pass plays one child system at a
			// valid index.
			pSystems[UnityEngine.Random.Range(0, pSystems.Length)].Play();

		}
    }
    void OnTriggerEnter2D(Collider2D collider)
    {
        // Together with removing the collider, taken keeps a letter from being counted twice.
        if (!taken) {
            if (collider.gameObject.layer == LayerMask.NameToLayer("Character") || collider.gameObject.layer == LayerMask.NameToLayer("hammer"))
            {

                Destroy(GetComponentInChildren<Animator>());
                taken = true;
                Destroy(GetComponent<CircleCollider2D>());
                GlobalManager.sfx.PlaySound("revealCharacter");
                // This increment must come before MoveToWord, which reads the new count to place
                // the letter.
                ObscuredPrefs.SetInt("letterUnlocked", ObscuredPrefs.GetInt("letterUnlocked") + 1);

                MoveToWord();
                foreach (var particleSystem in GetComponentsInChildren<ParticleSystem>())
                {
                    particleSystem.Stop();
                    Destroy(particleSystem);
                }

                stars.gameObject.SetActive(true);

                LeanTween.delayedCall(0.5f,
                    () => { letterChallenge.ShowUnlockLetter(); });

            }
        }
    }

    void MoveToWord()
    {
        transform.SetParent(Camera.main.transform);

        var desiredPosition =
            Camera.main.transform.InverseTransformPoint(Camera.main.ViewportToWorldPoint(new Vector3(0.5f, 0.9f, 10f)));
        // For a 4-letter word, the first pickup gives 1/4 - 0.5 = -0.25 and the fourth gives 0.5,
        // so letters line up left to right.
        var scaleModifier = ((float) ObscuredPrefs.GetInt("letterUnlocked") / (float) word.Length - 0.5f);

        // With an 800-wide rect and a modifier of -0.25, the offset is 800/100 * -0.25 * 0.8 =
        // -1.6 on x.
        var translate = new Vector3(
            letterChallenge.GetComponent<RectTransform>().rect.width / 100 * scaleModifier * 0.8f, 0,0);

        LeanTween
            .moveLocal(gameObject, desiredPosition + translate,
                1f).setEaseInQuad()
            .setOnComplete(() =>
            {
                stars.Stop();
                var emission = stars.emission;
                emission.enabled = false;
                GetComponentInChildren<MeshRenderer>().enabled = false;
               LeanTween.delayedCall(gameObject,1f,
                   () => { Destroy(gameObject); });
            });
        // The 0.1s fade starts at 0.9s, so it ends as the 1s move completes.
        LeanTween
            .color(gameObject, new Color(1, 1, 1, 0),
                0.1f).setDelay(0.9f);
        LeanTween.rotateZ(gameObject, 0, 0.5f).setEaseInQuad();
    }
}
