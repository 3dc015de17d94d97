/*
 * Wraps one value of any type in a field named gi for serialization.
 */
using System;

[Serializable]
public class CloudScriptParameter<T>
{
	public T gi;

	public CloudScriptParameter(T value)
	{
		gi = value;
	}
}
