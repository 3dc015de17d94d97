/*
 * Shows popups spawned from the "Popup" pool in three separate slots: one modal window, one timed
 * notification and one loading popup. Each show method returns without doing anything while its
 * slot is filled. PreparePopup stores either an int or a string callback. AddButton then routes
 * each button click through an NGUI EventDelegate to ButtonPressed, which hides the window and
 * then calls the stored callback. A notification plays its "enter" tween, and after the given
 * seconds OnHideNotification plays "exit" and despawns it when that tween completes. Showing a
 * modal window first removes any loading popup.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.UI;
using DG.Tweening;
using UnityEngine.Events;
using PathologicalGames;

namespace Elnovex{
  public class GoodPopupManager : ElnovexSingleton<GoodPopupManager> {		
	 /// <summary>
	 /// Raised by PreparePopup with the spawned window's GameObject name. It is static, so
	 /// subscribers attach to the class rather than to an instance.
	 /// </summary>
	 public delegate void PopupStartedDelegate(string popup);
	 public static event PopupStartedDelegate OnPopupStarted;
	
	 public delegate void PopupEndedDelegate(string popup);
	 /// <summary>
	 /// Raised by HidePopup while currentPopup is still set, so handlers receive its name.
	 /// </summary>
	 public static event PopupEndedDelegate OnPopupEnded;
	
    /// <summary>
    /// The loading popup and modal windows share this backdrop, and hiding either one turns it off.
    /// </summary>
    [SerializeField] protected UISprite overlay;
    [SerializeField] protected Transform groupParent;

    /// <summary>
    /// After PreparePopup, at most one of these two is non-null, and ButtonPressed uses that to
    /// choose between reporting a button index or the input text.
    /// </summary>
    protected UnityAction<int> buttonCallbackMethod;
    protected UnityAction<string> inputCallbackMethod;

    /// <summary>
    /// Each slot is filled by its Prepare method and cleared by the matching hide method, which
    /// lets the next popup of that kind through.
    /// </summary>
    protected GoodPopupWindow currentPopup;
    protected GoodPopupTimed currentTimed;
    protected GoodPopupLoading currentLoading;
	
	/// <summary>
	/// Timed notifications are not counted here.
	/// </summary>
	public bool HasPopupActive {
		get { return currentPopup != null || currentLoading != null; }
	}

	public bool HasLoadingPopupActive {
		get { return currentLoading != null; }
	}
	

	/// <summary> 
	/// Sets up our singleton
	/// <summary> 
	protected override void Awake () {
		base.Awake();
	}
      
    #region Display Methods
    /// <summary> 
    /// Displays our loading popup
    /// <summary> 
	public void ShowLoadingPopup(string text = ""){
        if(currentLoading != null) return;

		// Spawn the popup
		PrepareLoading("loading-popup", text);
		ShowOverlay();
	}
	
    /// <summary> 
    /// Removes our loading popup, if showing
    /// <summary> 
	public void HideLoadingPopup(){
		if(currentLoading == null) return;
		
		// The popup goes back to the pool instead of being destroyed, so the same instance can be
		// spawned again later.
		PoolManager.Pools["Popup"].Despawn(currentLoading.transform);
		NGUITools.SetActive(overlay.gameObject, false);
		currentLoading = null;
	}
    

    /// <summary> 
    /// Displays a popup with a single button
    /// <summary> 
    public void ShowErrorPopup(string text, string button1Text, UnityAction<int> buttonCallbackMethod){
		Debug.Log("ShowErrorPopup");
      	// If a window is already showing, this request is dropped and its callback never runs.
      	if(currentPopup != null) return;

    	GoodPopupWindow window = PreparePopup("error-popup", text, buttonCallbackMethod);
		// The index 0 given here is the value the callback receives when this button is clicked.
		AddButton(window.Buttons[0], 0, button1Text);
		
		ShowPopup();
	}

    public void ShowRewardsPopup(string text, string button1Text, UnityAction<int> buttonCallbackMethod)
    {
        Debug.Log("ShowErrorPopup");
        if (currentPopup != null) return;

        GoodPopupWindow window = PreparePopup("reward-popup", text, buttonCallbackMethod);
        AddButton(window.Buttons[0], 0, button1Text);

        ShowPopup();
    }

    /// <summary> 
    /// Displays a popup with a single input field
    /// <summary> 
    public void ShowInputPopup(string text, string button1Text, string placeholderPrompt, string defaultInputText, UnityAction<string> inputCallbackMethod){
		Debug.Log("ShowInputPopup");
      	if(currentPopup != null) return;

    	// Because the callback here is a string action, ButtonPressed passes the typed text
    	// instead of a button index.
    	GoodPopupWindow window = PreparePopup("input-popup", text, inputCallbackMethod);
		AddButton(window.Buttons[0], 0, button1Text);

		// The input-popup prefab must carry a GoodPopupInput component, or this cast gives null.
		GoodPopupInput input = window as GoodPopupInput;
		AddInput(input.input, placeholderPrompt, defaultInputText);
		
		ShowPopup();
	}

    /// <summary> 
    /// Displays a popup with two buttons
    /// <summary> 
    public void ShowConfirmationPopup(string text, string title, string button1Text, string button2Text, UnityAction<int> buttonCallbackMethod){
      	Debug.Log("ShowConfirmationPopup");
      	if(currentPopup != null) return;

      	GoodPopupWindow window = PreparePopup("confirmation-popup", text, buttonCallbackMethod);
		window.TitleText = title;
		AddButton(window.Buttons[0], 0, button1Text);
		// The first button reports 0 and the second reports 1, so a callback receiving 1 means the
		// second button was pressed.
		AddButton(window.Buttons[1], 1, button2Text);
    
		ShowPopup();
    }
	
    /// <summary> 
    /// Displays a popup that goes off on a timer -- no user interaction here
    /// <summary> 
    public void ShowNotificationPopup(string prefab, string text, float seconds, string spriteName = ""){	    
	    if(currentTimed != null) return;

		var popup = PrepareTimed(prefab);
		
		popup.BodyText = text;
		// With the default empty sprite name the icon is left unchanged; a non-empty name requires
		// the prefab to be a GoodPopupNotification.
		if(spriteName != string.Empty){
	      GoodPopupNotification notification = popup as GoodPopupNotification;
	      notification.IconSpriteName = spriteName;
	    }

	    ShowNotification(popup);

	    // Invoke finds the method by its name string, so renaming OnHideNotification would
	    // silently stop the timer.
	    Invoke("OnHideNotification", seconds);
    }
    
    /// <summary> 
    /// Shows a popup that goes off on a timer
    /// <summary> 
    public void ShowNotification(GoodPopupTimed popup){
	    // Rewinding first resets a reused pooled instance to its starting pose before the enter
	    // tween plays.
	    popup.GetComponent<DOTweenAnimation>().DORewind();
      	popup.GetComponent<DOTweenAnimation>().DOPlayById("enter");
    }
    
    // Called on a timer
    public void OnHideNotification(){
	    
	    // This relies on the second DOTweenAnimation component, in component order, being the one
	    // whose completion should despawn the popup.
	    List<DOTweenAnimation> animations = currentTimed.GetComponents<DOTweenAnimation>().ToList();
	    
	    Debug.Log("animations: " + animations.Count);
	    Debug.Log("animation name: " + animations[1].id);
	    
	    // Replacing the listeners rather than adding to them keeps a reused instance from calling
	    // HideNotification more than once.
	    animations[1].onComplete.RemoveAllListeners();
	    animations[1].onComplete.AddListener(HideNotification);
	    
	    currentTimed.GetComponent<DOTweenAnimation>().DOPlayById("exit");
    }
    
    private void HideNotification(){
	    Debug.Log("HideNotification");
	    // Clearing the slot after the despawn lets ShowNotificationPopup accept the next
	    // notification.
	    PoolManager.Pools["Popup"].Despawn(currentTimed.transform);
	    currentTimed = null;
    }
    
    
    
    /// <summary> 
    /// Display our current popup
    /// <summary> 
    public void ShowPopup(){
		// Hide our loading if we need to
		if(currentLoading != null){
			// The loading popup and a modal window never show together, so the loading popup is
			// removed first.
			HideLoadingPopup();
		}
	
		currentPopup.GetComponent<DOTweenAnimation>().DOPlay();
		ShowOverlay();
    }

    /// <summary> 
    /// Displays the popup backdrop
    /// <summary> 
    public void ShowOverlay(){
		NGUITools.SetActiveSelf(overlay.gameObject, true);
    }
    #endregion
    
    #region Action Methods
    /// <summary> 
    /// Removes the popup from view
    /// <summary> 
	public void HidePopup(){
		Debug.Log("HidePopup");
    	if(currentPopup == null) return;
    	
    	// The tween is rewound before the despawn, so the instance is in its initial state the
    	// next time it is spawned.
    	currentPopup.GetComponent<DOTweenAnimation>().DORewind();
    	PoolManager.Pools["Popup"].Despawn(currentPopup.transform);
		NGUITools.SetActive(overlay.gameObject, false);
		
		if(OnPopupEnded != null) OnPopupEnded(currentPopup.name);
		currentPopup = null;
	}
	#endregion
	
	#region Spawning methods
    public GoodPopupTimed PrepareTimed(string prefabString){
		Transform popup = PoolManager.Pools["Popup"].Spawn(prefabString, new Vector3(-1f, 0.8f), Quaternion.identity);	
		GoodPopupTimed goodPopup = popup.GetComponent<GoodPopupTimed>();
		
		// Set the current popup window
		currentTimed = goodPopup;
		return goodPopup;

	}
    
    public GoodPopupLoading PrepareLoading(string prefabString, string text){
		Transform popup = PoolManager.Pools["Popup"].Spawn(prefabString, new Vector3(0f, 0f), Quaternion.identity);	
		GoodPopupLoading goodPopup = popup.GetComponent<GoodPopupLoading>();
		goodPopup.TitleText = text;
		
		// Set the current popup window
		currentLoading = goodPopup;
		return goodPopup;
	}
	
    public GoodPopupWindow PreparePopup(string prefabString, string text, Delegate callbackMethod){
		Transform popup = PoolManager.Pools["Popup"].Spawn(prefabString, new Vector3(-1f, 0f), Quaternion.identity);
		GoodPopupWindow goodPopup = popup.GetComponent<GoodPopupWindow>();
		goodPopup.BodyText = text;
		
		// Both callbacks are cleared first, so a callback left from the previous window cannot
		// fire for this one.
		buttonCallbackMethod = null;
		inputCallbackMethod = null;
		// A delegate of any other type leaves both callbacks null, and the buttons then only close
		// the window.
		if(callbackMethod is UnityAction<int>){
			buttonCallbackMethod = callbackMethod as UnityAction<int>;
		}else if(callbackMethod is UnityAction<string>){
			inputCallbackMethod = callbackMethod as UnityAction<string>;
		}
		
		if(OnPopupStarted != null) OnPopupStarted(goodPopup.name);
		currentPopup = goodPopup;
		
		return goodPopup;
    }
	#endregion

	#region Utility Method
	public void AddButton(UIButton button, int buttonIndex, string buttonText){
		// The button's label must be its first child.
		button.transform.GetChild(0).GetComponent<UILabel>().text = buttonText;

		// NGUI looks up ButtonPressed by name, and its single int parameter is filled with the
		// index. Set replaces any existing click handlers, so pooled buttons don't pile up
		// delegates.
		EventDelegate buttonDelegate = new EventDelegate(this, "ButtonPressed");
		buttonDelegate.parameters[0].value = buttonIndex;
		EventDelegate.Set(button.onClick, buttonDelegate);
	}
	
	public void AddInput(UIInput input, string placeholderPrompt, string defaultInputText){
		input.value = defaultInputText;
		input.defaultText = placeholderPrompt;
	}
	
	public void ButtonPressed(int buttonIndex){
		// The window is read before HidePopup clears currentPopup, so the typed text can still be
		// taken from the despawned instance.
		GoodPopupInput input = currentPopup as GoodPopupInput;
		HidePopup();
		// Example: on a confirmation popup, pressing the second button hides the window and then
		// calls buttonCallbackMethod(1).
		if(buttonCallbackMethod != null) buttonCallbackMethod(buttonIndex);
		else if(inputCallbackMethod != null) inputCallbackMethod(input.input.value);
	}
	#endregion
	
  }
}
