/// <summary>
/// The game screen's hook, as LobbyHook is the lobby's.
/// </summary>
public class BattleHook : MultiplayerHook
{
}
