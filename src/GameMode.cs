/// <summary>
/// Match modes: Classic is 0 and Challenge is 2, matching the int kept in BattleData.gameMode.
/// </summary>
public enum GameMode
{
	Classic,
	Challenge = 2
}
