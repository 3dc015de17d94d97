/*
 * Asks Settings for the server time once, when the object starts.
 */
using UnityEngine;

public class CheckTimeDemmo : MonoBehaviour
{

	void Start()
	{
		Settings.GetServerTimeNow();
	}

	void Update()
	{

	}

}
