// Stand-in for EasyTouch: swipe events the host fires with EasyTouch.Swipe.
using System;
using UnityEngine;

public static class EasyTouch
{
	public static event Action<Gesture> On_SwipeStart;
	public static event Action<Gesture> On_Swipe;
	public static event Action<Gesture> On_SwipeEnd;

	public static void Swipe(Gesture gesture)
	{
		Fire(On_SwipeStart, gesture);
		Fire(On_Swipe, gesture);
		Fire(On_SwipeEnd, gesture);
	}

	static void Fire(Action<Gesture> handlers, Gesture gesture)
	{
		try
		{
			if (handlers != null) handlers(gesture);
		}
		catch (Exception e)
		{
			Debug.LogException(e);
		}
	}
}

public class Gesture
{
	public const float OverRadius = 0.5f;
	public Vector2 position;
	public Vector2 deltaPosition;

	public Vector3 GetTouchToWorldPoint(float z)
	{
		return new Vector3(position.x, position.y, z);
	}

	public float GetSwipeOrDragAngle()
	{
		return (float)(Math.Atan2(deltaPosition.y, deltaPosition.x) * 180.0 / Math.PI);
	}

	public bool IsOverRectTransform(RectTransform tr, Camera camera)
	{
		float dx = tr.position.x - position.x;
		float dy = tr.position.y - position.y;
		return dx * dx + dy * dy <= OverRadius * OverRadius;
	}
}
