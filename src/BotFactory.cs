using UnityEngine;

public static class BotFactory
{
	private static readonly string[] names = { "Juan Dela Cruz", "Maria Santos", "Jose Reyes", "Ana Garcia", "Pedro Bautista", "Liza Mendoza" };

	/// <summary>
	/// A named bot within one level of the player, with an id built from the player's own so the
	/// two never match.
	/// </summary>
	public static PlayerData CreateBot(int level, string userId)
	{
		PlayerData bot = new PlayerData();
		bot.playerId = "bot-" + userId;
		bot.userName = bot.fullName = bot.titleDisplayName = names[Random.Range(0, names.Length)];
		bot.playerLevel = Mathf.Max(0, level + Random.Range(-1, 2));
		return bot;
	}
}
