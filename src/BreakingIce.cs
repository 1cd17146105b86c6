/*
 * Ice is broken in two calls. Shake plays the break animation if an Animator exists and marks the
 * ice broken. Destroy then lets the child pieces fall with random gravity and removes the whole
 * object three seconds later.
 */
using System;
using UnityEngine;

public class BreakingIce : MonoBehaviour
{
    public delegate void BreakHandler(GameObject go);
    public static event BreakHandler Break;
    public bool broken = false;

    public void Shake()
    {
        if (GetComponent<Animator>())
        {
            Animator anim = GetComponent<Animator>();
            anim.SetTrigger("break");
        }
        broken = true;
    }

    public void Destroy()
    {
        LeanTween.cancel(gameObject);
        // The Animator is removed before physics is enabled so animation no longer sets the
        // pieces' transforms.
        Destroy(GetComponent<Animator>());

        for (int i = 0; i < transform.childCount; i++)
        {
            Rigidbody2D rb = transform.GetChild(i).GetComponent<Rigidbody2D>();
            rb.isKinematic = false;
            // Each piece gets its own gravity between 0.3 and 1.2, so the pieces drift apart as
            // they fall.
            rb.gravityScale = UnityEngine.Random.Range(0.3f, 1.2f);
        }
        LeanTween.delayedCall(gameObject, 3, () =>
        {
            Destroy(gameObject);
        });
    }

    void OnDestroy()
    {
        // Cancelling here drops the pending delayed destroy if the object is removed some other
        // way first.
        LeanTween.cancel(gameObject);
    }
}
