/*
 * One serializable answer choice that holds only its display text.
 */
using System;

[Serializable]
public class ChoiceData : DataObj
{
	public string text;
}
