/*
 * Sends a score, and achievement progress computed from ObscuredPrefs counters, to Unity's Social
 * API, and opens that API's leaderboard and achievement screens.
 */
using UnityEngine;
using UnityEngine.SocialPlatforms;

using CodeStage.AntiCheat.ObscuredTypes;

public class SocialManager : MonoBehaviour {

	void Start () {
	}

	/// <summary>
	/// The argument must be a boxed int, because this unboxing cast throws InvalidCastException for
	/// any other boxed type, such as a long or a float.
	/// </summary>
	void ReportScore(object score){
		print(".... reporting score");
		Debug.Log("Reporting score " + score + " on leaderboard " );
		Social.ReportScore((int)score, "LEADERBOARD_ID", delegate(bool success) {
			if (success) {
				Debug.Log ("Reported score successfully");
			} else {
				Debug.Log ("Failed to report score");
			}
		});
	}
	void ReportHits(){
		int hits = ObscuredPrefs.GetInt("hits");
		// Progress is a percentage in which 100 means complete, so each tier scales the same
		// counter differently: 10 hits report 10, 2 and 0.4.
		Social.ReportProgress("ACHIEVEMENT_ID_HITS_1", hits, (bool success) => {});
		Social.ReportProgress("ACHIEVEMENT_ID_HITS_2", hits/5f, (bool success) => {});
		Social.ReportProgress("ACHIEVEMENT_ID_HITS_3", hits/25f, (bool success) => {});
	}
	void ReportEagles(){
		int eagles = ObscuredPrefs.GetInt("ach0");
		// Here the scaling multiplies instead: 5 eagles report 100, 20 and 5, and the result
		// callbacks are ignored.
		Social.ReportProgress("ACHIEVEMENT_ID_EAGLES_1", eagles*20, (bool success) => {});
		Social.ReportProgress("ACHIEVEMENT_ID_EAGLES_2", eagles*4, (bool success) => {});
		Social.ReportProgress("ACHIEVEMENT_ID_EAGLES_3", eagles, (bool success) => {});
	}
	void ReportIcicles(){
		int icicles = ObscuredPrefs.GetInt("iciclesDestroyed");
		Social.ReportProgress("ACHIEVEMENT_ID_ICICLES_1", icicles*10, (bool success) => {});
		Social.ReportProgress("ACHIEVEMENT_ID_ICICLES_2", icicles*2, (bool success) => {});
		Social.ReportProgress("ACHIEVEMENT_ID_ICICLES_3", icicles/1.5f, (bool success) => {});
	}
	void ReportIciclesAvoided(){
		int icicles = ObscuredPrefs.GetInt("iciclesAvoided");
		Social.ReportProgress("ACHIEVEMENT_ID_ICICLES_AVOIDED", icicles*10, (bool success) => {});
	}

	public void ShowLeaderboard(){
		Social.ShowLeaderboardUI(); 
	}
	public void ShowAchievements(){
		Social.ShowAchievementsUI();
	}

}
