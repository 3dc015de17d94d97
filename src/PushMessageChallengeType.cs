public enum PushMessageChallengeType
{
	/// <summary>
	/// Implicit values: Invite is 0 and Reject is 1.
	/// </summary>
	Invite,
	Reject
}
