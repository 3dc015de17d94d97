/*
 * Base class for matchmaking steps: by default a step reports complete and not failed, its hooks
 * do nothing, and subclasses raise OnFailed through TriggerFail.
 */
using UnityEngine;

public class MatchmakingCondition : MonoBehaviour {
	public virtual bool IsComplete {get{return true;}}
	public virtual bool HasFailed {get{return false;}}
	public delegate void Failed(string details);
	

	public event Failed OnFailed;


	public float timeOutDuration = 30.0f; //needs a longer tiemout because slow connections

	protected string loadingText;
	

	public virtual string LoadingText {
		get {
			return "loading";
		}
	}
	
	public virtual void Execute()
	{
		
	}
	
	public virtual void OnComplete()
	{

	}

	public virtual void Revert()
	{
		
	}

	public virtual void Stop()
	{
		
	}

	protected void TriggerFail(string details)
	{
		// The null check skips raising when no listener is attached.
		if(OnFailed != null)
		{
			OnFailed(details);
		}
	}
	
}
