//--------------------------------------------------------------------------------
// OnlineCoreElement.cs
//--------------------------------------------------------------------------------
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using ExitGames.Client.Photon;
using PlayFab.ClientModels;
using PlayFab;
using Hashtable = ExitGames.Client.Photon.Hashtable;

/// <summary>
/// Base class for all OnlineCore modules.
/// </summary>
public class OnlineCoreElement : MonoBehaviour {

    #region Protected Variables

    /// <summary>
    /// When false, CoTransition loads nothing and simply returns after one frame.
    /// </summary>
    [SerializeField]
    protected bool enableTransitions = true;

    bool isLocked = false;

    public string currentSequence = string.Empty;
    
    /// <summary>
    /// Name of the coroutine RunSafeSequence started. StopSafeSequence stops it by this name, and
    /// empty means none.
    /// </summary>
    public string currentRunning = string.Empty;

    /// <summary>
    /// Cleared by ResetAllFlags, set by a subclass when a scene finishes loading, and polled by
    /// CoTransition.
    /// </summary>
    protected bool isLevelLoaded = false;

    /// <summary>
    /// IsSafe is its negation, and it blocks a second RunSafeSequence while true.
    /// </summary>
    public bool isRunning = false;

    public Coroutine currentCoroutine;

    /// <summary>
    /// String flag names mapped to bool completion states. AddFlags registers them, and CheckFlag
    /// and UnCheckFlag set them.
    /// </summary>
    private Hashtable finishedFlags = new Hashtable();

    #endregion


    #region Public Properties

    public bool IsLocked
    {
        get
        {
            return false;
        }
    }

    #endregion

    public void Lock()
    {
        isLocked = true;
    }

    public void Unlock()
    {
        isLocked = false;
    }

    #region Protected Functions

    /// <summary>
    /// Does nothing while another sequence runs. The coroutine is started by name, so name must be
    /// an IEnumerator method on this object taking one argument. It should call EndSafeSequence
    /// when done, or IsSafe stays false.
    /// </summary>
    protected void RunSafeSequence(string  name, object param)
    {  
        if (!IsSafe)
            return;

        ResetAllFlags();

        isRunning = true;

        currentRunning = name;

        StartCoroutine(currentRunning, param);
    }

    public void StopSafeSequence()
    {
        if (currentRunning == string.Empty)
            return;

        // StopCoroutine with a string only stops coroutines started by name, which is how
        // RunSafeSequence starts them.
        StopCoroutine(currentRunning);

        currentRunning = string.Empty;

        isRunning = false;
    }

    protected void EndSafeSequence()
    {
        // Clears only isRunning, so currentRunning keeps the name until StopSafeSequence.
        isRunning = false;
    }
    public bool IsSafe
    {
        get
        {
            return isRunning == false;
        }
    }
    protected void ResetFlags()
    {
        // The keys are copied into a list first, because setting values while enumerating the live
        // key collection can invalidate the enumerator. Each key is cast to string.
        foreach (string s in new List<object>(finishedFlags.Keys))
            UnCheckFlag(s);
    }

    protected void CheckFlag(string key)
    {
        finishedFlags[key] = true;
    }

    protected void UnCheckFlag(string key)
    {
        finishedFlags[key] = false;
    }

    protected void AddFlags(string[] flags)
    {
        // New flags start false. A name that is already registered makes Add throw.
        for (int i = 0; i < flags.Length; i++)
            finishedFlags.Add(flags[i], false);
    }

    public virtual void ResetCore()
    {
        // Stops the named sequence first so isRunning is cleared, then StopAllCoroutines ends
        // anything else, such as CoTransition or CoHasJoinedRoom waits.
        ResetAllFlags();
        StopSafeSequence();
        StopAllCoroutines();
    }

    protected virtual void ResetAllFlags()
    {
        // The base only clears isLevelLoaded and leaves finishedFlags untouched.
        isLevelLoaded = false;
        
    }

    #endregion

    #region OnlineCore functions parent

    protected virtual IEnumerator CoTransition(string preLevel, string toLoadLevel)
    {
        // Records the scene being left before loading, so previousScene names the outgoing scene.
        OnlineCore.instance.previousScene = Application.loadedLevelName;

        if (enableTransitions)
        {
            Application.LoadLevel(toLoadLevel);
            while (!isLevelLoaded)
            {
                yield return null;
            }
        }

        yield return null;
    }

    protected virtual IEnumerator CoHasJoinedRoom()
    {
        // Polls once per frame with no timeout, then yields one more frame after the client
        // reports Joined.
        while (OnlineCore.instance.multiplayer.photonClient.State != ExitGames.Client.Photon.LoadBalancing.ClientState.Joined)
        {
            yield return null;
        }

        yield return null;
    }

    #endregion


    #region Backend functions

    /// <summary>
    /// Invoked when a cloudscript function returns a result from a playfab call.
    /// </summary>
    /// <param name="result">Result.</param>
    protected void OnRunCloudScriptSuccess(RunCloudScriptResult result)
    {
        // Only logs; callers such as OnProcessMoveSuccess decode ResultsEncoded themselves
        // afterward.
        Debug.Log("OnRunCloudScriptSuccess");
        Debug.Log("ActionLog: " + result.ActionLog);
        Debug.Log("ResultsEncoded: " + result.ResultsEncoded);
    }

    /// <summary>
    /// Invoked when an error on a cloudscript run or there was an unsucccessful request from the backend.
    /// </summary>
    /// <param name="error">Error.</param>
    protected void OnRunCloudScriptFailed(PlayFabError error)
    {
        Debug.Log("OnRunCloudScriptFailed");
        Debug.Log(error.ErrorMessage);
    }

    #endregion

    #region Menu Operations
    /// <summary>
    /// Resets this instance.
    /// </summary>
    public virtual void Reset()
    {

    }
    #endregion
}
