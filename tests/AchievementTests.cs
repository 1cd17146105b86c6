using CodeStage.AntiCheat.ObscuredTypes;
using UnityEngine;
using Xunit;

public class AchievementTests : GameTest
{
    [Fact]
    public void SecondWheelCharacterUnlocksWhenItsAchievementReachesTheGoal()
    {
        // Achievement 0, "Hit 20 eagles", belongs to character 12, the first of the second wheel.
        Achievements.ReportAchievement(0, 19);
        Assert.False(CharacterPicker.IsCharacterAvailable(12));
        Assert.False(ObscuredPrefs.GetBool("animateCharButton"));

        Achievements.ReportAchievement(0, 20);
        Assert.True(CharacterPicker.IsCharacterAvailable(12));
        Assert.True(ObscuredPrefs.GetBool("animateCharButton"));
        Assert.False(CharacterPicker.IsCharacterAvailable(13));
    }

    [Fact]
    public void RotationDifferenceWrapsIntoHalfATurn()
    {
        var character = new GameObject().AddComponent<Character>();
        Assert.Equal(30, character.CountRotationDiff(90, 60));
        Assert.Equal(-150, character.CountRotationDiff(90, -120));
        Assert.Equal(150, character.CountRotationDiff(-90, 120));
    }
}
