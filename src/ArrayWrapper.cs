using System;

[Serializable]
public class ArrayWrapper<T>
{
	public T array;

	public ArrayWrapper(T value)
	{
		array = value;
	}
}
