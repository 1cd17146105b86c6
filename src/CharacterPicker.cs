/*
 * Builds a 3D carousel of character models for each entry of totalChars and lets the player spin
 * the active wheel by touch or mouse. Update snaps the wheel to a slot so that the frontmost model
 * becomes the selection. Which characters are unlocked lives in one saved digit string, read and
 * written by the static helpers at the bottom. The gem, roulette, rewarded-video and purchase
 * paths each end in makeCharacterAvailable and a ShowCharacter reveal. SelectCharacter decides
 * which buttons and progress bar appear, and Update calls it whenever a nearer model reaches the
 * front. Global character indexes run through the wheels in order, so wheel 1 starts at
 * totalChars[0].
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Analytics;
using UnityEngine.UI;
using UnityEngine.EventSystems;

using CodeStage.AntiCheat.ObscuredTypes;

using Facebook.Unity;

using GameAnalyticsSDK;

/// <summary>
/// Other scripts reach this component through GlobalManager.characterPicker, which Start sets.
/// </summary>
public class CharacterPicker : MonoBehaviour
{
    /// <summary>
    /// Character count of each wheel: 12 on the first and 7 on the second. Its length sets the
    /// number of wheels, and its running sums give each wheel's first global index, so wheel 1
    /// begins at 12.
    /// </summary>
    public static int[] totalChars = {12, 7};
    public GameObject buttonChoose;

    public GameObject buttonBack;
    public GameObject buttonUnlockChar;
    public GameObject buttonRVChar;
    public GameObject buttonRoulette;
    public GameObject buttonRewardedAd;

    public Button buttonNext;
    public Button buttonPrev;

    public GameObject progressBar;
    public Text achText;

    public Text wheelTitle;

    public GameObject menu;

    public Text coinText;

    public GameObject busyPanel;

    public string[] wheelsTitles;

    private GameObject spinnerRing;

    /// <summary>
    /// True while UnlockRandomRoutine runs; it blocks drag input, wheel changes and the
    /// snap-to-nearest step in Update, and hides the choose and unlock buttons in SelectCharacter.
    /// </summary>
    private bool isRoulette = false;

    /// <summary>
    /// Per-frame factor on wheelSpeed, set to 0.9 in Start, so a flick loses 10% of its speed each
    /// frame.
    /// </summary>
    private float dragCoef;

    /// <summary>
    /// Index into wheels of the wheel being shown; only that wheel turns, and only its slot in
    /// selectedCharacter changes.
    /// </summary>
    private int activeWheel;
    private GameObject[] wheels;
    /// <summary>
    /// Selected model per wheel, kept while the player is on another wheel so that going back
    /// restores it.
    /// </summary>
    private GameObject[] selectedCharacter;


    private Vector3 prevMousePos;

    /// <summary>
    /// Degrees subtracted from the active wheel's y angle each frame, set by dragging or by the
    /// snap logic in Update.
    /// </summary>
    private float wheelSpeed = 0.0f;
    /// <summary>
    /// All models in global index order, so IndexOf on a model gives the index used in the saved
    /// unlock string.
    /// </summary>
    private List<GameObject> characters;

    private float scaleUnselected = 1.0f;
    private float scaleSelected = 1.3f;

    private float distBetweenWheels = 4.1f;
    /// <summary>
    /// Global indexes of first-wheel characters that are unlocked by watching three rewarded videos
    /// instead of paying gems when config_RVUsers is set.
    /// </summary>
    private int[] RVChars = {4,6,8};

    private void Awake()
    {
        // Only the array is made here; its entries stay null until Start, which OnEnable checks
        // for because it runs before Start on first activation.
        wheels = new GameObject[totalChars.Length];
        coinText.text = "" + ObscuredPrefs.GetInt("gems");

        // Achievement 5 progress is the count of unlocked first-wheel characters minus one; with
        // the default unlock string only index 0 is unlocked, which gives 0.
        Achievements.ReportAchievement(5, AvailableCharsNumber() - 1);

        ObscuredPrefs.SetBool("animateCharButton", false);
    }

    private void Start()
    {
        GlobalManager.characterPicker = this;
        Camera.main.transparencySortMode = TransparencySortMode.Orthographic;

        // Dims and disables both video buttons when no rewarded video is ready at start;
        // OnRVAvailable can enable them again later.
        if (!MoPubAndroid.HasRewardedVideo("YOUR_MOPUB_REWARDED_AD_UNIT_ID")) {
            OnRVAvailable(false);
        }

        characters = new List<GameObject>();
        selectedCharacter = new GameObject[totalChars.Length];

        int currentCharacter = ObscuredPrefs.GetInt("currentCharacter");
        for (int j = 0; j < wheels.Length; j++)
        {
            wheels[j] = new GameObject();

            // Wheel 0 has radius 2 and wheel 1 radius 1; i is the global index of the wheel's
            // first model.
            float wheelSize = 2f;
            float offset = Mathf.PI / 2;

            int i = 0;
            if (j == 1)
            {
                i = totalChars[0];
                wheelSize = 1f;
            }
            if (j == 2)
            {
                i = totalChars[0] + totalChars[1];
            }

            // Places totalChars[j] models evenly around the circle starting at -90°, where cos and
            // sin give (0, -r) in x,z, the lowest-z spot that Update treats as the selection
            // point. For 12 models the step is 30°, and the 0.02 margin keeps rounding in the
            // float sum from adding a thirteenth step.
            for (float t = -offset; t < Mathf.PI * 2 - offset - 0.02f; t += Mathf.PI * 2 / totalChars[j])
            {
                // The prefab name uses the global index, so model i in characters matches
                // character i in the unlock string.
                var go = (GameObject)Instantiate(Resources.Load("CharModel" + i));

                // Sound and animation are switched off on these display copies; SelectCharacter
                // turns the Animator back on only for the selected model.
                foreach (var s in go.GetComponents<AudioSource>())
                {
                    Destroy(s);
                }

                go.GetComponent<Animator>().enabled = false;
                go.GetComponent<Animator>().speed = 0;
    
                characters.Add(go);

                go.transform.position = new Vector3(Mathf.Cos(t) * wheelSize, 0, Mathf.Sin(t) * wheelSize);

                go.transform.parent = wheels[j].transform;

                go.transform.localScale = new Vector3(scaleUnselected, scaleUnselected, scaleUnselected);
                // Turns each model by -t degrees, in step with its angle on the circle.
                go.transform.localEulerAngles = -Vector3.up * t * 180 / Mathf.PI;

                // Locked models are shown darkened, and ShowCharacter brightens them again on
                // unlock.
                if (!IsCharacterAvailable(i))
                {

                    HideCharacter(go);
                }
                    
                    go.GetComponent<CharacterModel>().axe.SetActive(false);
                    go.GetComponent<CharacterModel>().handle.SetActive(false);
                   

                i++;
            }
            // Wheels sit 4.1 units apart along x under this object, which is the distance the
            // camera moves in OnNext and OnPrev.
            wheels[j].transform.parent = transform;
            wheels[j].transform.localPosition += Vector3.right * distBetweenWheels * j;

            // The default selection is each wheel's first model: index 0 for wheel 0 and
            // totalChars[0] for wheel 1.
            selectedCharacter[j] = characters[0];
            if (j > 0)
            {
                selectedCharacter[j] = characters[totalChars[j-1]];
            }
        }

        // The wheel holding the saved character becomes active; with 12 on the first wheel, a
        // saved index of 14 gives wheel 1.
        activeWheel = 0;
        if (currentCharacter >= totalChars[0]) activeWheel++;
        if (currentCharacter >= totalChars[0] + totalChars[1]) activeWheel++;

        // Prev is disabled on the first wheel and Next on the last.
        if (activeWheel == 0)
        {
            buttonPrev.interactable = false;
        }
        else if (activeWheel == wheels.Length - 1)
        {
            buttonNext.interactable = false;
        }

        SelectCharacter(characters[currentCharacter]);

        Camera.main.transform.position += Vector3.right * (wheels[activeWheel].transform.position.x - Camera.main.transform.position.x);

        wheelTitle.text = wheelsTitles[activeWheel];

        // charNum is the index within the wheel; for 14 it is 14 - 12 = 2.
        int charNum = currentCharacter;
        if (activeWheel > 0)
        {
            charNum -= totalChars[0];
        }
        if (activeWheel > 1)
        {
            charNum -= totalChars[1];
        }

        // Turning the wheel by charNum slots (2 × 360/7 ≈ 102.9° in that example) moves the model
        // at angle -90° + charNum steps back to -90°, the front spot.
        wheels[activeWheel].transform.Rotate(new Vector3(0, Mathf.PI * 2 / totalChars[activeWheel] * 180 / Mathf.PI * (charNum), 0));

        dragCoef = 0.9f;

        // The label shows the gem amount that the rewarded-video button grants.
        buttonRewardedAd.GetComponentInChildren<Text>().text = "+" + GlobalManager.gemsReward;
    }

    /// <summary>
    /// Sets both video buttons' interactivity and fades every child image and text to half alpha
    /// when no video is available, or back to full alpha when one is.
    /// </summary>
    public void OnRVAvailable(bool avail)
    {
        buttonRVChar.GetComponent<Button>().interactable = avail;
        buttonRewardedAd.GetComponent<Button>().interactable = avail;
        float alpha = avail ?  1f :  0.5f;
        foreach (var im in buttonRVChar.GetComponentsInChildren<Image>())
        {
            im.color = new Color(im.color.r, im.color.g, im.color.b, alpha);
        }

        foreach (var im in buttonRVChar.GetComponentsInChildren<Text>())
        {
            im.color = new Color(im.color.r, im.color.g, im.color.b, alpha);
        }

        foreach (var im in buttonRewardedAd.GetComponentsInChildren<Image>())
        {
            im.color = new Color(im.color.r, im.color.g, im.color.b, alpha);
        }

        foreach (var im in buttonRewardedAd.GetComponentsInChildren<Text>())
        {
            im.color = new Color(im.color.r, im.color.g, im.color.b, alpha);
        }
    }

    /// <summary>
    /// Updates the gem count and enables the roulette button from 200 gems and the unlock button
    /// from 400, the amounts UnlockRandomRoutine and BuyForGems take. Below its price each button
    /// is faded to half alpha; with 300 gems, roulette is active and unlock is faded.
    /// </summary>
    public void RefreshGems()
    {
        coinText.text = "" + ObscuredPrefs.GetInt("gems");
        float alpha = ObscuredPrefs.GetInt("gems") < 200 ? 0.5f : 1f;
        foreach (var im in buttonRoulette.GetComponentsInChildren<Image>())
        {
            im.color = new Color(im.color.r, im.color.g, im.color.b, alpha);
        }

        foreach (var im in buttonRoulette.GetComponentsInChildren<Text>())
        {
            im.color = new Color(im.color.r, im.color.g, im.color.b, alpha);
        }

        buttonRoulette.GetComponent<Button>().interactable = ObscuredPrefs.GetInt("gems") >= 200;

        alpha = ObscuredPrefs.GetInt("gems") < 400 ? 0.5f : 1f;
        foreach (var im in buttonUnlockChar.GetComponentsInChildren<Image>())
        {
            im.color = new Color(im.color.r, im.color.g, im.color.b, alpha);
        }

        foreach (var im in buttonUnlockChar.GetComponentsInChildren<Text>())
        {
            im.color = new Color(im.color.r, im.color.g, im.color.b, alpha);
        }

        buttonUnlockChar.GetComponent<Button>().interactable = ObscuredPrefs.GetInt("gems") >= 400;
    }

    /// <summary>
    /// Darkens every renderer with a _Color property to 20%. In Unity, reading m.material gives
    /// that renderer its own material instance, so other models sharing the material are not
    /// darkened.
    /// </summary>
    private void HideCharacter(GameObject character)
    {
        foreach (var m in character.GetComponentsInChildren<MeshRenderer>())
        {
            if (m.material.HasProperty("_Color")) m.material.color *= 0.2f;
        }
    }

    /// <summary>
    /// Tweens each color to five times its current value over 1.2 s, which undoes HideCharacter's
    /// 0.2 factor (0.2 × 5 = 1), then plays the reveal sound.
    /// </summary>
    private void ShowCharacter(GameObject character)
    {
        foreach (var m in character.GetComponentsInChildren<MeshRenderer>())
        {
            if (m.material.HasProperty("_Color")) LeanTween.color(m.gameObject, m.material.color * 5f, 1.2f);
        }

        GlobalManager.sfx.PlaySound("revealCharacter");
    }

    /// <summary>
    /// Makes go the active wheel's selection and rebuilds the buttons for it. The old selection is
    /// scaled back, its animation frozen and a click played only when it differs from go. Calling
    /// it again with the current model, as OnNext and OnPrev do, therefore only refreshes the UI.
    /// </summary>
    private void SelectCharacter(GameObject go)
    {
        if (selectedCharacter[activeWheel] && selectedCharacter[activeWheel] != go)
        {
            LeanTween.cancel(selectedCharacter[activeWheel]);
			LeanTween.scale(selectedCharacter[activeWheel], new Vector3(scaleUnselected, scaleUnselected, scaleUnselected), 0.3f).setEase(LeanTweenType.easeOutQuint);

            GlobalManager.sfx.PlaySound("click");
            selectedCharacter[activeWheel].GetComponent<Animator>().speed = 0;
        }

        selectedCharacter[activeWheel] = go;

        selectedCharacter[activeWheel].GetComponent<Animator>().enabled = true;
        selectedCharacter[activeWheel].GetComponent<Animator>().speed = 1;

        // buyCharIndex holds the global index that OnBuyCharacter sends to the purchaser.
        ObscuredPrefs.SetInt("buyCharIndex", characters.IndexOf(selectedCharacter[activeWheel]));

        // Cancelling first stops a shrink tween still running on the same model from fighting the
        // grow tween.
        LeanTween.cancel(selectedCharacter[activeWheel]);
		LeanTween.scale(go, new Vector3(scaleSelected, scaleSelected, scaleSelected), 0.4f).setEase(LeanTweenType.easeOutQuint);

		int index = characters.IndexOf(selectedCharacter[activeWheel]);

        //check if character purchase button should be visible
        bool charAvailable = ObscuredPrefs.GetBool("config_RVUsers") && Array.IndexOf(RVChars, index) > -1;

        // charAvailable is true when the model is one of RVChars and video unlocks are configured.
        // A locked first-wheel model then shows either the gem unlock button or the video button,
        // never both, and neither during the roulette.
        buttonUnlockChar.SetActive(!IsCharacterAvailable(index) && !isRoulette && activeWheel == 0 && !charAvailable);
		buttonRVChar.SetActive(!IsCharacterAvailable(index) && !isRoulette && activeWheel == 0 && charAvailable);

        if (buttonRVChar.activeSelf)
        {
            // The label counts this character's watched videos toward the three that
            // RVCharVideoWatched needs, for example 1/3.
            buttonRVChar.GetComponentInChildren<Text>().text = "" + ObscuredPrefs.GetInt("RVCharVideosWatched" + index) + "/3";
        }

        buttonChoose.SetActive(IsCharacterAvailable(index) && !isRoulette);

        int RVcharsCount = ObscuredPrefs.GetBool("config_RVUsers") ? RVChars.Length : 0;
        
		// The roulette stays offered on wheel 0 while fewer than totalChars[0] minus the video
		// characters are unlocked; with config_RVUsers set, that means fewer than 9 of 12. This
		// leaves at least one locked non-video index for UnlockRandomRoutine to draw.
		buttonRoulette.SetActive(activeWheel == 0 && AvailableCharsNumber() < totalChars[0] - RVcharsCount);

        CalculateAchievementProgress(index);
    }

    /// <summary>
    /// Shows the progress bar only for locked second-wheel models. The achievement index is the
    /// position within wheel 1, so global 14 maps to achievement 2. The bar's width is the full
    /// width times progress / goal: 3 of 10 on a 200-wide bar gives 60.
    /// </summary>
    private void CalculateAchievementProgress(int charIndex)
    {
		progressBar.SetActive(!IsCharacterAvailable(charIndex) && activeWheel == 1);
        if (progressBar.activeSelf)
        {
            int achIndex = charIndex - totalChars[0];
            int progress = ObscuredPrefs.GetInt("ach" + achIndex);
            int goal = Achievements.achievementsGoals[achIndex];
            RectTransform bar = progressBar.transform.GetChild(0).GetComponent<RectTransform>();
            bar.sizeDelta = new Vector2(progressBar.GetComponent<RectTransform>().sizeDelta.x * progress / goal, bar.sizeDelta.y);
            progressBar.GetComponentInChildren<Text>().text = "" + progress + "/" + goal;

            achText.text = Achievements.achievementDesc[achIndex];
        }
    }

    private void Update()
    {
        // Skipped entirely while busyPanel is up during a purchase, so the wheel neither turns nor
        // snaps.
        if (busyPanel.activeSelf)
        {
            return;
        }
        if (!isRoulette)
        {
            if (Input.touchCount > 0)
            {
                if (Input.GetTouch(0).phase == TouchPhase.Moved)
                {
                    // A touch drag sets the speed directly from the finger's horizontal movement
                    // this frame.
                    wheelSpeed = Input.GetTouch(0).deltaPosition.x * 0.1f;
                }
            }

            // Handle mouse controls
            if (Input.GetMouseButtonDown(0))
            {
                prevMousePos = Input.mousePosition;
            }

            if (Input.GetMouseButton(0))
            {
                Vector3 delta = (Input.mousePosition - prevMousePos);
                // Mouse speed is scaled by 12 / slots, so a drag covers the same fraction of a
                // slot on either wheel: 10 px gives 1° per frame on the 12-slot wheel and about
                // 1.71° on the 7-slot one.
                wheelSpeed = delta.x * 0.1f * 12 / totalChars[activeWheel];
                prevMousePos = Input.mousePosition;
            }
        }

        // add root container (to the char wheel) rotation amount
        wheels[activeWheel].transform.eulerAngles -= new Vector3(0.0f, wheelSpeed, 0.0f);
        // The speed decays by dragCoef each frame, after being applied.
        wheelSpeed *= dragCoef;
        GameObject closest = null;
        // Finds the child with the lowest world z, the front spot where models start at -90°, and
        // pins every child's y to 0.
        for (int i = 0; i < wheels[activeWheel].transform.childCount; i++)
        {
            var child = wheels[activeWheel].transform.GetChild(i).gameObject;
            if (!closest || closest.transform.position.z > child.transform.position.z) closest = child;

            child.transform.position = new Vector3(child.transform.position.x, 0f,child.transform.position.z);
        }

        if (!selectedCharacter[activeWheel])
            selectedCharacter[activeWheel] = closest;

        // When another model comes nearer the front than the current selection, it becomes
        // selected, which rescales the models and rebuilds the buttons.
        if (closest.transform.position.z < selectedCharacter[activeWheel].transform.position.z)
            SelectCharacter(closest);

        // chunkDegrees is the angle of one slot (30° on 12 slots), and turnDiff is how far past
        // the last slot boundary the wheel sits. Because eulerAngles.y lies in 0–360, turnDiff
        // lies in [0, chunkDegrees).
        float chunkDegrees = Mathf.PI * 2 / totalChars[activeWheel] * 180 / Mathf.PI;
        float turnDiff = wheels[activeWheel].transform.eulerAngles.y % chunkDegrees;

        // Once a released wheel slows below 0.5° per frame, it is steered to a slot boundary in
        // the direction it was moving. Positive speed heads to the lower boundary, negative speed
        // to the next one up. With 30° slots and y = 40°, a positive speed becomes 10 / 15 ≈ 0.67
        // and is recomputed each time it drops under 0.5 again, so the wheel eases toward 30°.
        if (Mathf.Abs(wheelSpeed) < .5f && wheelSpeed != 0.0f && Input.touchCount == 0 && !Input.GetMouseButton(0))
        {
            float nextExpectedRotationAmount = wheelSpeed > 0
                ? wheels[activeWheel].transform.eulerAngles.y + turnDiff
                : wheels[activeWheel].transform.eulerAngles.y - chunkDegrees + turnDiff;

            // The roulette divides the remaining angle by 70 instead of 15, which gives a slower
            // final approach.
            if (isRoulette)
            {
                wheelSpeed = (nextExpectedRotationAmount - wheels[activeWheel].transform.eulerAngles.y) / 70.0f;
            }else
            {
                wheelSpeed = (nextExpectedRotationAmount - wheels[activeWheel].transform.eulerAngles.y) / 15.0f;
            }
            
        }

        // A wheel at rest more than 0.5° off a boundary is pushed to the nearer one. With 30°
        // slots, turnDiff 10 moves down by 10 / 15 per frame, while turnDiff 20 gives (20 - 30) /
        // 15 ≈ -0.67 and moves up.
        if (!isRoulette && wheelSpeed == 0.0f && Input.touchCount == 0 && !Input.GetMouseButton(0) &&
            turnDiff > 0.5f && chunkDegrees - turnDiff > 0.5f)
        {

            float nextExpectedRotationAmount = turnDiff < chunkDegrees - turnDiff
                ? wheels[activeWheel].transform.eulerAngles.y + turnDiff
                : wheels[activeWheel].transform.eulerAngles.y - chunkDegrees + turnDiff;

            wheelSpeed = (nextExpectedRotationAmount - wheels[activeWheel].transform.eulerAngles.y) / 15.0f;
        }

        // During the roulette, a speed under 0.02 is zeroed so the wheel stops.
        if (isRoulette && Mathf.Abs(wheelSpeed) < .02f && wheelSpeed != 0)
        {
            wheelSpeed = 0;
            Debug.Log("HANDLE RANDOM CHAR");
        }
    }

    /// <summary>
    /// Charges 400 gems for the selected model and unlocks it, returning without change when fewer
    /// gems are held. The unlocked model also becomes the saved current character.
    /// </summary>
    public void BuyForGems()
    {
        if (ObscuredPrefs.GetInt("gems") < 400)
            return;

        ObscuredPrefs.SetInt("gems", ObscuredPrefs.GetInt("gems") - 400);

        
        var index = characters.IndexOf(selectedCharacter[activeWheel]);
        makeCharacterAvailable(index);
        ShowCharacter(selectedCharacter[activeWheel]);
        buttonChoose.SetActive(true);

		buttonUnlockChar.SetActive(false);

        RefreshGems();

        ObscuredPrefs.SetInt("currentCharacter", characters.IndexOf(selectedCharacter[activeWheel]));

        GameAnalytics.NewDesignEvent("unlock_character", index);

        if (ObscuredPrefs.GetBool("config_trackAmplitude"))
        {
            Amplitude.Instance.logEvent("unlock_character", new Dictionary<string, object>() { { "char_index", index } });
        }

        Achievements.ReportAchievement(5, AvailableCharsNumber() - 1);
    }


    //***********************************
    //*** RANDOM CHARACTER
    //***********************************
    public void UnlockRandomChar()
    {
        // Started by name, so the routine can be stopped with StopCoroutine using the same string.
        StartCoroutine("UnlockRandomRoutine");
    }

    /// <summary>
    /// Spends 200 gems, draws a random locked first-wheel character, turns the wheel to it and
    /// reveals it. isRoulette stays true through both waits, about three seconds, locking out
    /// drags, wheel changes and the choose and unlock buttons.
    /// </summary>
    IEnumerator UnlockRandomRoutine()
    {
        isRoulette = true;

        ObscuredPrefs.SetInt("gems", ObscuredPrefs.GetInt("gems") - 200);
        RefreshGems();
        buttonUnlockChar.SetActive(false);
        buttonChoose.SetActive(false);
        float alpha = 0.4f;
        foreach (var im in buttonRoulette.GetComponentsInChildren<Image>())
        {
            im.color = new Color(im.color.r, im.color.g, im.color.b, alpha);
        }

        foreach (var im in buttonRoulette.GetComponentsInChildren<Text>())
        {
            im.color = new Color(im.color.r, im.color.g, im.color.b, alpha);
        }

        buttonRoulette.GetComponent<Button>().interactable = false;

        List<int> lockedChars = new List<int>();
        // Indexes start at 0, the first wheel's global range, since the roulette button is shown
        // only on wheel 0.
        for (int i = 0; i < totalChars[activeWheel]; i++)
        {
            // The roulette never lands on RVChars while videos unlock them, the rule SelectCharacter
            // uses for its buttons.
            if (!IsCharacterAvailable(i) && !(ObscuredPrefs.GetBool("config_RVUsers") && Array.IndexOf(RVChars, i) > -1))
            {
                lockedChars.Add(i);
            }
        }

        // Random.Range with int bounds excludes the upper bound, so every list entry can be drawn
        // and none past the end.
        int charToUnlock = lockedChars[UnityEngine.Random.Range(0, lockedChars.Count)];
        // Unlocked with the charge, so leaving the selector during the wait keeps the prize.
        makeCharacterAvailable(charToUnlock);

        // FocusOnChar turns the wheel in 0.3 s so the chosen model reaches the front, where Update
        // selects it; after the wait, ShowCharacter reveals that selection.
        FocusOnChar(charToUnlock);

        yield return new WaitForSeconds(1.0f);


        ShowCharacter(selectedCharacter[activeWheel]);

        ObscuredPrefs.SetInt("currentCharacter", characters.IndexOf(selectedCharacter[activeWheel]));
        buttonChoose.SetActive(true);

        yield return new WaitForSeconds(2.0f);

        // Clearing isRoulette lets SelectCharacter and Update act normally again, and RefreshGems
        // restores the roulette button from the gem count.
        isRoulette = false;

        RefreshGems();


        GameAnalytics.NewProgressionEvent(GAProgressionStatus.Complete, "unlock_random_character");

        if (ObscuredPrefs.GetBool("config_trackAmplitude"))
            Amplitude.Instance.logEvent("unlock_random_character");

        Achievements.ReportAchievement(5, AvailableCharsNumber() - 1);
    }

    /// <summary>
    /// Tweens the active wheel's y angle to charNum slots, for example 3 × 30° = 90° on the 12-slot
    /// wheel, which puts that model at the front as in Start; charNum counts slots on the active
    /// wheel.
    /// </summary>
    public void FocusOnChar(int charNum)
    {
        LeanTween.rotateY(wheels[activeWheel], Mathf.PI * 2 / totalChars[activeWheel] * 180 / Mathf.PI * (charNum), 0.3f).setEaseInOutQuad();
    }

    //***********************************
    //*** CHOOSE CHARACTER
    //***********************************
    public void OnChooseChar()
    {
        // Saves the selected model's global index as the current character, then calls OnBack on
        // this GameObject's components through SendMessage.
        ObscuredPrefs.SetInt("currentCharacter", characters.IndexOf(selectedCharacter[activeWheel]));
        SendMessage("OnBack");
    }

    /// <summary>
    /// A null productId leaves the character locked. Otherwise the one character after
    /// Purchaser.kProductIDChar is parsed as the index, so only 1–9 can pass the 0 &lt; index &lt;
    /// 20 check. A failed parse sets charIndex to 0 through the out parameter, which hides the
    /// choose button. productId must be at least one character longer than the prefix, or Substring
    /// throws.
    /// </summary>
    private void PurchaserCallback(string productId)
    {
        Debug.Log("purchaser callback " + productId);
        buttonBack.SetActive(true);
        if (productId != null)
        {
            int charIndex = 999;
            Int32.TryParse(productId.Substring(Purchaser.kProductIDChar.Length, 1), out charIndex);
            Debug.Log("charIndex???? " + charIndex);

            if (charIndex < 20 && charIndex > 0)
            {
                Debug.Log("purchase successful, unlocking char " + charIndex);
                buttonChoose.SetActive(true);
                Analytics.CustomEvent("charBought", new Dictionary<string, object>
                {
                    { "index", charIndex}
                });

                makeCharacterAvailable(charIndex);
                // The reveal and the saved current character use the wheel's selected model, the
                // one whose index OnBuyCharacter sent.
                ShowCharacter(selectedCharacter[activeWheel]);

                ObscuredPrefs.SetInt("currentCharacter", characters.IndexOf(selectedCharacter[activeWheel]));
            }else
            {
                buttonChoose.SetActive(false);
            }
        }

        busyPanel.SetActive(false);
    }

    /// <summary>
    /// Resets the roulette flag and speed each time the picker is shown and turns the active wheel
    /// to the saved character. On first activation OnEnable runs before Start, so the wheels are
    /// still null and the rotation is skipped; Start sets it instead.
    /// </summary>
    private void OnEnable()
    {
        isRoulette = false;
        wheelSpeed = 0;
        buttonBack.SetActive(true);
        if (wheels[activeWheel] != null)
        {
            // The saved global index less the characters of the wheels before, as in Start.
            int charNum = ObscuredPrefs.GetInt("currentCharacter");
            for (int j = 0; j < activeWheel; j++) charNum -= totalChars[j];
            wheels[activeWheel].transform.eulerAngles = new Vector3(0f, Mathf.PI * 2 / totalChars[activeWheel] * 180 / Mathf.PI * (charNum), 0f);
        }

        int RVcharsCount = ObscuredPrefs.GetBool("config_RVUsers") ? RVChars.Length : 0;
        buttonRoulette.SetActive(activeWheel == 0 && AvailableCharsNumber() < totalChars[0] - RVcharsCount);
        RefreshGems();
    }

    /// <summary>
    /// Counts unlocked characters among the first wheel's indexes, or across all wheels when total
    /// is true.
    /// </summary>
    public static int AvailableCharsNumber(bool total = false)
    {
        int max = total ? TotalCharsAmount() : totalChars[0];
    
        int availChars = 0;
        for (int i = 0; i < max; i++)
        {
            if (IsCharacterAvailable(i)) availChars++;
        }
        return availChars;
    }


    public static int TotalCharsAmount()
    {
        int total = 0;
        for (int i = 0; i < totalChars.Length; i++)
        {
            total += totalChars[i];
        }
        return total;
    }

    /// <summary>
    /// Reads one digit of the saved characters string, where a digit above 0 at ballIndex means
    /// unlocked. A stored string shorter than 20 is replaced by a default with only index 0
    /// unlocked. A non-digit parses to 0 and counts as locked, and an index past the string's end
    /// throws.
    /// </summary>
    public static bool IsCharacterAvailable(int ballIndex)
    {
        String charArray = ObscuredPrefs.GetString("characters");
        if (charArray.Length < 20)
        {
            charArray = "100000000000000000000000000000000";
        }

        int charNum = 0;
        Int32.TryParse(charArray[ballIndex].ToString(), out charNum);

        return charNum > 0;
    }

    /// <summary>
    /// Writes '1' at ballIndex in the saved unlock string and leaves the other digits as they are.
    /// When the stored string is shorter than 20, it starts from the default with only index 0
    /// unlocked.
    /// </summary>
    public static void makeCharacterAvailable(int ballIndex)
    {
        String charArray = ObscuredPrefs.GetString("characters");
        if (charArray.Length < 20)
        {
            charArray = "10000000000000000000000000000000";
        }
        charArray = charArray.Remove(ballIndex, 1);
        charArray = charArray.Insert(ballIndex, "1");
        ObscuredPrefs.SetString("characters", charArray);
    }

    /// <summary>
    /// Same steps as makeCharacterAvailable.
    /// </summary>
    public static void makeCharAvailable(int ballIndex)
    {
        String charArray = ObscuredPrefs.GetString("characters");
        if (charArray.Length < 20)
        {
            charArray = "10000000000000000000000000000000";
        }
        charArray = charArray.Remove(ballIndex, 1);
        charArray = charArray.Insert(ballIndex, "1");
        ObscuredPrefs.SetString("characters", charArray);
    }

    public void ButtonPressed(BaseEventData data)
    {
        // Plays the first AudioSource on this object; ButtonReleased plays the second, so two must
        // be attached.
        GetComponents<AudioSource>()[0].Play();
    }

    public void ButtonReleased(BaseEventData data)
    {
        GetComponents<AudioSource>()[1].Play();
    }

    private void OnDestroy()
    {
    }

    /// <summary>
    /// From 10 gems, shows the roulette button's first child at full color with its animation
    /// running; below that, fades it to 0.4 alpha and freezes the animation.
    /// </summary>
    private void SetRouletteAvailable()
    {
        if (ObscuredPrefs.GetInt("gems") >= 10)
        {
            buttonRoulette.transform.GetChild(0).GetComponent<Image>().color = Color.white;
            buttonRoulette.transform.GetChild(0).GetComponent<Animator>().speed = 1.0f;
        }
        else
        {
            buttonRoulette.transform.GetChild(0).GetComponent<Image>().color = new Color(1, 1, 1, 0.4f);
            buttonRoulette.transform.GetChild(0).GetComponent<Animator>().speed = 0.0f;
        }
    }

    public void OnBuyCharacter()
    {
        // busyPanel stops Update input until PurchaserCallback hides it; the index sent is the one
        // SelectCharacter saved.
        busyPanel.SetActive(true);
        GlobalManager.purchaser.BuyChar(ObscuredPrefs.GetInt("buyCharIndex"));
    }

    /// <summary>
    /// Hides the button and stores "gems" under adReward before showing the video, marking which
    /// reward it is for, then logs the show to each analytics service.
    /// </summary>
    public void OnRewardedAd()
    {

        buttonRewardedAd.SetActive(false);

        ObscuredPrefs.SetString("adReward", "gems");
        MoPubAndroid.ShowRewardedVideo("YOUR_MOPUB_REWARDED_AD_UNIT_ID");

        if (FB.IsInitialized)
            FB.LogAppEvent("25crystals_shown");

        GameAnalytics.NewDesignEvent("25crystals_shown");
        if (ObscuredPrefs.GetBool("config_trackAmplitude"))
            Amplitude.Instance.logEvent("25crystals_shown");

        GameAnalytics.NewDesignEvent("rewarded_shown");
        if (ObscuredPrefs.GetBool("config_trackAmplitude"))
            Amplitude.Instance.logEvent("rewarded_shown");
    }

    /// <summary>
    /// Same flow as OnRewardedAd, with RVChars as the reward, for the selected video character.
    /// </summary>
    public void OnRewardedToUnlockChar()
    {

        buttonRVChar.SetActive(false);

        ObscuredPrefs.SetString("adReward", "RVChars");
        MoPubAndroid.ShowRewardedVideo("YOUR_MOPUB_REWARDED_AD_UNIT_ID");

        if (FB.IsInitialized)
            FB.LogAppEvent("unlock_rvcharacter_shown");

        GameAnalytics.NewDesignEvent("RVChars_shown");
        if (ObscuredPrefs.GetBool("config_trackAmplitude"))
            Amplitude.Instance.logEvent("RVChars_shown");

        GameAnalytics.NewDesignEvent("rewarded_shown");
        if (ObscuredPrefs.GetBool("config_trackAmplitude"))
            Amplitude.Instance.logEvent("rewarded_shown");
    }

    /// <summary>
    /// Adds one watched video for the selected model; at three it unlocks and reveals the model.
    /// Otherwise the button comes back with the new count, and its interactivity follows whether
    /// another video is ready. The counter is keyed by global index, so each character keeps its
    /// own count.
    /// </summary>
    public void RVCharVideoWatched()
    {
        var index = characters.IndexOf(selectedCharacter[activeWheel]);
        ObscuredPrefs.SetInt("RVCharVideosWatched" + index, ObscuredPrefs.GetInt("RVCharVideosWatched" + index) + 1);
        if (ObscuredPrefs.GetInt("RVCharVideosWatched" + index) >= 3)
        {
            makeCharacterAvailable(index);
            ShowCharacter(selectedCharacter[activeWheel]);
            if (FB.IsInitialized)
                FB.LogAppEvent("character_unlock_with_RV");
        }
        else
        { 
            buttonRVChar.SetActive(true);
            buttonRVChar.GetComponentInChildren<Text>().text = "" + ObscuredPrefs.GetInt("RVCharVideosWatched" + index) + "/3";
            OnRVAvailable(MoPubAndroid.HasRewardedVideo("YOUR_MOPUB_REWARDED_AD_UNIT_ID"));
        }

        if (FB.IsInitialized)
            FB.LogAppEvent("rewarded_complete_RVChars");
    }

    public void OnNext()
    {
        // The roulette turns the first wheel and chooses from it, so the wheel stays until it ends.
        if (isRoulette) return;
        // The button states assume two wheels, so after Next only Prev is usable.
        buttonPrev.interactable = true;
        buttonNext.interactable = false;
        activeWheel++;
        // Slides the camera to the new wheel's x over 0.5 s.
        LeanTween.moveX(Camera.main.gameObject, wheels[activeWheel].transform.position.x, 0.5f).setEaseInOutQuad();

        CalculateAchievementProgress(characters.IndexOf(selectedCharacter[activeWheel]));

        // Passing the wheel's kept selection skips the deselect step and rebuilds the buttons and
        // progress bar for the new wheel.
        SelectCharacter(selectedCharacter[activeWheel]);

        wheelTitle.text = wheelsTitles[activeWheel];
    }

    public void OnPrev()
    {
        if (isRoulette) return;
        // Mirror of OnNext, moving back to the first wheel.
        activeWheel--;
        buttonPrev.interactable = false;
        buttonNext.interactable = true;
        LeanTween.moveX(Camera.main.gameObject, wheels[activeWheel].transform.position.x, 0.5f).setEaseInOutQuad();

        CalculateAchievementProgress(characters.IndexOf(selectedCharacter[activeWheel]));

        Debug.Log("?? " + selectedCharacter[activeWheel] + "  -  " + activeWheel);
        SelectCharacter(selectedCharacter[activeWheel]);

        wheelTitle.text = wheelsTitles[activeWheel];
    }
}
