/*
 * Shows or hides the object it sits on; it does nothing else.
 */
using UnityEngine;

public class CategoryRandomizer : MonoBehaviour
{
	public void ShowIdleState()
	{
		gameObject.SetActive(true);
	}

	public void Hide()
	{
		gameObject.SetActive(false);
	}
}
