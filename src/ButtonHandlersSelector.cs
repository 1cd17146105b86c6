/*
 * Handlers for a menu scene. On start the optional fader plays FadeOut. Back plays FadeIn and
 * loads GamePlayScene 0.2 s later, and button presses and releases play sounds through
 * GlobalManager.sfx.
 */
using System;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class ButtonHandlersSelector : MonoBehaviour
{
    public GameObject fader;
    static Action sj;

    void Start()
    {
        if (fader)
        {
            fader.SetActive(true);
            fader.GetComponent<Animator>().Play("FadeOut");
        }
    }

    public void OnBack()
    {
        Debug.Log("BAKC pressed");
        // With no fader assigned, the fade is skipped but the scene still loads.
        if (fader)
        {
            fader.SetActive(true);
            fader.GetComponent<Animator>().Play("FadeIn");
        }
        // The delay gives the fade-in time to show before the scene switch. The call is tied to
        // this gameObject.
        LeanTween.delayedCall(gameObject, 0.2f, () =>
        {
            SceneManager.LoadScene("GamePlayScene");
        });
    }

    public void OnButtonDown()
    {
        GlobalManager.sfx.PlaySound("buttonDown");
    }

    public void OnButtonUp()
    {
        GlobalManager.sfx.PlaySound("buttonUp");
    }

    public void OnRoulette()
    {
    }

    public void OnBuy()
    {
    }
}
