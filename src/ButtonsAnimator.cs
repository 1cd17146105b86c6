/*
 * Animates a panel's children in when it is enabled and out when HidePanel is called. Button
 * children rise from 270 units below, one after another, and stay disabled until they arrive. Text
 * children slide in from far to the left. HidePanel reverses this and deactivates the panel once
 * the tweens end.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class ButtonsAnimator : MonoBehaviour
{
    Vector3[] defPos;

    void OnEnable()
    {
        // Start positions are recorded only on the first enable, so later enables return children
        // to the same places even if a tween was cut short.
        if (defPos == null)
        {
            defPos = new Vector3[transform.childCount];
            for (int i = 0; i < transform.childCount; i++)
            {
                Transform child = transform.GetChild(i);
                defPos[i] = child.position;
            }
        }

        for (int i = 0; i < transform.childCount; i++)
        {
            Transform tr = transform.GetChild(i);
            if (tr.GetComponent<Button>() != null)
            {
                tr.GetComponent<Button>().enabled = false;
                tr.position = defPos[i] + Vector3.down * 270;
                // Each child starts 0.1 s after the previous one; index 3 starts at 0.3 s and
                // lands at 0.5 s. Each tr is a separate loop variable, so every callback enables
                // its own button.
                LeanTween.move(tr.gameObject, defPos[i], 0.2f).setEaseOutQuad().setDelay(0.1f * i).setOnComplete(() =>
                {
                    tr.GetComponent<Button>().enabled = true;
                });
                tr.GetComponent<Button>().enabled = false;
            }
            else
            {
                tr.gameObject.SetActive(true);
                if (tr.GetComponent<Text>() != null)
                {
                    // The text is pushed five screen widths to the left and then tweened to local
                    // x 0. That is where it ends up, whatever its first local x was.
                    tr.position += Vector3.left * Screen.width * 5;
                    LeanTween.moveLocalX(tr.gameObject, 0, 0.2f).setEaseInOutQuad();
                }
            }
        }
    }

    public void HidePanel()
    {
        for (int i = 0; i < transform.childCount; i++)
        {
            Transform tr = transform.GetChild(i);
            // GetComponentInChildren also finds a Button on the child itself, so this covers both
            // direct and nested buttons.
            if (tr.GetComponentInChildren<Button>() != null)
            {
                LeanTween.cancel(tr.gameObject);
                LeanTween.move(tr.gameObject, defPos[i] + Vector3.down * 270, 0.2f).setEaseOutQuad();
                tr.GetComponentInChildren<Button>().enabled = false;
            }
            else if (tr.GetComponent<Text>() != null)
            {
                // Text slides out to the right, to local x at five screen widths.
                LeanTween.moveLocalX(tr.gameObject, Screen.width * 5, 0.2f).setEaseInOutQuad();
            }
        }
        // Hide waits 0.2 s, the length of the exit tweens, before deactivating the panel.
        StartCoroutine("Hide");
    }

    IEnumerator Hide()
    {
        yield return new WaitForSeconds(0.2f);
        gameObject.SetActive(false);
    }

	void Update ()
    {
	}
}
