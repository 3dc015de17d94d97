/*
 * A timed popup with an icon sprite, which ShowNotificationPopup sets when it is given a sprite
 * name.
 */
using DG;
using DG.Tweening;
using UnityEngine;
using PathologicalGames;
using UnityEngine.Events;

public class GoodPopupNotification : GoodPopupTimed {
	
	public UISprite icon;
	
	public string IconSpriteName {
		set{ icon.spriteName = value; }
	}
		
}
