public enum OpponentType
{
	/// <summary>
	/// Implicit values: Randm is 0 and Friend is 1; reordering changes them.
	/// </summary>
	Randm,
	Friend
}
