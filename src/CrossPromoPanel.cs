/*
 * On start, fills the panel from the next square entry held by the shared delegate, or hides the
 * panel when there is none. The button forwards that entry to the GPC manager when clicked. A
 * coroutine prepares the video from the entry's URL, then shows its texture on a RawImage and
 * plays the picture and sound together.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.UI;
using UnityEngine.Video;

public class CrossPromoPanel : MonoBehaviour {
    public Button squareGroup;
    public Text squareTitle;
    public Text squareAppName;
    public Text squareButton;
    public VideoPlayer squareVideo;
    public GameObject squareExclamation;

    private void Start() {
        CrossPromoDelegate cpDelegate = GlobalManager.GetInstance().cpDelegate;
        ShowSquareVideo(cpDelegate.GetSquareVideoInfo());
    }

    private void ShowSquareVideo(GPCPlacement.SquareInfos squareInfos) {
        // With no entry, the whole panel is deactivated, so no listener or coroutine starts.
        if (squareInfos == null) {
            gameObject.SetActive(false);
            return;
        }

        Debug.Log("showing square video");

        squareTitle.text = squareInfos.title;
        squareAppName.text = squareInfos.app_name;
        squareButton.text = squareInfos.button;
        squareExclamation.SetActive(squareInfos.exclamation);
        // The lambda captures this entry, so a click always reports the entry shown here.
        this.squareGroup.onClick.AddListener(() => {
            GlobalManager.GetInstance().GetComponentInChildren<GPCManager>().HandleVideoClick(squareInfos);
        });

        StartCoroutine(PlayVideo(squareInfos));
    }

    IEnumerator PlayVideo(GPCPlacement.SquareInfos squareInfos) {
        RawImage image = squareVideo.GetComponent<RawImage>();
        AudioSource audioSource = squareVideo.GetComponent<AudioSource>();

        // Track 0 is sent to the AudioSource on the video object before preparing.
        squareVideo.EnableAudioTrack(0, true);
        squareVideo.SetTargetAudioSource(0, audioSource);
        squareVideo.url = squareInfos.video_url;
        squareVideo.Prepare();

        // Waits one frame at a time; the null test also ends the wait if the player is destroyed
        // meanwhile.
        while (squareVideo != null && !squareVideo.isPrepared) {
            yield return null;
        }

        if (squareVideo == null) {
            yield break;
        }

        image.texture = squareVideo.texture;
        // White leaves the video texture drawn without tint.
        image.color = Color.white;
        squareVideo.Play();
        audioSource.Play();
    }
}
