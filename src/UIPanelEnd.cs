/*
 * Lays out the active notification objects in a vertical column centred on y zero, parked off to
 * the side at local x 2500, then slides them in one at a time with LeanTween and later slides them
 * back out. Both coroutines walk the notifications array through the shared notifIndex field, so
 * each public method resets it before starting its routine.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class UIPanelEnd : MonoBehaviour
{
    public GameObject[] notifications;

    /// <summary>
    /// Position in notifications reached by whichever routine is running.
    /// </summary>
    private int notifIndex = 0;
    private int activeNotifIndex = 0;
    /// <summary>
    /// Vertical spacing between stacked notifications, in local units.
    /// </summary>
    private float distBetweenNotif = 480.0f;

    public GameObject notifNewBall;
    public GameObject notifRateUs;
    public GameObject notifRewardedAd;

    void Start()
    {
        
    }

    public void ShowNotifications()
    {
        activeNotifIndex = 0;
        int activeNotifs = 0;
        for(int i = 0; i < notifications.Length; i++)
        {
            GameObject notif = notifications[i];
            if (notif.activeSelf)
            {
                activeNotifs += 1;
            }
        }
        for(int i = 0; i < notifications.Length; i++)
        {
            GameObject notif = notifications[i];
            if (notif.activeSelf)
            {
                // With three active notifications, y is -480*(3-1)/2 + 480*k, giving -480, 0 and
                // 480.
                notif.transform.localPosition = new Vector3(2500.0f, -distBetweenNotif * (activeNotifs - 1) / 2.0f + distBetweenNotif * activeNotifIndex, 0.0f);
                activeNotifIndex += 1;
            }
        }

        notifIndex = 0;
        activeNotifIndex = 0;
        // Started by name so HideNotifications can stop it with StopCoroutine by the same name.
        StartCoroutine("ShowNotificationsRoutine");
    }

    IEnumerator ShowNotificationsRoutine()
    {
        while(notifIndex < notifications.Length)
        {
            GameObject notif = notifications[notifIndex];

            if (notif.activeSelf)
            {
                LeanTween.moveLocalX(notif, 0.0f, 0.4f).setEaseOutBack();

                activeNotifIndex += 1;
            }

            notifIndex += 1;
            // The wait follows every entry, inactive ones included, so each skipped notification
            // still adds a 0.15 s gap.
            yield return new WaitForSeconds(0.15f);
        }
    }


    public void HideNotifications()
    {
        // Both routines step the same index, so the show routine must not run on.
        StopCoroutine("ShowNotificationsRoutine");
        notifIndex = 0;
        activeNotifIndex = 0;
        StartCoroutine("HideNotificationsRoutine");
    }

    IEnumerator HideNotificationsRoutine()
    {
        while(notifIndex < notifications.Length)
        {
            GameObject notif = notifications[notifIndex];

            if (notif.activeSelf)
            {
                LeanTween.moveLocalX(notif, 2500.0f, 0.2f).setEaseInQuad();

                activeNotifIndex += 1;
            }

            notifIndex += 1;
            // Shorter gap and duration than the show routine, so hiding finishes faster.
            yield return new WaitForSeconds(0.05f);
        }
    }
}
