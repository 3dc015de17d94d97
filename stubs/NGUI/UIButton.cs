// Stand-in for NGUI: UIButton, clicked by the host through Click().
using System.Collections.Generic;
using UnityEngine;

public class UIButton : MonoBehaviour
{
	public List<EventDelegate> onClick = new List<EventDelegate>();
	bool clickable = true;
	string mNormalSprite;

	public bool isEnabled
	{
		get { return enabled && clickable; }
		set { clickable = value; }
	}

	public string normalSprite
	{
		get { return mNormalSprite; }
		set
		{
			mNormalSprite = value;
			UISprite sprite = GetComponent<UISprite>();
			if (sprite != null) sprite.spriteName = value;
		}
	}

	public void Click()
	{
		if (clickable && gameObject.activeInHierarchy) SendMessage("OnClick");
	}

	void OnClick()
	{
		if (isEnabled) EventDelegate.Execute(onClick);
	}
}
