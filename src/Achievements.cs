/*
 * Keeps each achievement's progress in ObscuredPrefs under the key "ach" plus its index. When the
 * stored value reaches the goal, it unlocks a linked character and sets a flag so the character
 * button animates.
 */
using UnityEngine;
using CodeStage.AntiCheat.ObscuredTypes;

public class Achievements : MonoBehaviour
{
    public static string[] achievementDesc = { "Hit 20 eagles", "Use the second chance 5 times", "Pass 40 volcanoes", "Score 350 points in a single game", "Score 10 000 points", "Buy 5 classic characters", "Avoid 30 avalanches", "Play 7 days in a row"};

    /// <summary>
    /// Goals are indexed by achievement number, matching achievementDesc by position.
    /// </summary>
    public static int[] achievementsGoals = { 20, 5, 40, 350, 10000, 5, 30};

    public static void ReportAchievement(int achNum, int value)
    {
        // The value replaces the stored progress rather than adding to it, so callers pass the new
        // total.
        ObscuredPrefs.SetInt("ach" + achNum, value);
        int progress = ObscuredPrefs.GetInt("ach" + achNum);
        int goal = achievementsGoals[achNum];

        // The unlocked character sits after the first totalChars count. For example, if
        // totalChars[0] is 10, achievement 6 maps to character 16.
        int charProgressNum = CharacterPicker.totalChars[0] + achNum;
        // The availability check stops an already-unlocked character from setting the button
        // animation flag again.
        if (progress >= goal && !CharacterPicker.IsCharacterAvailable(charProgressNum))
        {
            CharacterPicker.makeCharAvailable(charProgressNum);
            ObscuredPrefs.SetBool("animateCharButton", true);
        }
    }
}
