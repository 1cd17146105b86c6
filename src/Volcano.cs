/*
 * Once the volcano first becomes visible to a camera, sets the Animator "ejection" trigger every
 * ejectionDelay seconds; EjectionStart enables and plays the fire particles and the audio.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Volcano : MonoBehaviour
{
    public ParticleSystem fire;
    public float ejectionDelay;

    private bool activated = false;

    void Start()
    {
        
    }

    IEnumerator EjectionRoutine()
    {
        // The loop has no exit, so triggers keep firing after the object leaves view.
        while(true)
        {
            GetComponent<Animator>().SetTrigger("ejection");

            yield return new WaitForSeconds(ejectionDelay);
        }
    }

    public void EjectionStart()
    {
        fire.gameObject.SetActive(true);
        fire.Play();
        GetComponent<AudioSource>().Play();
    }

    void OnBecameVisible()
    {
        // Stops later visibility events from starting a second loop.
        if (!activated)
        {
            StartCoroutine("EjectionRoutine");
            activated = true;
        }
    }
}
