/*
 * Drives one NGUI modal popup and a separate context popup of sprite buttons. Each Show call runs
 * PreparePopup, which clears the previous buttons and input, converts highlight color tags, opens
 * the panel and stores one callback. AddButton then adds one button per label, and each button
 * calls ButtonPressed with its index. Both popups share the int callback field, so whichever
 * opened last owns it. Panels with an Animator open and close through its "open" bool and are
 * deactivated only once the "Closed" state is reached.
 */
using UnityEngine;

using System.Collections;
using System.Collections.Generic;
using System;
using UnityEngine.UI;
using UnityEngine.Events;

namespace Elnovex
{
	public class PopupManagerNGUI : ElnovexSingleton<PopupManagerNGUI>
	{
		#region Editor Section

		[Tooltip("The popup panel GameObject that will be activated when popups are shown")]
		public GameObject popupPanel;
		[Tooltip("The RectTransform in the popup panel that buttons will be parented to when they are instantiated")]
		public UIGrid popupButtonParent;
		[Tooltip("The prefab that will be instantiated when buttons are added to the popup panel")]
		public GameObject popupButtonPrefab;
		[Tooltip("The Text component that holds the main text of the popup panel")]
		public UILabel textWidget;
		[Tooltip("The InputField component that will be used for input popups")]
		public UIInput inputWidget;
		[Tooltip("A highlight text color that can be universally adjusted across all popup text. Highlight your text by using the <color=highlight> tag")]
		public Color textHighlightColor;

		[Tooltip("The context popup panel GameObject that will be activated when context popups are shown")]
		public GameObject contextPopupPanel;
		[Tooltip("The RectTransform in the context popup panel that buttons will be parented to when they are instantiated")]
		public UIGrid contextButtonParent;
		[Tooltip("The prefab that will be instantiated when buttons are added to the context popup panel")]
		public GameObject contextButtonPrefab;
		#endregion

		/// <summary>
		/// Hash of the Animator bool "open", used by OpenPanel, ClosePanel and
		/// DeactivateAfterTransition.
		/// </summary>
		protected int openParamID;
		protected Transform contextPopupAnchor;

		/// <summary>
		/// Shared by the main and context popups. After PreparePopup or ShowContextPopup, at most
		/// one of this and inputCallbackMethod is non-null.
		/// </summary>
		protected UnityAction<int> callbackMethod;
		protected UnityAction<string> inputCallbackMethod;

		protected override void Awake ()
		{
			base.Awake ();
			openParamID = Animator.StringToHash ("open"); // preloads the int so we don't have to convert every frame
			contextPopupAnchor = contextButtonParent.transform;
		}

		#region public

		public void ShowPopup (string text)
		{
			ShowPopup (text, null);
		}

		public void ShowPopup (string text, UnityAction<int> callbackMethod)
		{
			ShowPopup (text, "OK", callbackMethod);
		}

		public void ShowPopup (string text, string buttonText, UnityAction<int> callbackMethod)
		{
			PreparePopup (text, callbackMethod);
			AddButton (0, buttonText);
		}

		public void ShowPopup (string text, string button1Text, string button2Text, UnityAction<int> callbackMethod)
		{
			PreparePopup (text, callbackMethod);
			AddButton (0, button1Text);
			AddButton (1, button2Text);
		}

		public void ShowPopup (string text, string button1Text, string button2Text, string button3Text, UnityAction<int> callbackMethod)
		{
			PreparePopup (text, callbackMethod);
			AddButton (0, button1Text);
			AddButton (1, button2Text);
			AddButton (2, button3Text);
		}

		/// <summary>
		/// Shows text only. No AddButton call runs, so the button grid stays inactive and nothing
		/// can close the popup but HidePopup or another Show call.
		/// </summary>
		public void ShowLoadingScreen (string loadingText)
		{
			PreparePopup (loadingText, null);
		}

		/// <summary>
		/// The string callback goes into inputCallbackMethod, so the button reports the input text
		/// instead of an index. The input is shown after PreparePopup, which hides it for other
		/// popups.
		/// </summary>
		public void ShowInputPopup (string mainText, string placeholderPrompt, string defaultInputText, string buttonText, UnityAction<string> callbackMethod)
		{
			PreparePopup (mainText, callbackMethod);
			AddButton (0, buttonText);
			inputWidget.gameObject.SetActive(true);
			inputWidget.value = defaultInputText;
			inputWidget.defaultText = placeholderPrompt;
		}

		public void HidePopup ()
		{
			// destroy the now-unnecessary popup buttons
			Debug.Log("HidePopup1: "+popupButtonParent.GetChildList().Count);
			// Each button is detached before Destroy because Destroy only takes effect at the end
			// of the frame, and the grid would otherwise still hold the buttons.
			foreach(Transform child in popupButtonParent.GetChildList()){
				popupButtonParent.RemoveChild(child);
				Destroy (child.gameObject);
			}
			Debug.Log("HidePopup2: "+popupButtonParent.GetChildList().Count);
			ClosePanel (popupPanel);
		}

		/// <summary>
		/// Button i shows buttonSprites[i] and reports i. The stored callback replaces any callback
		/// the main popup held; an empty array opens the panel with no buttons.
		/// </summary>
		public void ShowContextPopup (RectTransform rt, Sprite[] buttonSprites, UnityAction<int> callbackMethod)
		{
			for (int i = 0; i < buttonSprites.Length; i++) {
				AddContextButton (i, buttonSprites [i]);
			}

			contextPopupAnchor.transform.position = rt.position;
			OpenPanel (contextPopupPanel);

			inputCallbackMethod = null;
			this.callbackMethod = callbackMethod;
		}

		public void HideContextPopup ()
		{
			// destroy the now-unnecessary popup buttons
			foreach (Transform child in contextButtonParent.GetChildList()) {
				Destroy (child.gameObject);
			}

			ClosePanel (contextPopupPanel);
		}
		#endregion

		#region internal

		/// <summary>
		/// Takes a plain Delegate so one method accepts both callback types. The is-checks pick the
		/// field, and null or any other delegate type leaves both fields null.
		/// </summary>
		protected void PreparePopup (string text, Delegate callbackMethod)
		{
			// Destroys the buttons and hides the input left by the previous popup. AddButton reactivates
			// the grid, so a loading screen shows text only.
			foreach(Transform child in popupButtonParent.GetChildList()){
				popupButtonParent.RemoveChild(child);
				Destroy (child.gameObject);
			}
			NGUITools.SetActive(popupButtonParent.gameObject, false);
			inputWidget.gameObject.SetActive(false);

			// format the color tags to rich text
			text = text.Replace("<color=highlight>", ColorToRichTextTag(textHighlightColor));
			text = text.Replace("</color>", "[-]");
			textWidget.text = text;
			Debug.Log("text: "+text);
			// open the popup panel
			OpenPanel (popupPanel);

			// register the callback method, which can be for the inuput field or the buttons
			this.callbackMethod = null;
			inputCallbackMethod = null;
			if (callbackMethod is UnityAction<int>) {
				this.callbackMethod = callbackMethod as UnityAction<int>;
			} else if (callbackMethod is UnityAction<string>) {
				inputCallbackMethod  = callbackMethod as UnityAction<string>;
			}
		}

		/// <summary>
		/// Scales each RGB channel to 0–255, rounds it and writes it as two uppercase hex digits;
		/// alpha is ignored. For example, 0.2 gives 51, written "33".
		/// </summary>
		protected string ColorToRichTextTag (Color c)
		{
			int red = Mathf.RoundToInt (c.r * 255);
			int green = Mathf.RoundToInt (c.g * 255);
			int blue = Mathf.RoundToInt (c.b * 255);

			return "[" + red.ToString ("X2") + green.ToString ("X2") + blue.ToString ("X2") + "]";
		}

		protected void AddButton (int buttonIndex, string buttonText)
		{
			// Re-shows the grid that PreparePopup hid, so only popups with buttons display it.
			if(!popupButtonParent.gameObject.activeSelf)
				NGUITools.SetActive(popupButtonParent.gameObject, true);

			GameObject btnGO = NGUITools.AddChild(popupButtonParent.gameObject, popupButtonPrefab);
			popupButtonParent.repositionNow = true;
			// add an onClick event to the Button that invokes the popup's callback and hides it.
			btnGO.transform.GetChild(0).GetComponent<UILabel>().text = buttonText;
			// NGUI looks ButtonPressed up by name, so renaming that method breaks every button.
			// Its int parameter is bound to buttonIndex, and Set replaces the prefab's existing
			// onClick entries.
			EventDelegate onClick = new EventDelegate(this, "ButtonPressed");
			onClick.parameters[0].value = buttonIndex;
			EventDelegate.Set(btnGO.GetComponent<UIButton>().onClick, onClick);
		}

		protected void AddContextButton (int buttonIndex, Sprite buttonSprite)
		{
			GameObject btnGO = Instantiate(contextButtonPrefab);
			// The sprite's asset name must match a sprite name in the UISprite's atlas.
			btnGO.GetComponent<UISprite>().spriteName = buttonSprite.name;
			EventDelegate onClick = new EventDelegate(this, "ContextButtonPressed");
			onClick.parameters[0].value = buttonIndex;
			EventDelegate.Set(btnGO.GetComponent<UIButton>().onClick, onClick);

			contextButtonParent.AddChild(btnGO.transform);
		}

		protected void OpenPanel (GameObject panel)
		{
			Animator animator = panel.GetComponent<Animator> ();
			NGUITools.SetActive(panel, true);
			if (animator != null) {
				animator.SetBool (openParamID, true);
			}
		}

		protected void ClosePanel (GameObject panel)
		{
			// An already hidden panel gets no close animation and no coroutine.
			if(!panel.activeSelf) return;

			Animator animator = panel.GetComponent<Animator> ();
			if (animator != null) {
				animator.SetBool (openParamID, false);
				StartCoroutine (DeactivateAfterTransition (animator));
			} else {
				panel.SetActive (false); // close it
			}
		}

		protected IEnumerator DeactivateAfterTransition (Animator panelAnimator)
		{
			bool closedStateReached = false;
			bool wantToClose = true;
			// Checks once per frame. The loop ends when layer 0 settles in "Closed", or when
			// "open" is set true again by a reopen, in which case the panel stays active.
			while (!closedStateReached && wantToClose) {
				if (!panelAnimator.IsInTransition (0))
					closedStateReached = panelAnimator.GetCurrentAnimatorStateInfo (0).IsName ("Closed");

				wantToClose = !panelAnimator.GetBool (openParamID);

				yield return null;
			}

			if (wantToClose)
				panelAnimator.gameObject.SetActive (false);
		}

		#endregion

		#region Button handlers

		public void ButtonPressed (int buttonIndex)
		{
			// Hiding first lets a callback open a new popup: OpenPanel sets "open" again, so the
			// pending close coroutine leaves the panel active. An input popup always reports its
			// text, never the index.
			HidePopup ();

			if (inputCallbackMethod != null) {
				inputCallbackMethod(inputWidget.text);
			} else if (callbackMethod != null) {
				callbackMethod (buttonIndex);
			}
		}

		public void ContextButtonPressed (int buttonIndex)
		{
			HideContextPopup ();

			if (callbackMethod != null) {
				callbackMethod (buttonIndex);
			}
		}
		#endregion
	}
}
