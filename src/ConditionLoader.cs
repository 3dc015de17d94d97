/*
 * Runs a list of matchmaking conditions one at a time and then loads a scene. CoRunLoader calls
 * Execute on each condition and sends its LoadingText to OnUpdatedLoadingText. It then polls
 * IsComplete every frame and calls OnComplete before moving to the next condition. After the last
 * one it stops the shared RequestTimeout, reports "Starting Game", waits loadSceneDelay seconds
 * and loads sceneToLoad. While enabled, any condition's OnFailed event reaches OnFailed, which
 * shows the return-to-lobby popup but does not halt the coroutine.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class ConditionLoader : MonoBehaviour
{
	public ConditionLoader _instance;
	[SerializeField]
	public string sceneToLoad;

	[SerializeField]
	float timeOut;

	[SerializeField]
	public List<ConditionContainer> conditions;

	public bool startOnAwake;

	[SerializeField]
	public float loadSceneDelay = 1;

	public event UpdatedLoadingText OnUpdatedLoadingText;
	public delegate void UpdatedLoadingText (string text);

	void Awake ()
	{
	}

	void Start ()
	{
		// With the flag off, nothing in this class starts the sequence, since RunLoader is
		// private.
		if (startOnAwake) {
			RunLoader ();
		}
	}

	void Update ()
	{
	}

	void RunLoader ()
	{
		StartCoroutine (CoRunLoader ());
	}

	public void OnFailed (string details)
	{
		Debug.Log ("OnFailed-Loader-Need to Exit: " + details);
		OnlineCore.instance.popupCore.ShowReturnToLobbyPopup ();
	}

	void OnEnable ()
	{
		foreach (ConditionContainer container in conditions) {
			foreach (MatchmakingCondition con in container.conditions) {
				con.OnFailed += OnFailed;
			}
		}
	}

	void OnDisable ()
	{
		foreach (ConditionContainer container in conditions) {
			foreach (MatchmakingCondition con in container.conditions) {
				con.OnFailed -= OnFailed;
			}
		}
	}

	void OnDestroy ()
	{
		foreach (ConditionContainer container in conditions) {
			foreach (MatchmakingCondition con in container.conditions) {
				con.OnFailed -= OnFailed;
			}
		}
	}

	IEnumerator CoRunLoader ()
	{
		// Defers the first Execute by one frame, so objects present at scene load have run their
		// Start first.
		yield return null;
		string loadingText = string.Empty;
		foreach (ConditionContainer container in conditions) {
			foreach (MatchmakingCondition c in container.conditions) {
				c.Execute ();
				if (OnUpdatedLoadingText != null) {
					OnUpdatedLoadingText (c.LoadingText);
				}
				// Nothing in this loop limits the wait, so a condition that never completes holds
				// the loader on this step.
				while (!c.IsComplete) {
					yield return null;
				}
				c.OnComplete ();
			}
		}
		// Disarms the timer that conditions arm with SetTime, so a pending timeout cannot fire
		// during the scene delay.
		RequestTimeout.Instance.Stop ();
		loadingText = "Starting Game";
		if (OnUpdatedLoadingText != null) {
			OnUpdatedLoadingText (loadingText);
		}
		// With the default of 1, "Starting Game" stays shown for one second before the load.
		yield return new WaitForSeconds (loadSceneDelay);
		Application.LoadLevel (sceneToLoad);
		yield return null;
	}
}
