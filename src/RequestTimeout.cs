using System;
using UnityEngine;

public class RequestTimeout : MonoBehaviour
{
	public const float DEFAULT_TIME = 30f;

	public static RequestTimeout Instance;

	public static event Action OnRequestTimedOut;

	float timeLeft;
	bool running;

	void Awake()
	{
		Instance = this;
	}

	public void SetTime(float seconds)
	{
		// Calling again restarts the countdown rather than adding to it.
		timeLeft = seconds;
		running = true;
	}

	public void Stop()
	{
		running = false;
	}

	void Update()
	{
		if (!running)
			return;
		timeLeft -= Time.deltaTime;
		// Fires once when the time reaches zero, then stays stopped until SetTime.
		if (timeLeft > 0)
			return;
		running = false;
		if (OnRequestTimedOut != null)
			OnRequestTimedOut();
	}
}
