/*
 * A GoodPopupWindow that starts its assigned sprite animation when Start runs.
 */
using UnityEngine;

public class GoodPopupLoading : GoodPopupWindow
{
	[SerializeField]
	private UI2DSpriteAnimation anim;
	
	void Start()
	{
		anim.Play();
	}
}
