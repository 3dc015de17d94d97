/*
 * Picks one value from an array at random, with each item's chance proportional to its weight,
 * using one lazily created System.Random that every call shares.
 */
using UnityEngine;

using System;

public class Randomizator3000
{
	public class Item<T>
	{
		public T value;
		public float weight;
		public static float GetTotalWeight<T>(Item<T>[] p_itens)
		{
			float l_return = 0f;
			foreach (Item<T> l_item in p_itens)
			{	
				l_return += l_item.weight;
			}
			return l_return;
		}
	}
	
	public static T PickOne<T>(Item<T>[] p_itens)
	{
		if (p_itens == null || p_itens.Length == 0) return default(T);
		
		// Weights 1 and 3 give a total of 4, so f lies in [0,4). The first item wins when f ≤ 1
		// and the second otherwise: 25% and 75%.
		float f = ((float) _random.NextDouble()) * Item<T>.GetTotalWeight(p_itens);
		float l_weightAdder = 0f;
		for (int i = 0; i < p_itens.Length; i++)
		{
			float l_newWeight = p_itens[i].weight + l_weightAdder;
			if (f <= l_newWeight)
			{
				return p_itens[i].value;
			}
			l_weightAdder = l_newWeight;
		}
		// A fallback for when float rounding leaves f above the last running sum.
		return p_itens[p_itens.Length-1].value;
	}
	
	private static System.Random _randHolder;
	private static System.Random _random { get {
		if (_randHolder == null)
			_randHolder = new System.Random();
		return _randHolder;
	}}
}
