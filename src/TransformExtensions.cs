using UnityEngine;

public static class TransformExtensions
{
	public static RectTransform rectTransform(this Transform transform)
	{
		// Gives null when the transform has no RectTransform.
		return transform.GetComponent<RectTransform>();
	}
}
