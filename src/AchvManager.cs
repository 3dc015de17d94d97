using System.Collections.Generic;

/// <summary>
/// The achievements shown so far, one per name.
/// </summary>
public static class AchvManager
{
	private static List<BasicAchv> achievements = new List<BasicAchv>();

	public static void AddAchievement(BasicAchv achievement)
	{
		achievements.RemoveAll(a => a.Name == achievement.Name);
		achievements.Add(achievement);
	}
}
