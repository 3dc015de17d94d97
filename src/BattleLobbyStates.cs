/// <summary>
/// Six states with implicit values zero to five; an unset value defaults to Pending.
/// </summary>
public enum BattleLobbyStates
{
    Pending,
    Rejected,
    Approved,
    Expired,
    Ignored,
    Archived
}
