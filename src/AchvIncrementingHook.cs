/// <summary>
/// Counts powerup uses toward the achievements keyed by the statistics' powerup names.
/// </summary>
public static class AchvIncrementingHook
{
	public static void IncreaseUseHalfItAchv()
	{
		BasicAchv.Increment(UserStatisticsData.HALFIT_USE);
	}

	public static void IncreaseUseExtraTryAchv()
	{
		BasicAchv.Increment(UserStatisticsData.EXTRATRY_USE);
	}
}
