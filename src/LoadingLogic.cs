using UnityEngine;
using DG.Tweening;

/// <summary>
/// The pre-lobby loading bar, a filled sprite.
/// </summary>
public class LoadingLogic : MonoBehaviour
{
	[SerializeField]
	protected UISprite bar;

	[SerializeField]
	protected float duration = 0.5f;

	public void ChangeValue(float from, float to)
	{
		DOTween.To(x => bar.fillAmount = x, from, to, duration);
	}
}
