using UnityEngine;
using CodeStage.AntiCheat.ObscuredTypes;

/// <summary>
/// The object kept across scenes. It carries the sound module, the purchaser and the cross-promotion
/// SDK, asks for rewarded videos and grants what the video that was watched was for ("adReward").
/// </summary>
public class GlobalManager : MonoBehaviour {

	public static SfxModule sfx;
	public static Purchaser purchaser;
	public static CharacterPicker characterPicker;
	public static int roundCounter;
	public static int gemsReward = 25;
	// Levels Level1 to Level5 (and eLevel1 to eLevel5) ship with the game.
	public static int maxLevel = 5;

	const string rewardedAdUnit = "YOUR_MOPUB_REWARDED_AD_UNIT_ID";
	const string bannerAdUnit = "YOUR_MOPUB_BANNER_AD_UNIT_ID";

	static GlobalManager instance;

	public CrossPromoDelegate cpDelegate;

	// The daily words in the order they are given, and the gems a word pays by its length.
	public string[] words = { "SNOW", "PEAK", "CLIMB", "ICE", "EAGLE", "CAVE", "ROPE", "SUMMIT", "FROST", "ROCK",
		"HAMMER", "CLIFF", "GLACIER", "STORM", "RIDGE", "SLOPE", "WIND", "CREST", "BOULDER", "TRAIL",
		"ICICLE", "LAVA", "VALLEY", "STEEP", "CAMP", "FLAG", "HEIGHT", "ASCENT", "CRAMPON", "SHERPA" };
	public int[] wordReward = { 0, 0, 0, 30, 40, 50, 60, 70, 80 };

	public static GlobalManager GetInstance() {
		if (instance == null) {
			GameObject go = new GameObject("GlobalManager");
			DontDestroyOnLoad(go);
			instance = go.AddComponent<GlobalManager>();
			sfx = go.AddComponent<SfxModule>();
			purchaser = go.AddComponent<Purchaser>();
			AudioListener.volume = ObscuredPrefs.GetFloat("vol");

			GameObject gpc = new GameObject("GPCManager");
			gpc.transform.parent = go.transform;
			instance.cpDelegate = new CrossPromoDelegate();
			gpc.AddComponent<GPCManager>().SetDelegate(instance.cpDelegate);

			MoPubManager.OnRewardedVideoLoadedEvent += RewardedVideoLoaded;
			MoPubManager.OnRewardedVideoReceivedRewardEvent += RewardedVideoReceivedReward;
			MoPubAndroid.RequestRewardedVideo(rewardedAdUnit);
		}
		return instance;
	}

	public static void SetLevelMode(bool levelMode) {
		ObscuredPrefs.SetBool("levelMode", levelMode);
		if (ObscuredPrefs.GetInt("level") == 0) {
			ObscuredPrefs.SetInt("level", 1);
		}
	}

	public static void ShowBanner() {
		MoPubAndroid.ShowBanner(bannerAdUnit, true);
	}

	public static void HideBanner() {
		MoPubAndroid.ShowBanner(bannerAdUnit, false);
	}

	static void RewardedVideoLoaded(string adUnitId) {
		if (characterPicker) {
			characterPicker.OnRVAvailable(true);
		}
	}

	static void RewardedVideoReceivedReward(string adUnitId, string label, float amount) {
		string reward = ObscuredPrefs.GetString("adReward");
		ObscuredPrefs.SetString("adReward", string.Empty);

		if (reward == "gems") {
			ObscuredPrefs.SetInt("gems", ObscuredPrefs.GetInt("gems") + gemsReward);
			if (characterPicker) {
				characterPicker.RefreshGems();
			} else {
				Camera.main.GetComponent<LevelManager>().RefreshGems();
			}
		} else if (reward == "gemsGift") {
			// The plain collect button gives gemsReward.
			Camera.main.GetComponent<UIManager>().OnCollectGift(gemsReward * 2);
		} else if (reward == "revive") {
			Camera.main.GetComponent<LevelManager>().character.Revive();
		} else if (reward == "RVChars") {
			characterPicker.RVCharVideoWatched();
		}

		// The next video is asked for at once, so one is ready for the next offer.
		MoPubAndroid.RequestRewardedVideo(adUnitId);
	}
}
