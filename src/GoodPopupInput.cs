/*
 * A GoodPopupWindow that exposes one UIInput, assigned in the inspector.
 */
using UnityEngine;

public class GoodPopupInput : GoodPopupWindow
{
	[SerializeField]
	public UIInput input;
}
