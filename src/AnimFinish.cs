/*
 * Animator state behaviour exposing one GameObject field and overriding the state-exit callback.
 */
using UnityEngine;

public class AnimFinish : StateMachineBehaviour {

	public GameObject mysteryboxCollider;
	

	public override void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex){

	}
}
