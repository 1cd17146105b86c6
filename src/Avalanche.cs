/*
 * Raises the static Hit event on any trigger contact. While enabled, it checks once a second
 * whether the level's character is more than 3 units above it and not dead. On the first such
 * check it adds one to achievement 6 and stops checking.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine;

public class Avalanche : MonoBehaviour
{
    public delegate void HitHandler(Collider2D collider, GameObject avalanche);
    public static event HitHandler Hit;

    void OnEnable()
    {
        StartCoroutine("CheckIfCharSurvived");
    }

    void OnDisable()
    {
        StopCoroutine("CheckIfCharSurvived");
    }

    IEnumerator CheckIfCharSurvived()
    {
        while (true)
        {
            yield return new WaitForSeconds(1f);

            Character Ch = Camera.main.GetComponent<LevelManager>().character;
            // Example: with the avalanche at y 10 and the body at y 14, 14 - 3 = 11 > 10, so the
            // avalanche counts as avoided.
            if (Ch.body.transform.position.y - 3 > transform.position.y && Ch.state != State.Dead)
            {
                Achievements.ReportAchievement(6, CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.GetInt("ach6") + 1);
                // The routine was started by its string name, so it is stopped the same way.
                StopCoroutine("CheckIfCharSurvived");
            }
        }
    }

    void OnTriggerEnter2D(Collider2D collider)
    {
        // Hit is static, so every subscriber hears contacts from all avalanches, along with which
        // avalanche was touched.
        Hit(collider, gameObject);
    }
}
