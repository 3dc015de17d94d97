using System;
using UnityEngine;

/// <summary>
/// Shows the time left on the challenge game timer as m:ss.
/// </summary>
public class CountDownHelper : MonoBehaviour
{
	[SerializeField]
	protected UILabel label;

	void Update()
	{
		TimeSpan left = GameLogic.gameTimerEndTimestamp - DateTime.Now;
		if (left < TimeSpan.Zero)
			left = TimeSpan.Zero;
		label.text = string.Format("{0}:{1:00}", (int)left.TotalMinutes, left.Seconds);
	}
}
