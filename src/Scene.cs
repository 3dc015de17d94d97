public enum Scene
{
	/// <summary>
	/// Implicit values 0 to 3 follow the declaration order.
	/// </summary>
	Registration,
	Verification,
	SubscriptionPopup,
	MysteryBox
}
