public enum QuestionType
{
	/// <summary>
	/// Implicit values 0 to 3 follow the declaration order.
	/// </summary>
	Normal,
	MultipleChoice,
	JackAttack,
	DisOrDat
}
