/// <summary>
/// Achievement numbers for Achievements.ReportAchievement, stored as "ach" + number.
/// </summary>
public static class TaskType {
	// "Pass 40 volcanoes".
	public const int Volcano = 2;
}
