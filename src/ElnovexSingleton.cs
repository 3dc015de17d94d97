/*
 * Each Awake overwrites the static instance with the newest component cast to T, or with null if
 * it isn't a T.
 */
using UnityEngine;

public class ElnovexSingleton<T> : MonoBehaviour where T : MonoBehaviour
{
	public static T instance;

	protected virtual void Awake()
	{
		instance = this as T;
	}
}
