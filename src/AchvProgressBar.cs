using UnityEngine;

public class AchvProgressBar : MonoBehaviour
{
	[SerializeField]
	protected UISprite bar;

	/// <summary>
	/// progress is (count, goal), as BasicAchv.Progress gives it.
	/// </summary>
	public void SetProgress(Vector2 progress)
	{
		bar.fillAmount = progress.y > 0 ? progress.x / progress.y : 0f;
	}
}
