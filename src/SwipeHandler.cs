/*
 * Turns EasyTouch swipes into choice slashes. During each swipe update it plays a slash sound,
 * moves the trail object to the touch point and calls OnSwipe on every pooled choice button under
 * the touch. SubscribeEvents and UnsubscribeEvents must be called in pairs, because the static
 * EasyTouch events otherwise keep calling this object.
 */
using UnityEngine;
using PathologicalGames;

public class SwipeHandler : MonoBehaviour {
	[SerializeField] protected GameObject trail;
	[SerializeField] protected Camera nguiCamera;
	[SerializeField] protected SoundsHook soundPlayer;

	public void SubscribeEvents(){
		EasyTouch.On_SwipeStart += On_SwipeStart;
		EasyTouch.On_Swipe += On_Swipe;
		EasyTouch.On_SwipeEnd += On_SwipeEnd;
	}

	public void UnsubscribeEvents(){
		EasyTouch.On_SwipeStart -= On_SwipeStart;
		EasyTouch.On_Swipe -= On_Swipe;
		EasyTouch.On_SwipeEnd -= On_SwipeEnd;
	}
	
	private void On_SwipeStart(Gesture gesture){
	}
	
	private void On_Swipe(Gesture gesture){
		soundPlayer.SFXNinjaSlashSound();
		trail.transform.position = gesture.GetTouchToWorldPoint(5);
		Debug.Log("TouchToWorldPoint" + gesture.GetTouchToWorldPoint(0));
		Debug.Log("deltaPosition" + gesture.deltaPosition);
		Debug.Log("position" + gesture.position);

		for(int i =0; i < PathologicalGames.PoolManager.Pools["ChoicesPool"].Count; ++i)
		{
			// The check runs on every swipe update, so one choice can get OnSwipe and the chop
			// sound several times while the touch stays over it.
			if(gesture.IsOverRectTransform (PathologicalGames.PoolManager.Pools["ChoicesPool"][i].rectTransform(), nguiCamera))
			{
				soundPlayer.SFXNinjaChopSound();
				PathologicalGames.PoolManager.Pools["ChoicesPool"][i].GetComponent<ChoiceButton>().OnSwipe();
			}
		}
	}
	
	private void On_SwipeEnd(Gesture gesture){
		float angle = gesture.GetSwipeOrDragAngle();
	}


}
