/*
 * A GoodPopupWindow subtype that stores a duration; the manager times the hide from its own
 * seconds argument instead.
 */
using DG;
using DG.Tweening;
using UnityEngine;
using PathologicalGames;
using UnityEngine.Events;

public class GoodPopupTimed : GoodPopupWindow {
	
	private float duration;
	
	public float Duration {
		get { return duration; }
		set { duration = value; }
	}
	
}
