/*
 * Base of the data classes; variablelize trims, lowercases and turns spaces into underscores, so "
 * Quiz Night " becomes "quiz_night".
 */
using System;

[Serializable]
public class DataObj
{
	protected static string variablelize(string name)
	{
		return name.Trim().ToLower().Replace(" ", "_");
	}
}
