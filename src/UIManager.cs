/*
 * Runs the menus and overlays around each round. Start builds either the first-run tutorial state
 * or the start screen. GameplayStart hides the menus and fades in the score. GameOver or
 * LevelComplete record the result and show an end panel. GoToStart or GoToSelector fade the view
 * and load a scene. Persistent state sits in ObscuredPrefs keys (scores, gems, flags and config_
 * values), apart from the consent flag in PlayerPrefs; sibling components are reached through
 * GetComponent and SendMessage. The settings and gift overlays disable LevelManager and blur the
 * view through FadeIn, and OnCloseSettings is the shared exit that undoes this.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using System.IO;
using CodeStage.AntiCheat.ObscuredTypes;
using System.Collections.Generic;
using UnityEngine.Purchasing;
using System;
using UnityEngine.SceneManagement;
using Facebook.Unity;
using GameAnalyticsSDK;

public class UIManager : MonoBehaviour
{

	public GameObject panelStart;
	public GameObject panelEnd;
	public GameObject panelComplete;

	public GameObject panelSettings;

	public GameObject panelGift;

	public GameObject tutorialDialog;
	public GameObject tutorHand;

	public GameObject buttonCloseGift;
	public GameObject buttonGift2x;

	public GameObject buttonRestore;
	public GameObject buttonHome;
	public GameObject buttonRewardedAd;
	public GameObject buttonRewardedAdLevelMode;

	public const float timeBetweenAds = 45f;

	public GameObject buttonNoAds;

	public GameObject buttonMute;
	public GameObject buttonVibro;

	public GameObject logo;
	public GameObject giftRewardText;
	public GameObject scoreText;
	public GameObject bestText;

	public GameObject giftScene;

	public GameObject buttonSettings;

	public GameObject buttonFacebook;
	public GameObject buttonInsta;

	public GameObject bannerNoAds;

	public GameObject progressPanel;

	public GameObject progressBar;

	public static float timeBannerRefresh;

	public GameObject buttonMode;

	/// <summary>
	/// Static, so it survives the scene reloads done by GoToStart; it holds Time.time at the last
	/// interstitial and starts at 0, so the first gap is measured from app start.
	/// </summary>
	public static float timeAdShown;

	public Popup popup;

	public GameObject letterChallenge;

	public GameObject GDPRPopup;

	public GameObject crashlyticsGO;

	public const float timeBetweenBanners = 30f;

	void Start()
	{
		// Time scale is global and outlives a scene load, so a pause left by FadeIn(pause: true)
		// is cleared here.
		Time.timeScale = 1;
		GlobalManager.HideBanner();

		// GlobalManager.purchaser is static, so it is pointed at this scene's progress panel each
		// time this component starts.
		GlobalManager.purchaser.objToHide = progressPanel;

		//show tutorial
		if (!ObscuredPrefs.GetBool("tutorialFinished"))
		{
			// Sets rather than adds, so gems are reset to 50 on every start until the first tap in
			// Update marks the tutorial finished.
			ObscuredPrefs.SetInt("gems", 50);
			GetComponent<LevelManager>().RefreshGems();
			tutorHand.SetActive(true);
			ObscuredPrefs.SetFloat("vol", 0);
			// With the volume forced to 0, OnMute takes its unmute branch: it tweens the volume
			// from 0 to 1 over one second and stores vol as 1, so audio fades in from silence.
			AudioListener.volume = 0;
			OnMute();
		}
		else
		{
			// Turning the panel off and on re-runs the OnEnable of its components even if it was
			// already active.
			panelStart.SetActive(false);
			panelStart.SetActive(true);
			logo.SetActive(true);
			// The logo starts transparent, waits one second and then fades to opaque over two.
			logo.GetComponent<Image>().color = new Color(1, 1, 1, 0);
			LeanTween.delayedCall(gameObject, 1f, delegate ()
            {
                LeanTween.value(gameObject, 0, 1, 2).setOnUpdate(delegate (float val)
                {
                    logo.GetComponent<Image>().color = new Color(1, 1, 1, val);
                });
            });
		}

		bestText.SetActive(false);
		scoreText.SetActive(false);

		// At most one social button is offered, Instagram first. Neither clicked leaves Instagram;
		// Instagram clicked leaves Facebook; Facebook clicked removes Facebook; both clicked
		// remove both.
		if (ObscuredPrefs.GetBool("clickedInsta"))
			Destroy(buttonInsta);
		else
			Destroy(buttonFacebook);
	
		if (ObscuredPrefs.GetBool("clickedFacebook"))
			Destroy(buttonFacebook);

		buttonMode.GetComponentInChildren<ButtonAvailSwitcher>().Activate(ObscuredPrefs.GetBool("levelMode"));

		// lastWordTime holds a file-time value, so the challenge letter shows once a full day has
		// passed since it was stored.
		letterChallenge.SetActive((DateTime.Now - DateTime.FromFileTime(ObscuredPrefs.GetLong("lastWordTime"))).TotalDays >= 1);

		GDPRPopup.SetActive(ShouldAskConsent());
	}


	/// <summary>
	/// ISO region codes that trigger the consent popup; both UK and GB are listed, so either form
	/// of the United Kingdom code matches.
	/// </summary>
	static readonly String[] gdpr_zones = new String[] {
		"AT", "BE", "BG", "CH", "CY", "CZ", "DE", "DK", "EE", "ES", "FI", "FR", "GR", "HR", "HU", "IE", "IT", "LT", "LU", "LV", "MT", "NL", "PL", "PT", "RO", "SE", "SI", "SK", "UK", "GB"
	};

	/// <summary>
	/// Returns false for good once consent is stored; otherwise true only if the device region
	/// equals a listed code exactly, because Array.IndexOf compares strings case-sensitively.
	/// </summary>
	public static bool ShouldAskConsent()
	{

		if (PlayerPrefs.GetInt("agreed_gdpr", 0) == 1)
		{
			return false;
		}

		string zone = PreciseLocale.GetRegion();
		Debug.Log("ISO REGION +++++++++++++++++++++ " + zone);
		return Array.IndexOf(gdpr_zones, zone) >= 0;
	}

	public void OnGDPRConsent()
	{
		MoPubAndroid.PartnerApi.GrantConsent();

		// Stored in PlayerPrefs so ShouldAskConsent stops showing the popup on later starts.
		PlayerPrefs.SetInt("agreed_gdpr", 1);
		GDPRPopup.SetActive(false);
	}

	public void OnPolicy()
	{
		Application.OpenURL("http://publisher.example/en/privacy_policy");
	}

	/// <summary>
	/// Runs when a round begins; the round counter it bumps is what ShowInterstitial compares
	/// against config_roundsBeforeInterstitial.
	/// </summary>
	public void GameplayStart()
	{
		//count rounds
		ObscuredPrefs.SetInt("totalRoundsCounter", ObscuredPrefs.GetInt("totalRoundsCounter") + 1);
		// Players who bought no-ads get no banner. Others get either the in-house no-ads banner or
		// an ad banner, depending on config.
		if (!ObscuredPrefs.GetBool("noads"))
		{
			if (ObscuredPrefs.GetBool("config_showNoAdsBanner"))
			{
				bannerNoAds.SetActive(true);
				FadeGO(bannerNoAds, 1, 0.5f);
			}
			else
				GlobalManager.ShowBanner();
		}

		if (panelStart.activeSelf)
			panelStart.GetComponent<ButtonsAnimator>().HidePanel();

		tutorHand.SetActive(false);

		//fade logo

		LeanTween.value(gameObject, logo.GetComponent<Image>().color.a, 0, 0.5f).setOnUpdate(delegate (float val)
		{
			// The fade starts from the logo's current alpha, so a logo still fading in from Start
			// fades out from wherever it has reached; bestText follows the same value.
			logo.GetComponent<Image>().color = new Color(1, 1, 1, val);
			bestText.GetComponent<Text>().color = new Color(1, 1, 1, val);
		}).setOnComplete(delegate ()
		{
			logo.SetActive(false);
			bestText.SetActive(false);
		});

		buttonSettings.transform.GetChild(0).GetComponent<ButtonAvailSwitcher>().Activate(true);
		scoreText.SetActive(true);
		scoreText.GetComponent<Text>().color = new Color(1, 1, 1, 0);

		if (ObscuredPrefs.GetBool("levelMode"))
		{
			progressBar.SetActive(true);
			// A zero duration in FadeGO sets alpha at once, so the bar is invisible before the
			// delayed fade below.
			FadeGO(progressBar, 0, 0);
		}

		// Bound to this gameObject, so a FadeIn or FadeOut within the first second cancels it
		// along with the fades it starts; this is why OnCloseSettings repeats them.
		LeanTween.delayedCall(gameObject, 1f, delegate ()
        {
            FadeGO(progressBar, 1, 2);
            FadeGO(scoreText.gameObject, 1, 2);
        });

		letterChallenge.SetActive(false);
	}

	public void GameOver()
	{
		buttonRewardedAd.GetComponentInChildren<Text>().text = "+" + GlobalManager.gemsReward;

		// Runs first so lastScore and totalScore are stored before the best-score checks below.
		ProcessScore();

		buttonSettings.SetActive(false);
		panelEnd.SetActive(true);
		// Assigning parent keeps the world position, so the local position is set afterwards to
		// sit 110 units below the score.
		bestText.transform.parent = scoreText.transform;
		bestText.transform.localPosition = new Vector3(0, -110, 0);
		bestText.SetActive(!ObscuredPrefs.GetBool("levelMode"));
		// Without a loaded rewarded video, both reward buttons are removed for the rest of this
		// scene.
		if (!MoPubAndroid.HasRewardedVideo("YOUR_MOPUB_REWARDED_AD_UNIT_ID"))
		{
			Destroy(buttonRewardedAd);
			Destroy(buttonRewardedAdLevelMode);
		}
		//store best score
		if (ObscuredPrefs.GetInt("ach3") < ObscuredPrefs.GetInt("score"))
		{
			// Achievement 3 tracks the best score and is reported only when the current score
			// beats the stored ach3 value.
			Achievements.ReportAchievement(3, ObscuredPrefs.GetInt("score"));
		}

		if (ObscuredPrefs.GetInt("score") > ObscuredPrefs.GetInt("bestScore"))
		{
			ObscuredPrefs.SetInt("bestScore", ObscuredPrefs.GetInt("score"));
			// The counter is read before it is incremented. The rate prompt therefore fires on the
			// 4th, 6th and 9th new record: the 4th record reads 3. It also needs enough rounds and
			// enough seconds since app start.
			int bestScoreCounter = ObscuredPrefs.GetInt("bestScoreCounter");
			ObscuredPrefs.SetInt("bestScoreCounter", bestScoreCounter + 1);
			bestText.GetComponent<Text>().text = "New record!";
			if (!ObscuredPrefs.GetBool("neverAskToRate"))
				if (bestScoreCounter == 3 || bestScoreCounter == 5 || bestScoreCounter == 8)
					if (GlobalManager.roundCounter >= ObscuredPrefs.GetInt("config_roundsBeforeRate") && Time.time > ObscuredPrefs.GetInt("config_timeBeforeRate"))
					{
						AskToRate();
					}
		}
		else
		{
			bestText.GetComponent<Text>().text = "Best: " + ObscuredPrefs.GetInt("bestScore");
		}

		// The best text fades in from transparent over two seconds whether it reads a record or
		// the old best.
		LeanTween.value(gameObject, 0, 1, 2).setOnUpdate(delegate (float val)
		{
			bestText.GetComponent<Text>().color = new Color(1, 1, 1, val);
		});

		if (ObscuredPrefs.GetBool("levelMode"))
		{
			if (FB.IsInitialized)
				FB.LogAppEvent("game_end_levels");
		}
		else
		{
			if (FB.IsInitialized)
				FB.LogAppEvent("game_end_endless");
		}
	}

	public void LevelComplete()
	{
		if (FB.IsInitialized)
			FB.LogAppEvent("game_end_levels");

		if (ObscuredPrefs.GetBool("config_trackAmplitude"))
			Amplitude.Instance.logEvent("level_completed", new Dictionary<string, object> {
			{ "level", ObscuredPrefs.GetInt ("level")}
		});

		buttonRewardedAdLevelMode.GetComponentInChildren<Text>().text = "+" + GlobalManager.gemsReward;
		// Started by name, so it can also be stopped by name with StopCoroutine.
		StartCoroutine("LevelCompleteRoutine");
	}

	/// <summary>
	/// Fades the score and bar out over one second and waits two seconds of scaled time before the
	/// complete panel appears.
	/// </summary>
	IEnumerator LevelCompleteRoutine()
	{
		buttonSettings.SetActive(false);
		if (!MoPubAndroid.HasRewardedVideo("YOUR_MOPUB_REWARDED_AD_UNIT_ID"))
		{
			Destroy(buttonRewardedAdLevelMode);
		}
		FadeGO(progressBar, 0, 1);
		FadeGO(scoreText, 0, 1);
		yield return new WaitForSeconds(2);
		panelComplete.SetActive(true);

		// The title shows level minus one, so "level" is expected to hold the next level by now. The
		// last level leaves level mode instead and keeps its number.
		panelComplete.transform.GetChild(0).GetComponent<Text>().text = "Level " + (ObscuredPrefs.GetInt("level") - (ObscuredPrefs.GetBool("levelMode") ? 1 : 0));

		FadeIn();

		// FadeIn cancels every tween on this gameObject, so the panel's alpha reset and fade must
		// come after it.
		FadeGO(panelComplete, 0, 0);
		FadeGO(panelComplete, 1, 1);
	}

	/// <summary>
	/// Accumulates totals, reports score achievements and sends analytics for a finished round.
	/// SendMessage delivers ReportScore to the other components on this object.
	/// </summary>
	void ProcessScore()
	{
		int score = ObscuredPrefs.GetInt("score");

		ObscuredPrefs.SetInt("totalScore", ObscuredPrefs.GetInt("totalScore") + score);
		Achievements.ReportAchievement(4, ObscuredPrefs.GetInt("totalScore"));
		ObscuredPrefs.SetInt("lastScore", score);
		SendMessage("ReportScore", (int)score);

		if (FB.IsInitialized)
			FB.LogAppEvent("level_achieved");

		GameAnalytics.NewProgressionEvent(GAProgressionStatus.Complete, "game_end", score.ToString());

		string roundedScore = "";
		// The score is bucketed by lower bound: 260 gives "251_300", 26 gives "26_50", 25 gives
		// "0_25", and any score above 600 falls in "601_700".
		if (score > 600)
			roundedScore = "601_700";
		else if (score > 500)
			roundedScore = "501_600";
		else if (score > 400)
			roundedScore = "401_500";
		else if (score > 300)
			roundedScore = "301_400";
		else if (score > 250)
			roundedScore = "251_300";
		else if (score > 200)
			roundedScore = "201_250";
		else if (score > 150)
			roundedScore = "151_200";
		else if (score > 100)
			roundedScore = "101_150";
		else if (score > 50)
			roundedScore = "51_100";
		else if (score > 25)
			roundedScore = "26_50";
		else
			roundedScore = "0_25";

		if (ObscuredPrefs.GetBool("config_trackAmplitude"))
			Amplitude.Instance.logEvent("game_end", new Dictionary<string, object> {
			{ "score", roundedScore},
			{ "time", (DateTime.Now - GetComponent<LevelManager>().gameStartTime).TotalSeconds},
			{ "level", ObscuredPrefs.GetInt("level")}});
	}

	/// <summary>
	/// A two-step prompt. The first answer decides whether the second question appears, and design
	/// event values 1, 2 and 3 mean shown, yes and no.
	/// </summary>
	void AskToRate()
	{
		popup.gameObject.SetActive(true);
		popup.text.text = "Do you like the game?";

		FadeIn();

		GameAnalytics.NewDesignEvent("rate_1st_popup", 1);

		if (ObscuredPrefs.GetBool("config_trackAmplitude"))
			Amplitude.Instance.logEvent("rate", new Dictionary<string, object> {
			{ "1st_popup", "shown"}
		});

		popup.buttonNo.onClick.AddListener(delegate ()
		{
			popup.gameObject.SetActive(false);
			// A first "no" stops all future prompts; only the final "yes" sets the same flag on
			// the other path.
			ObscuredPrefs.SetBool("neverAskToRate", true);
			FadeOut();
			GameAnalytics.NewDesignEvent("rate_1st_popup", 3);

			if (ObscuredPrefs.GetBool("config_trackAmplitude"))
				Amplitude.Instance.logEvent("rate", new Dictionary<string, object> {
			{ "1st_popup", "no"}
		});
		});

		popup.buttonYes.onClick.AddListener(delegate ()
		{
			GameAnalytics.NewDesignEvent("rate_1st_popup", 2);
			if (ObscuredPrefs.GetBool("config_trackAmplitude"))
				Amplitude.Instance.logEvent("rate", new Dictionary<string, object> {
			{ "1st_popup", "yes"}
		});

			// The first-step listeners are cleared before the second-step ones are added, so each
			// tap runs only the current step's handler.
			popup.buttonYes.onClick.RemoveAllListeners();
			popup.buttonNo.onClick.RemoveAllListeners();

			popup.gameObject.SetActive(false);
			// The off and on toggle re-runs the popup's OnEnable for the second question.
			popup.gameObject.SetActive(true);
			popup.text.text = "Do you want to rate it 5 stars?";

			popup.buttonNo.onClick.AddListener(delegate ()
			{
				popup.gameObject.SetActive(false);
				FadeOut();
				GameAnalytics.NewDesignEvent("rate_2nd_popup", 3);
				if (ObscuredPrefs.GetBool("config_trackAmplitude"))
					Amplitude.Instance.logEvent("rate", new Dictionary<string, object> {
			{ "2nd_popup", "no"}
		});
			});

			popup.buttonYes.onClick.AddListener(delegate ()
			{
				GameAnalytics.NewDesignEvent("rate_2nd_popup", 2);
				if (ObscuredPrefs.GetBool("config_trackAmplitude"))
					Amplitude.Instance.logEvent("rate", new Dictionary<string, object> {
			{ "2nd_popup", "yes"}
		});
				popup.gameObject.SetActive(false);
				ObscuredPrefs.SetBool("neverAskToRate", true);
				Application.OpenURL("itms-apps://itunes.apple.com/WebObjects/MZStore.woa/wa/viewContentsUserReviews?id=YOUR_APP_STORE_ID&onlyLatestVersion=true&pageNumber=0&sortOrdering=1&type=Purple+Software&action=write-review");
				FadeOut();
			});
		});
	}

	/// <summary>
	/// Returns to a fresh GamePlayScene, possibly showing an interstitial first.
	/// </summary>
	public void GoToStart()
	{
		Debug.Log("GOTOSTART ++++++++++++++");
		ShowInterstitial();
		Time.timeScale = 1;
		panelSettings.SetActive(false);
		// This overload takes from, to and time: music fades from its current volume to silence
		// over one second.
		LeanTween.value(GetComponentInChildren<AudioSource>().volume, 0f, 1f).setOnUpdate(delegate (float val)
		{
			GetComponentInChildren<AudioSource>().volume = val;
		});
		if (panelEnd.activeSelf)
			panelEnd.SetActive(false);

		if (panelComplete.activeSelf)
			panelComplete.SetActive(false);

		GetComponent<PostEffect>().enabled = true;
		// Not bound to this gameObject, so a later LeanTween.cancel(gameObject) in FadeIn or
		// FadeOut cannot stop the scene load; ease-in quad drives the post effect from 0 to 1 over
		// one second.
		LeanTween.value(0, 1, 1).setOnUpdate(delegate (float value)
		{
			Camera.main.GetComponent<PostEffect>().intensity = value;
			giftScene.GetComponentInChildren<PostEffect>().intensity = value;
			GetComponent<LevelManager>().gemsText.transform.parent.GetComponent<Image>().color = new Color(1, 1, 1, 1 - value);
		}).setEaseInQuad().setOnComplete(delegate ()
		{
			SceneManager.LoadScene("GamePlayScene");
			GlobalManager.HideBanner();
		});
		FadeGO(bannerNoAds, 0, 0.25f);
		FadeGO(progressBar, 0, 0.25f);
		FadeGO(panelStart, 0, 0.25f);
	}

	void Update()
	{
		// Reads the flag every frame until the first mouse-button release ends the tutorial.
		if (!ObscuredPrefs.GetBool("tutorialFinished") && Input.GetMouseButtonUp(0))
		{
			ObscuredPrefs.SetBool("tutorialFinished", true);
		}
	}

	public void OnFinishTutorial()
	{
	}


	public void GoToSelector()
	{

		GlobalManager.HideBanner();
		panelStart.GetComponent<ButtonsAnimator>().HidePanel();
		GetComponent<PostEffect>().enabled = true;
		// Bound to this gameObject, so a FadeIn or FadeOut during this half second would cancel
		// the tween and with it the scene load.
		LeanTween.value(gameObject, 1f, 0f, 0.5f).setOnUpdate(delegate (float val)
		{
			GetComponentInChildren<AudioSource>().volume = val;
			Camera.main.GetComponent<PostEffect>().intensity = 1 - val;
		}).setOnComplete(delegate ()
		{
			SceneManager.LoadScene("CharSelectorScene");
		});
		FadeGO(GetComponent<LevelManager>().gemsText.gameObject, 0, 0.25f);
		FadeGO(letterChallenge, 0, 0.25f);
	}

	public void OnSettings()
	{
		Debug.Log("ONSETTINGS");
		// With pause set, time stops only once the half-second blur finishes.
		FadeIn(pause: true);

		panelStart.SetActive(false);
		panelEnd.SetActive(false);
		buttonSettings.SetActive(false);
		logo.SetActive(false);
		bestText.SetActive(false);

		// Disabling LevelManager stops its Update while the overlay is open.
		GetComponent<LevelManager>().enabled = false;
		if (ObscuredPrefs.GetBool("noads"))
			buttonNoAds.GetComponent<Button>().interactable = false;

		LeanTween.delayedCall(0.05f, delegate ()
		{
			panelSettings.SetActive(true);
			buttonMute.transform.GetChild(0).GetComponent<ButtonAvailSwitcher>().Activate(AudioListener.volume > 0);
			buttonVibro.transform.GetChild(0).GetComponent<ButtonAvailSwitcher>().Activate(!ObscuredPrefs.GetBool("noVibro"));
		});

		bool gameStarted = GetComponent<LevelManager>().gameStarted;
		// Mid-round the settings offer Home; before a round they offer Restore purchases instead.
		buttonHome.SetActive(gameStarted);
		buttonRestore.SetActive(!gameStarted);
		// Ignores time scale so it still runs after FadeIn pauses the game, and it is started
		// after FadeIn, so FadeIn's cancel does not stop it.
		LeanTween.value(gameObject, Camera.main.GetComponent<PostEffect>().intensity, 0, 1).setOnUpdate(delegate (float value)
        {
            Camera.main.GetComponent<PostEffect>().intensity = value;
        }).setEaseOutQuad().setIgnoreTimeScale(true).setOnComplete(delegate ()
        {
            GetComponent<PostEffect>().enabled = false;
        });
	}

	/// <summary>
	/// The common exit for both the settings and the gift overlays; GiftFlow ends by calling it.
	/// </summary>
	public void OnCloseSettings()
	{
		if (!ObscuredPrefs.GetBool("tutorialFinished"))
			tutorHand.SetActive(true);

		Time.timeScale = 1;
		// FadeOut also resets time scale, so the earlier assignment and this call both leave time
		// running.
		FadeOut();

		panelSettings.SetActive(false);
		panelGift.SetActive(false);
		GetComponent<LevelManager>().enabled = true;

		bool gameStarted = GetComponent<LevelManager>().gameStarted;
		// The settings may have stopped the score's fade-in at the start of the round.
		if (gameStarted)
		{
			FadeGO(scoreText, 1, 0.5f);
			FadeGO(progressBar, 1, 0.5f);
		}
		panelStart.SetActive(!gameStarted);
		logo.SetActive(!gameStarted);
		// Restored to opaque white because GameplayStart faded it to zero alpha.
		logo.GetComponent<Image>().color = Color.white;

		bestText.SetActive(!gameStarted);
		buttonSettings.SetActive(true);
		giftScene.SetActive(false);

		if (!GetComponent<LevelManager>().gameStarted)
			letterChallenge.SetActive(true);
	}

	public void OnButtonDown()
	{
		GlobalManager.sfx.PlaySound("buttonDown");
	}

	public void OnButtonUp()
	{
		GlobalManager.sfx.PlaySound("buttonUp");
	}

	public void OnAchievements()
	{
		// SendMessage reaches the components on this same object.
		SendMessage("ShowAchievements");
	}

	public void OnLeaderboard()
	{
		SendMessage("ShowLeaderboard");
	}

	public void OnShare()
	{

		Texture2D ss = GetComponent<LevelManager>().screenShotTex;
		byte[] texBytes = ss.EncodeToPNG();

		// The PNG is written to a fixed path and overwrites the previous share image each time.
		File.WriteAllBytes(Application.persistentDataPath + "/screenshot.png", texBytes);
		GetComponent<NativeShare>().Share("I got " + ObscuredPrefs.GetInt("score") + " in #AxeClimber game! Can you beat me?", Application.persistentDataPath + "/screenshot.png", "http://developer.example", "Axe Climber");
	}

	public void OnGift()
	{
		GlobalManager.HideBanner();
		// Buttons may have been left non-interactable by OnCollectGift, so they are re-enabled
		// each time the panel opens.
		foreach (Button b in panelGift.GetComponentsInChildren<Button>())
			b.interactable=true;
		panelStart.SetActive(false);
		panelEnd.SetActive(false);
		buttonSettings.SetActive(false);
		logo.SetActive(false);
		bestText.SetActive(false);
		letterChallenge.SetActive(false);

		GetComponent<LevelManager>().enabled = false;

		tutorHand.SetActive(false);

		giftScene.SetActive(true);

		// Once destroyed, the 2x button stays gone for this scene even if a video loads later.
		if (!MoPubAndroid.HasRewardedVideo("YOUR_MOPUB_REWARDED_AD_UNIT_ID"))
			Destroy(buttonGift2x);

		panelGift.SetActive(true);

	}

	public void OnCollectGift(int amount)
	{

		// The close button's own image keeps its alpha, as GiftFlow leaves it when restoring.
		// Everything else is dimmed by 0.6.
		foreach (Image im in panelGift.GetComponentsInChildren<Image>())
			if (im.gameObject != buttonCloseGift)
				im.color -= new Color(0, 0, 0, 0.6f);

		foreach (Text t in panelGift.GetComponentsInChildren<Text>())
			t.color -= new Color(0, 0, 0, 0.6f);
		foreach (Button b in panelGift.GetComponentsInChildren<Button>())
			b.interactable = false;


		giftRewardText.SetActive(true);
		giftRewardText.GetComponentInChildren<Text>().text = "+" + amount;


		// Started by name with the amount as its single argument.
		StartCoroutine("GiftFlow", amount);
		SendMessage("OnGiftMessage");

	}

	/// <summary>
	/// Plays the gift-opening sequence, then restores the panel and closes the overlay through
	/// OnCloseSettings.
	/// </summary>
	IEnumerator GiftFlow(int amount)
	{


		// Integer division sets the number of hits: 50 gives 10 hits about 0.03 to 0.05 s apart,
		// and amounts under 5 give none.
		for (int i = 0; i < amount / 5; i++)
		{
			giftScene.GetComponent<GiftScene>().HitGift();
			yield return new WaitForSeconds(0.03f + UnityEngine.Random.Range(0, 0.02f));
		}
		LeanTween.delayedCall(0.3f, delegate ()
		{
			giftScene.GetComponent<GiftScene>().gift.GetComponent<Animator>().SetTrigger("disappear");
			GlobalManager.sfx.PlaySound("0hammerHit");
		});
		giftRewardText.SetActive(false);
		yield return new WaitForSeconds(2f);
		// Called directly to re-run the gift manager's enable logic without toggling the
		// component.
		GetComponent<GiftManager>().OnEnable();

		// Colors are reset to opaque white, not to their values before dimming, so panel elements
		// are expected to be white.
		foreach (Image im in panelGift.GetComponentsInChildren<Image>())
			if (im.gameObject != buttonCloseGift)
				im.color = Color.white;

		foreach (Text t in panelGift.GetComponentsInChildren<Text>())
			t.color = Color.white;
		foreach (Button b in panelGift.GetComponentsInChildren<Button>())
			b.interactable = true;

		giftScene.GetComponent<GiftScene>().gift.GetComponent<Animator>().SetTrigger("default");
		OnCloseSettings();
		yield return new WaitForSeconds(1f);
	}

	public void OnFacebook()
	{
		// The reward is paid two seconds after the app is opened, while the flag is saved at once;
		// on the next start the flag alone removes the button.
		LeanTween.delayedCall(2, delegate ()
		{
			ObscuredPrefs.SetInt("gems", ObscuredPrefs.GetInt("gems") + 50);
			GetComponent<LevelManager>().RefreshGems();
			GlobalManager.sfx.PlaySound("gemCollected");
			Destroy(buttonFacebook);
		});

		ObscuredPrefs.SetBool("clickedFacebook", true);
		Application.OpenURL("fb://profile/1000000000000000");
	}

	public void OnInstagram()
	{
		LeanTween.delayedCall(2, delegate ()
		{
			ObscuredPrefs.SetInt("gems", ObscuredPrefs.GetInt("gems") + 50);
			GetComponent<LevelManager>().RefreshGems();
			GlobalManager.sfx.PlaySound("gemCollected");
			Destroy(buttonInsta);
		});

		ObscuredPrefs.SetBool("clickedInsta", true);
		Application.OpenURL("instagram://user?username=examplepublisher");

	}

	public void OnMute()
	{
		// Only an exact volume of 1 counts as unmuted. Any other value, including 0.4 mid-fade,
		// takes the unmute branch and fades to 1. The tweens ignore time scale so they work while
		// settings has paused the game.
		if (AudioListener.volume == 1)
		{
			LeanTween.value(AudioListener.volume, 0, 1f).setOnUpdate(delegate (float val)
			{
				AudioListener.volume = val;
			}).setIgnoreTimeScale(true);
			buttonMute.transform.GetChild(0).GetComponent<ButtonAvailSwitcher>().Activate(false);
			ObscuredPrefs.SetFloat("vol", 0);
		}
		else
		{
			LeanTween.value(AudioListener.volume, 1, 1f).setOnUpdate(delegate (float val)
			{
				AudioListener.volume = val;
			}).setIgnoreTimeScale(true);
			buttonMute.transform.GetChild(0).GetComponent<ButtonAvailSwitcher>().Activate(true);
			ObscuredPrefs.SetFloat("vol", 1);
		}
	}

	/// <summary>
	/// Cancels every tween bound to this gameObject, including FadeGO fades and delayed calls, then
	/// ramps the blur in over half a second.
	/// </summary>
	public void FadeIn(bool pause = false)
	{
		LeanTween.cancel(gameObject);
		GetComponent<SuperBlur.SuperBlur>().enabled = true;
		LeanTween.value(gameObject, 0f, 1f, 0.5f).setOnUpdate(delegate (float val)
		{
			GetComponent<SuperBlur.SuperBlur>().interpolation = val;
		}).setOnComplete(delegate ()
		{
			if (pause)
				Time.timeScale = 0;
		});
	}

	public void FadeOut()
	{
		// Time must run first because the blur tween below uses scaled time.
		Time.timeScale = 1;
		LeanTween.cancel(gameObject);
		LeanTween.value(gameObject, GetComponent<SuperBlur.SuperBlur>().interpolation, 0f, 0.5f).setOnUpdate(delegate (float val)
		{
			GetComponent<SuperBlur.SuperBlur>().interpolation = val;
		}).setOnComplete(delegate ()
		{
			GetComponent<SuperBlur.SuperBlur>().enabled = false;
		});
	}

	public void OnVibro()
	{
		ObscuredPrefs.SetBool("noVibro", !ObscuredPrefs.GetBool("noVibro"));
		buttonVibro.transform.GetChild(0).GetComponent<ButtonAvailSwitcher>().Activate(!ObscuredPrefs.GetBool("noVibro"));
	}

	/// <summary>
	/// Listed in the component's context menu in the Unity editor.
	/// </summary>
	[ContextMenu("Clear Player Prefs")]
	void ClearPlayerPrefs()
	{
		ObscuredPrefs.DeleteAll();
	}

	public void OnBuyNoAds()
	{
		// The progress panel covers the UI until the purchaser hides the object it was given.
		progressPanel.SetActive(true);
		GlobalManager.purchaser.objToHide = progressPanel;
		Debug.Log("OnBuyNoAds " + GlobalManager.purchaser.objToHide);
		// This flag marks the request as coming from the settings button rather than the banner.
		GlobalManager.purchaser.buyingNoAdsFromBanner = false;
		GlobalManager.purchaser.BuyNoAds();
		if (FB.IsInitialized)
			FB.LogAppEvent("premium_clicked");
		GameAnalytics.NewDesignEvent("premium_clicked");

		if (ObscuredPrefs.GetBool("config_trackAmplitude"))
			Amplitude.Instance.logEvent("premium_clicked");
	}

	public void OnBuyNoAdsBanner()
	{
		// The banner path also blurs and pauses the game, since it can be tapped during a round.
		FadeIn(pause: true);
		progressPanel.SetActive(true);
		GlobalManager.purchaser.objToHide = progressPanel;
		GlobalManager.purchaser.buyingNoAdsFromBanner = true;
		GlobalManager.purchaser.BuyNoAds();
		if (FB.IsInitialized)
			FB.LogAppEvent("premium_banner_clicked");
		GameAnalytics.NewDesignEvent("premium_banner_clicked");

		if (ObscuredPrefs.GetBool("config_trackAmplitude"))
			Amplitude.Instance.logEvent("premium_banner_clicked");
	}

	public void OnRestorePurchases()
	{
		progressPanel.SetActive(true);
		GlobalManager.purchaser.objToHide = progressPanel;
		GlobalManager.purchaser.RestorePurchases();
	}

	public void OnRate()
	{
		ObscuredPrefs.SetBool("rated", true);
	}

	/// <summary>
	/// The endless best is stashed when entering level mode and restored when leaving it;
	/// level-mode best is reset, not kept. For example, an endless best of 120 moves to
	/// bestScoreEndless and returns on the next switch.
	/// </summary>
	public void OnSwitchMode()
	{
		if (!ObscuredPrefs.GetBool("levelMode"))
		{
			ObscuredPrefs.SetInt("bestScoreEndless", ObscuredPrefs.GetInt("bestScore"));
			ObscuredPrefs.SetInt("bestScore", 0);
		}
		else
		{
			ObscuredPrefs.SetInt("bestScore", ObscuredPrefs.GetInt("bestScoreEndless"));
		}
		GlobalManager.SetLevelMode(!ObscuredPrefs.GetBool("levelMode"));
		GoToStart();
	}

	public void OnRewardedAd()
	{
		// adReward is stored before the video is shown and names this placement: gems here,
		// gemsGift for the gift and revive for a second chance.
		ObscuredPrefs.SetString("adReward", "gems");
		MoPubAndroid.ShowRewardedVideo("YOUR_MOPUB_REWARDED_AD_UNIT_ID", null);
		// Both buttons are hidden, so one video can be claimed per end screen.
		buttonRewardedAd.SetActive(false);
		buttonRewardedAdLevelMode.SetActive(false);
		if (FB.IsInitialized)
			FB.LogAppEvent("25crystals_shown");

		if (FB.IsInitialized)
			FB.LogAppEvent("rewarded_shown");

		StoreRewardedViewTime();

		GameAnalytics.NewDesignEvent("25crystals_shown");
		if (ObscuredPrefs.GetBool("config_trackAmplitude"))
			Amplitude.Instance.logEvent("25crystals_shown");

		GameAnalytics.NewDesignEvent("rewarded_shown");
		if (ObscuredPrefs.GetBool("config_trackAmplitude"))
			Amplitude.Instance.logEvent("rewarded_shown");
	}

	public void OnRewardedAdGift()
	{
		ObscuredPrefs.SetString("adReward", "gemsGift");
		MoPubAndroid.ShowRewardedVideo("YOUR_MOPUB_REWARDED_AD_UNIT_ID", null);
		if (FB.IsInitialized)
			FB.LogAppEvent("gift2x_shown");

		if (FB.IsInitialized)
			FB.LogAppEvent("rewarded_shown");

		StoreRewardedViewTime();

		GameAnalytics.NewDesignEvent("gift2x_shown");
		if (ObscuredPrefs.GetBool("config_trackAmplitude"))
			Amplitude.Instance.logEvent("gift2x_shown");

		GameAnalytics.NewDesignEvent("rewarded_shown");
		if (ObscuredPrefs.GetBool("config_trackAmplitude"))
			Amplitude.Instance.logEvent("rewarded_shown");
	}

	public void OnSecondChance()
	{
		ObscuredPrefs.SetString("adReward", "revive");
		MoPubAndroid.ShowRewardedVideo("YOUR_MOPUB_REWARDED_AD_UNIT_ID", null);
		// Achievement 1 counts second-chance uses.
		Achievements.ReportAchievement(1, ObscuredPrefs.GetInt("ach1") + 1);
		if (FB.IsInitialized)
			FB.LogAppEvent("omc_shown");

		if (FB.IsInitialized)
			FB.LogAppEvent("rewarded_shown");

		StoreRewardedViewTime();

		GameAnalytics.NewDesignEvent("omc_shown");
		if (ObscuredPrefs.GetBool("config_trackAmplitude"))
			Amplitude.Instance.logEvent("omc_shown");

		GameAnalytics.NewDesignEvent("rewarded_shown");
		if (ObscuredPrefs.GetBool("config_trackAmplitude"))
			Amplitude.Instance.logEvent("rewarded_shown");

	}

	/// <summary>
	/// Counts rewarded views in a window measured from the most recent view, not the first. For
	/// example, views at 10:00, 12:00 and 15:00 count 1, 2 and 3 and send the third-view event.
	/// Views 20 hours apart never reset the count.
	/// </summary>
	public void StoreRewardedViewTime()
	{
		BaseTenjin instance = Tenjin.getInstance("YOUR_TENJIN_API_KEY");
		if ((DateTime.Now - DateTime.FromFileTime(ObscuredPrefs.GetLong("lastRewardedTime"))).TotalDays >= 1)
		{
			ObscuredPrefs.SetInt("rewardedViewCount24", 1);
			instance.SendEvent("1st_rewarded");
		}
		else
		{
			ObscuredPrefs.SetInt("rewardedViewCount24", ObscuredPrefs.GetInt("rewardedViewCount24") + 1);
			if (ObscuredPrefs.GetInt("rewardedViewCount24") == 3)
				instance.SendEvent("3rd_rewarded");
		}
		ObscuredPrefs.SetLong("lastRewardedTime", DateTime.Now.ToFileTime());
	}

	public void OnCrossPromoTapped()
	{
		GameAnalytics.NewProgressionEvent(GAProgressionStatus.Start, "crosspromo");
		if (ObscuredPrefs.GetBool("config_trackAmplitude"))
			Amplitude.Instance.logEvent("crosspromo", new Dictionary<string, object> {
			{ "crosspromo", "clicked"}
		});
	}

	/// <summary>
	/// Shows an interstitial only when every gate passes. No-ads must be off. Enough seconds must
	/// have passed since the last one. The total rounds must exceed the config value. In gated
	/// level mode, progress must exceed a percent, so 0.45 progress gives 45 and passes a config of
	/// 40. The play-again flag must also be set.
	/// </summary>
	void ShowInterstitial()
	{

		if (!ObscuredPrefs.GetBool("noads"))
		{
			Debug.Log("interstitial? time from prev: " + (Time.time - timeAdShown) + ", config_timeBetweenInterstitials: " + ObscuredPrefs.GetInt("config_timeBetweenInterstitials") + "roundCounter: " + GlobalManager.roundCounter + " config_roundsBeforeInterstitial: " + ObscuredPrefs.GetInt("config_roundsBeforeInterstitial")
			 + " interstitialOnPlayAgain: " + ObscuredPrefs.GetBool("config_interstitialOnPlayAgain") + "  totalRounds: " + ObscuredPrefs.GetInt("totalRoundsCounter") + " has ad: ");
			if (Time.time - timeAdShown >= ObscuredPrefs.GetInt("config_timeBetweenInterstitials")
				  && ObscuredPrefs.GetInt("totalRoundsCounter") > ObscuredPrefs.GetInt("config_roundsBeforeInterstitial"))
			{
				if (!ObscuredPrefs.GetBool("levelMode") || !ObscuredPrefs.GetBool("config_adDependsOnProgress") || (ObscuredPrefs.GetInt("config_level_progression_before_ad") < (GetComponent<LevelManager>().progressBar.progress * 100)))
				{

					if (ObscuredPrefs.GetBool("config_interstitialOnPlayAgain"))
					{
						Debug.Log("showing interstitial ON PLAYAGAIN");
						MoPubAndroid.ShowInterstitialAd("YOUR_MOPUB_INTERSTITIAL_AD_UNIT_ID");
						// Updated only when an ad is actually requested, so skipped checks do not
						// restart the gap.
						timeAdShown = Time.time;
						if (FB.IsInitialized)
							FB.LogAppEvent("ad_shown_interstitial");
						GameAnalytics.NewDesignEvent("ad_shown_interstitial");
						if (ObscuredPrefs.GetBool("config_trackAmplitude"))
							Amplitude.Instance.logEvent("ad_shown_interstitial");
					}
				}
			}
		}
	}

	/// <summary>
	/// Alpha-only fade over every active Text and Image under go. A zero duration sets alpha at
	/// once; otherwise each tween starts from the current alpha and is bound to this gameObject,
	/// not go, so FadeIn and FadeOut cancel it.
	/// </summary>
	void FadeGO(GameObject go, float alpha, float duration)
	{
		foreach (Text txt in go.GetComponentsInChildren<Text>())
			if (duration == 0)
				txt.color = new Color(txt.color.r, txt.color.g, txt.color.b, alpha);
			else
				LeanTween.value(gameObject, txt.color.a, alpha, duration).setOnUpdate(delegate (float val)
				{
					txt.color = new Color(txt.color.r, txt.color.g, txt.color.b, val);
				});
		foreach (Image img in go.GetComponentsInChildren<Image>())
			if (duration == 0)
				img.color = new Color(img.color.r, img.color.g, img.color.b, alpha);
			else
				LeanTween.value(gameObject, img.color.a, alpha, duration).setOnUpdate(delegate (float val)
				{
					img.color = new Color(img.color.r, img.color.g, img.color.b, val);
				});

	}

	public void OnPurchaseFinished()
	{
		// The purchase result is reflected only while settings is open; the button hides once
		// noads is true.
		if (panelSettings.activeSelf)
			buttonNoAds.SetActive(!ObscuredPrefs.GetBool("noads"));
	}

	public void SetLevel(Button button)
	{
		int levelText;
		// Accepts only whole numbers from 1 to GlobalManager.maxLevel; anything else, such as "0"
		// or "abc", leaves every setting unchanged.
		if (Int32.TryParse(button.GetComponentInChildren<InputField>().text, out levelText) && levelText > 0 && levelText <= GlobalManager.maxLevel)
		{
			// The endless best is kept, as in OnSwitchMode.
			if (!ObscuredPrefs.GetBool("levelMode"))
			{
				ObscuredPrefs.SetInt("bestScoreEndless", ObscuredPrefs.GetInt("bestScore"));
			}
			GlobalManager.SetLevelMode(true);
			ObscuredPrefs.SetInt("level", levelText);
			// Jumping to a level resets the level-mode best and last score before GoToStart
			// reloads the scene.
			ObscuredPrefs.SetInt("bestScore", 0);
			ObscuredPrefs.SetInt("lastScore", 0);
			GoToStart();
		}
	}
}
