/*
 * Drives the mobile-number registration and subscription screens. The player enters a number, then
 * submits a verification code, and the subscription status decides whether to load the login
 * scene, show a popup, or offer a telco check and promo code. Each server request fills the shared
 * JsonHandler jspCallParams, sets curRegState and calls CallJSP. UpdateResult then reads the reply
 * from JsonHandler's dataBank and branches on curRegState. A request leaves the fields it does not
 * set, such as number on resend, as they are in the shared object. PlayerPrefs keys keep the saved
 * number and the registration and subscription flags across runs.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Elnovex;

public class Subscription : MonoBehaviour {

	//REGISTRATION PANEL//
	[SerializeField] GameObject registerHud;
	[SerializeField] UIButton submitregbtn;
	/// <summary>
	/// TapSubmitMIN accepts this value only when it has 11 characters and starts with "09".
	/// </summary>
	[SerializeField] UIInput MINinputfield;

	//VERIFICATION PANEL//
	[SerializeField] GameObject verifyHud;
	[SerializeField] UIButton submitverifybtn;
	/// <summary>
	/// Disabled while an error popup is open, and re-enabled by the popups' okay handlers.
	/// </summary>
	[SerializeField] UIInput verifycodefield;

	////popup for subscr n registration
	[SerializeField] GameObject popupHud;
	[SerializeField] GameObject title;
	[SerializeField] UILabel popupLabel;

	[SerializeField] GameObject subsErrorHud;
	[SerializeField] UILabel subsErrorLabel;

	[SerializeField] UIButton termsBtn;
	public UIToggle termsToggle;

	public bool hasFB;

	public GameObject popupErrorHud;
	public GameObject jsonPopup;
	public UILabel popupErrorLabel;

	public UIButton resendBtn;
	/// <summary>
	/// The second error popup, used for the invalid-code message and for the resend charge warning.
	/// </summary>
	public GameObject popupErrorHudNull;
	public UILabel popupErrorLabelNull;

	public GameObject loadingKuyaKim;

	[SerializeField] GameObject bgTexture;

	public string lobbyReward;

	[SerializeField]
	private UIButton resetDB;

	public MysteryBox mbListener;

	public JSPCallParams jspCallParams;

	/// <summary>
	/// Set just before each CallJSP so that UpdateResult knows which request the reply answers.
	/// </summary>
	public RegistrationState curRegState;

	/// <summary>
	/// UpdateResult acts on REGISTER_MIN, VERIFY_CODE, VERIFY_SUBSCRIPTION and AUTO_SUBSCRIBE.
	/// REGISTRATION_DONE only prints, and the other states get no handling.
	/// </summary>
	public enum RegistrationState { 
		IDLE,
		REGISTER_MIN,
		VERIFY_CODE,
		VERIFY_SUBSCRIPTION,
		LOGIN_FB,
		REGISTRATION_DONE,
		MYSTERYBOX_REWARD,
		UPDATE_HEARTCOUNT,
		AUTO_SUBSCRIBE
	}

	#region Telco Check & Promo Code
	/// <summary>
	/// Posted to by CallTelcoCheck. It is hidden in the inspector but still serialized, since it is
	/// public.
	/// </summary>
	[HideInInspector]
	public string telcoCheckURL = "https://203.0.113.10/services/app01/telcocheck/input";
	/// <summary>
	/// Sent as the u and pw form fields of the telco check.
	/// </summary>
	string telcoCheckUser = "YOUR_TELCO_CHECK_USER";
	string telcoCheckPass = "YOUR_TELCO_CHECK_PASSWORD";

	/// <summary>
	/// Posted to by CallCheckPromoCode.
	/// </summary>
	[HideInInspector]
	public string promoCodeUrl = "http://203.0.113.20/services/tropa/game/TropaGameController";

	/// <summary>
	/// ShowPromoCodePopup makes exactly one of these two groups visible, chosen from the telco
	/// check reply.
	/// </summary>
	public GameObject globeItems;
	public GameObject smartItems;
	public UIInput promoCodeInput;
	public GameObject subsButtonPanel;
	public UILabel subsButtonErrorMessage;
	public GameObject subsButtonSuccessHud;
	public GameObject autoSubSuccessHud;
	public UILabel autoSubSuccessMessage;
	/// <summary>
	/// Set after a successful auto-subscribe reply. The next first-time subscription result then
	/// loads the login scene instead of showing the subscribed popup, and the flag is cleared.
	/// </summary>
	bool fromAutoSubscribe;
	public GameObject insuffPopup;
	#endregion

	#region Unity Methods
	/// <summary>
	/// Keeps the screen awake, shows the loading popup for 1.5 seconds, and makes this object
	/// JsonHandler's receiver before any request is sent. A saved number skips registration and
	/// goes straight to a subscription check; otherwise the number-entry panel opens.
	/// </summary>
	void Start()
	{
		Screen.sleepTimeout = SleepTimeout.NeverSleep;

		StartCoroutine (CoShowPopupLoadingStart ());

		JsonHandler.Instance.receiver = this.gameObject;

		if (PlayerPrefs.HasKey("UserMobileNumber"))
		{
			registerHud.SetActive(false);
			print("mobile subscribed");
			Debug.Log(PlayerPrefs.HasKey("UserMobileNumber"));
			CheckSubsription();
			// Set whenever a saved number exists, before the subscription check has replied.
			PlayerPrefs.SetInt("LoggedToFB",1);
			return;
		}
		print("Input MIN");
		ShowPopupRegistration ();
	}

	/// <summary>
	/// Adds 50 to the cached player coin count on each call.
	/// </summary>
	public void FetchCoins()
	{
		OnlineCore.instance.userPlayerData.coins += 50;
	}
	#endregion

	#region Registration
	/// <summary>
	/// Sends the shared request with only transType changed to "1995"; every other field keeps its
	/// current value.
	/// </summary>
	public void ResetDB() {

		JsonHandler.Instance.jspCallParams.transType = "1995";
		JsonHandler.Instance.CallJSP(JsonHandler.Instance.jspCallParams);
	}

	bool didRequestNewCode;

	/// <summary>
	/// Validates the typed number and sends it with resend "0". The verify button is turned off
	/// first and stays off until DisableVerifButtons turns it back on.
	/// </summary>
	public void TapSubmitMIN() {

		GoogleAnalyticsHook.SendScene(Scene.Registration);

		submitverifybtn.isEnabled = false;

		// Example: "09123456789" has 11 characters and starts with "09", so it passes.
		// "9123456789" (10 characters) and "+639123456789" (wrong prefix) both fail and open the
		// error popup. The empty check is already covered by the length check.
		if (MINinputfield.value.Length == 11 && MINinputfield.value != string.Empty && MINinputfield.value.StartsWith("09"))
		{
			print("OnRegistrationButton: " + MINinputfield);
			print(MINinputfield.value.ToString());

			JsonHandler.Instance.jspCallParams.transType = "4";
			JsonHandler.Instance.jspCallParams.number = MINinputfield.value.ToString();
			JsonHandler.Instance.jspCallParams.ticketCount = "2";
			JsonHandler.Instance.jspCallParams.resend = "0";
			JsonHandler.Instance.jspCallParams.deviceIdentifier = SystemInfo.deviceUniqueIdentifier;

			JsonHandler.Instance.CallJSP(JsonHandler.Instance.jspCallParams);

			print("please put username  " + verifycodefield.value.ToString());
			NGUITools.SetActive(loadingKuyaKim, true);

			// UpdateResult uses REGISTER_MIN to swap the number panel for the code panel.
			curRegState = RegistrationState.REGISTER_MIN;
			NGUITools.SetActive(loadingKuyaKim, true);

			NGUITools.SetActive(subsErrorHud, false);

		} else
		{
			Debug.Log(" MIN Error");
			NGUITools.SetActive(popupErrorHud, true);
			popupErrorLabel.text = "Please enter a valid number";
			return;
		}

	}

	/// <summary>
	/// An empty code opens the error popup and locks the terms button, the code field and the
	/// resend button until an okay handler unlocks them. Otherwise the code is sent under
	/// VERIFY_CODE.
	/// </summary>
	public void TapVerifyButton() {

		if (verifycodefield.value == null || verifycodefield.value == string.Empty)
		{

			NGUITools.SetActive(popupErrorHud, true);
			termsBtn.enabled = false;
			verifycodefield.enabled = false;
			resendBtn.isEnabled = false;
			popupErrorLabel.text = "Please enter a valid verification code";
			print("invalid/null verif code");
			return;

		} 

		if (verifycodefield.value != null || verifycodefield.value != string.Empty)
		{
			print("verif state put code");

			GoogleAnalyticsHook.SendScene(Scene.Verification);

			JsonHandler.Instance.jspCallParams.transType = "7";
			// Clearing resend matters because UpdateResult stops early on VERIFY_CODE replies
			// while resend is still "1" from ResendVerifBtn.
			JsonHandler.Instance.jspCallParams.resend = "0";
			JsonHandler.Instance.jspCallParams.codes = verifycodefield.value.ToString();
			JsonHandler.Instance.jspCallParams.deviceIdentifier = SystemInfo.deviceUniqueIdentifier;

			curRegState = RegistrationState.VERIFY_CODE;

			JsonHandler.Instance.CallJSP(JsonHandler.Instance.jspCallParams);
			NGUITools.SetActive(loadingKuyaKim, true);

		}

		NGUITools.SetActive(loadingKuyaKim, true);

	}

	//	//resend btn callback
	public void ResendVerifBtn() {
		// Warns about the charge, then resends with the number already held in jspCallParams.
		// Because resend is set to "1", UpdateResult returns early for the reply.
		NGUITools.SetActive(subsErrorHud, false);
		NGUITools.SetActive(popupErrorHudNull, true);
		popupErrorLabelNull.text = "Warning! One peso will be deducted from your balance upon your second verification code request.";

		JsonHandler.Instance.jspCallParams.transType = "4";
		JsonHandler.Instance.jspCallParams.codes = string.Empty;
		JsonHandler.Instance.jspCallParams.resend = "1";
		JsonHandler.Instance.jspCallParams.deviceIdentifier = SystemInfo.deviceUniqueIdentifier;

		curRegState = RegistrationState.VERIFY_CODE;

		JsonHandler.Instance.CallJSP(JsonHandler.Instance.jspCallParams);
		print("resend button");

		didRequestNewCode = true;
	}

	/// <summary>
	/// Handles each reply found in JsonHandler's dataBank. Two markers are checked first in every
	/// state: "multiple" shows the session-conflict message and "globe" shows an invalid-number
	/// message. Either one stops handling and leaves curRegState unchanged; otherwise the branch
	/// follows curRegState.
	/// </summary>
	public void UpdateResult() {

		print("UPDATE RESULT ______________________SUBSCRIPTIONSCENE");
		// Contains is case-sensitive, so a reply with "Multiple" would not match here.
		if(JsonHandler.Instance.dataBank.OK.Contains("multiple"))
		{
			print("MULTIPLE");
			NGUITools.SetActive(loadingKuyaKim, false);
			NGUITools.SetActive(popupErrorHud, true);
			popupErrorLabel.text = "Another device is using your mobile number to connect. Press okay to gain control of your game session.";
			return;
		}

		if (JsonHandler.Instance.dataBank.OK.Contains("globe"))
		{
			print("NOT A GLOBE NUMBER!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!");
			NGUITools.SetActive(loadingKuyaKim, false);
			NGUITools.SetActive(popupErrorHud, true);
			popupErrorLabel.text = "Invalid number.";
			return;
		}

		switch (curRegState) {
			// After a successful number submission, hides the number panel, shows the code panel
			// and moves to VERIFY_CODE, so the next reply is read as a code result.
			case RegistrationState.REGISTER_MIN:
				NGUITools.SetActive(subsErrorHud, false);
				NGUITools.SetActive(registerHud, false);
				NGUITools.SetActive(loadingKuyaKim, false);
				NGUITools.SetActive(verifyHud, true);
				print("REGISTER_MIN State");
				curRegState = RegistrationState.VERIFY_CODE;
			break;
			// The checks run in order: an "Invalid" reply, an empty code field, an empty reply and
			// a pending resend each stop here. Only a reply that passes all four goes on to the
			// subscription check.
			case RegistrationState.VERIFY_CODE:

				print("VERIFY_CODE State");

				if (JsonHandler.Instance.dataBank.OK.Contains("Invalid"))
				{
					NGUITools.SetActive(loadingKuyaKim, false);
					NGUITools.SetActive(popupErrorHudNull, true);
					termsBtn.enabled = false;
					verifycodefield.enabled = false;
					resendBtn.isEnabled = false;
					popupErrorLabelNull.text= "Invalid code.";
					
					
					print("invalid code, verif state");
					return;
				}

				if (verifycodefield.value == null || verifycodefield.value == string.Empty)
				{
					print("input verif code pls");
					return;
				}

				if (JsonHandler.Instance.dataBank.OK == string.Empty || JsonHandler.Instance.dataBank.OK == null)
				{
					NGUITools.SetActive(loadingKuyaKim, false);
					NGUITools.SetActive(popupErrorHud, true);
					termsBtn.enabled = false;
					verifycodefield.enabled = false;
					resendBtn.isEnabled = false;
					popupErrorLabel.text= "Enter code.";
					print("nil code , verif state");
					return;

				}

				// Replies to ResendVerifBtn land here. Returning keeps the code panel open so the
				// player can type the new code.
				if (JsonHandler.Instance.jspCallParams.resend == "1")
				{
					print("resend verif code");
					return;
				}

				print("|" + JsonHandler.Instance.dataBank.OK + "|");
				NGUITools.SetActive(loadingKuyaKim, false);
				// Chains straight into the subscription request, reusing the number still held in
				// jspCallParams.
				JsonHandler.Instance.jspCallParams.transType = "3";
				JsonHandler.Instance.jspCallParams.ticketCount = "1";
				JsonHandler.Instance.jspCallParams.mode = "2";
				JsonHandler.Instance.jspCallParams.deviceIdentifier = SystemInfo.deviceUniqueIdentifier;

				curRegState = RegistrationState.VERIFY_SUBSCRIPTION;
				JsonHandler.Instance.CallJSP(JsonHandler.Instance.jspCallParams);
				// Saving the number makes Start skip the registration panel on later launches.
				PlayerPrefs.SetString("UserMobileNumber", JsonHandler.Instance.jspCallParams.number);
				print("else, verif state succesful");
			break;
			// A reply of exactly "1" shows the success panel and sets fromAutoSubscribe;
			// OnSubsButtonSuccessOkay then re-runs the subscription check. Any other reply reopens
			// the subscription button panel.
			case RegistrationState.AUTO_SUBSCRIBE:
				NGUITools.SetActive(loadingKuyaKim, false);
				if (JsonHandler.Instance.dataBank.OK == "1")
				{
					autoSubSuccessHud.SetActive(true);
					fromAutoSubscribe = true;
				}
				else
				{
					subsErrorLabel.text = "Server error. Please try again.";
					subsButtonPanel.SetActive(true);
				}
			break;
			// Branches on the reply's trial field. "4", "2", "1" and "5" each get their own
			// handling, and any other value goes to CoShowPopupLoading, which loads the login
			// scene.
			case RegistrationState.VERIFY_SUBSCRIPTION:
				print("verify Subscription " + JsonHandler.Instance.dataBank.trial);

				if (JsonHandler.Instance.dataBank.trial == "4")
				{
					// int.Parse throws if dailyReward is not a whole number, and that stops the
					// rest of this branch.
					PlayerPrefs.SetInt("TicketReward", int.Parse(JsonHandler.Instance.dataBank.dailyReward));
					print(PlayerPrefs.GetInt("TicketReward").ToString());
					// SUBSCRIBE FOR THE FIRST TIME
					if (!PlayerPrefs.HasKey("IsSubscribed"))
					{
						if (!fromAutoSubscribe)
						{
							NGUITools.SetActive(loadingKuyaKim, false);
							NGUITools.SetActive(subsErrorHud, false);
							
							termsBtn.isEnabled = false;
							submitverifybtn.isEnabled = false;
							resendBtn.isEnabled = false;
							PlayerPrefs.SetInt("SuccessfullyRegistered", 1);
							// IsSubscribed is only ever tested with HasKey, so any stored value
							// counts on later replies.
							PlayerPrefs.SetString("IsSubscribed", "TRUE");
							
							NGUITools.SetActive(popupHud, true);
							GoogleAnalyticsHook.SendScene(Scene.SubscriptionPopup);
							subsButtonPanel.SetActive(false);
							popupLabel.text = "You are subscribed to Trivia Time with Kuya Kim. Keep on playing to get a chance to win awesome prizes!";
						}
						else
						{
							// When coming from the auto-subscribe success panel, the popup is
							// skipped and the login scene loads directly.
							StopAllCoroutines();
							NGUITools.SetActive(popupHud, false);
							NGUITools.SetActive(loadingKuyaKim, false);
							Application.LoadLevel("AndroidLoginScene");
						}

						// Cleared on both paths, so a later first-time result shows the popup
						// again.
						fromAutoSubscribe = false;
					}

					// ALREADY SUBSCRIBED
					else
					{
						print("user subscribed");
						PlayerPrefs.SetInt("SuccessfullyRegistered", 1);
						NGUITools.SetActive(loadingKuyaKim, false);
						Application.LoadLevel("AndroidLoginScene");
					}

					
				}
				// Subscription expired
				else if (JsonHandler.Instance.dataBank.trial == "2")
				{
					// Asks the telco service which network the saved number belongs to, and that
					// picks which promo-code group is shown.
					CallTelcoCheckRoutine();
				}
				else if (JsonHandler.Instance.dataBank.trial == "1")
				{
					// If SuccessfullyRegistered is already saved, the player goes straight to the
					// login scene. Otherwise the registration popup is shown once and the flags
					// are set, so a later "1" reply skips it.
					if (PlayerPrefs.HasKey("SuccessfullyRegistered"))
					{
						PlayerPrefs.SetInt("SuccessfullyRegistered", 1);
						NGUITools.SetActive(loadingKuyaKim, false);
						Application.LoadLevel("AndroidLoginScene");
					}
					else{
						termsBtn.isEnabled = false;
						submitverifybtn.isEnabled = false;
						resendBtn.isEnabled = false;
						PlayerPrefs.SetInt("SuccessfullyRegistered", 1);
						NGUITools.SetActive(loadingKuyaKim, false);
						
						NGUITools.SetActive(popupHud, true);
						popupLabel.text = "You are now successfully registered to Trivia Time with Kuya Kim. You are now given free access for 3 days.";
						PlayerPrefs.SetString("IsRegistered", "TRUE");
						// With REGISTRATION_DONE, further replies only print; the popup's
						// TapOkayButton then loads the login scene.
						curRegState = RegistrationState.REGISTRATION_DONE;
						subsButtonPanel.SetActive(false);
					}



				}
				else if (JsonHandler.Instance.dataBank.trial == "5")
				{
					// Closes the code panel and shows insuffPopup. OnSubsButtonSuccessOkay hides
					// it and re-runs the subscription check.
					NGUITools.SetActive(loadingKuyaKim, false);
					NGUITools.SetActive(subsErrorHud, false);
					NGUITools.SetActive(verifyHud, false);
					
					termsBtn.isEnabled = false;
					submitverifybtn.isEnabled = false;
					resendBtn.isEnabled = false;
					NGUITools.SetActive(insuffPopup, true);
					popupLabel.text = "Please reload immediately to continue playing!";

				}
				else
				{
					NGUITools.SetActive(loadingKuyaKim, false);
					Debug.Log(JsonHandler.Instance.jspCallParams.number);
					StartCoroutine(CoShowPopupLoading ());
				}
				NGUITools.SetActive(loadingKuyaKim, false);
			break;
			// These states get no reply handling here.
			case RegistrationState.LOGIN_FB:

			break;
			case RegistrationState.REGISTRATION_DONE:

				print("Done registration");

			break;
			case RegistrationState.MYSTERYBOX_REWARD:

			break;
		}

	}
	#endregion

	#region Telco Check Routine
	/// <summary>
	/// Started by name so that StopCoroutine with the same name can end it. The code panel is
	/// hidden and the loading overlay is shown while the request runs.
	/// </summary>
	void CallTelcoCheckRoutine()
	{
		StartCoroutine("CallTelcoCheck");
		NGUITools.SetActive(verifyHud, false);
		NGUITools.SetActive(loadingKuyaKim, true);
	}

	/// <summary>
	/// Posts the credentials and the saved number as form fields and waits for the reply. A network
	/// error reopens the subscription button panel with a server message. Otherwise the trimmed
	/// body is searched for two telco markers, and a body containing neither changes no UI.
	/// </summary>
	IEnumerator CallTelcoCheck()
	{
		string response = string.Empty;

		WWWForm form = new WWWForm();
		form.AddField("u", telcoCheckUser);
		form.AddField("pw", telcoCheckPass);
		form.AddField("n", PlayerPrefs.GetString("UserMobileNumber"));

		WWW callUrl = new WWW(telcoCheckURL, form);
		yield return callUrl;

		// Yielding the WWW waits until it completes, so isDone is already true here.
		if (callUrl.isDone)
		{
			if (!string.IsNullOrEmpty(callUrl.error))
			{
				Debug.Log("ERROR");
				subsButtonErrorMessage.text = "Server Error. Please try again later.";
				subsButtonPanel.SetActive(true);
				NGUITools.SetActive(loadingKuyaKim, false);
			}
			else
			{
				response = callUrl.text.Trim();
				Debug.Log("RESPONSE: " + response);

				// The first marker is tested first, so a body that contains both picks the first
				// group.
				if (response.Contains("globe"))
				{
					ShowPromoCodePopup("GLOBE");
				}
				else if (response.Contains("smart"))
				{
					ShowPromoCodePopup("SMART");
				}
			}
		}

		StopCoroutine("CallTelcoCheck");
	}
	#endregion

	#region Promo Code

	/// <summary>
	/// Hides the button panel and shows the overlay while the promo code is posted.
	/// </summary>
	public void CallPromoCodeCheckRoutine()
	{
		StartCoroutine("CallCheckPromoCode");
		subsButtonPanel.SetActive(false);
		NGUITools.SetActive(loadingKuyaKim, true);
	}

	/// <summary>
	/// Posts the saved number, the typed promo code and a fixed game code. The body is matched by
	/// substring in this order: "0" means success, "812" or "813" means an invalid code, and "811"
	/// means the telco does not qualify. A body matching none leaves the overlay showing and the
	/// panel hidden.
	/// </summary>
	IEnumerator CallCheckPromoCode()
	{
		string gameCode = "TRIVIATIMEWITHKUYAKIM";
		string response = string.Empty;

		WWWForm form = new WWWForm();
		form.AddField("number", PlayerPrefs.GetString("UserMobileNumber"));
		form.AddField("code", promoCodeInput.value);
		form.AddField("game", gameCode);

		WWW callUrl = new WWW(promoCodeUrl, form);

		yield return callUrl;

		if (callUrl.isDone)
		{
			if (!string.IsNullOrEmpty(callUrl.error))
			{
				subsButtonErrorMessage.text = "Server Error. Please try again later.";
				subsButtonPanel.SetActive(true);
				NGUITools.SetActive(loadingKuyaKim, false);
			}
			else
			{
				response = callUrl.text.Trim();
				Debug.Log("RESPONSE: " + response);

				if (response.Contains("0"))
				{
					NGUITools.SetActive(loadingKuyaKim, false);
					subsButtonPanel.SetActive(false);
					subsButtonSuccessHud.SetActive(true);
				}
				else if (response.Contains("812") || response.Contains("813"))
				{
					subsButtonErrorMessage.text = "Invalid Promo Code";
					subsButtonPanel.SetActive(true);
					NGUITools.SetActive(loadingKuyaKim, false);
				}
				else if (response.Contains("811"))
				{
					subsButtonErrorMessage.text = "Telco is not qualified for this promo";
					subsButtonPanel.SetActive(true);
					NGUITools.SetActive(loadingKuyaKim, false);
				}
			}
		}


		StopCoroutine("CallCheckPromoCode");
	}

	/// <summary>
	/// Shared okay handler for the auto-subscribe, promo success and insuffPopup panels. It closes
	/// all three, re-runs the subscription check, and saves the number held in jspCallParams.
	/// </summary>
	public void OnSubsButtonSuccessOkay()
	{
		autoSubSuccessHud.SetActive(false);
		subsButtonSuccessHud.SetActive(false);
		insuffPopup.SetActive(false);
		NGUITools.SetActive(loadingKuyaKim, true);

		JsonHandler.Instance.jspCallParams.transType = "3";
		JsonHandler.Instance.jspCallParams.ticketCount = "1";
		JsonHandler.Instance.jspCallParams.mode = "2";
		JsonHandler.Instance.jspCallParams.deviceIdentifier = SystemInfo.deviceUniqueIdentifier;

		curRegState = RegistrationState.VERIFY_SUBSCRIPTION;
		JsonHandler.Instance.CallJSP(JsonHandler.Instance.jspCallParams);
		PlayerPrefs.SetString("UserMobileNumber", JsonHandler.Instance.jspCallParams.number);
		print("else, verif state succesful");
	}

	/// <summary>
	/// Shows the button panel with exactly one telco group visible. Any other argument only hides
	/// the overlay.
	/// </summary>
	void ShowPromoCodePopup(string telco)
	{
		NGUITools.SetActive(loadingKuyaKim, false);
		switch (telco)
		{
			case "GLOBE":
				subsErrorLabel.text = string.Empty;
				subsButtonPanel.SetActive(true);
				globeItems.SetActive(true);
				smartItems.SetActive(false);
			break;
			case "SMART":
				subsErrorLabel.text = string.Empty;
				subsButtonPanel.SetActive(true);
				globeItems.SetActive(false);
				smartItems.SetActive(true);
			break;
		}
	}

	/// <summary>
	/// Sent under AUTO_SUBSCRIBE, so UpdateResult reads the reply as a plain "1" success flag.
	/// </summary>
	public void AutoSubscribe()
	{
		subsButtonPanel.SetActive(false);
		NGUITools.SetActive(loadingKuyaKim, true);
		
		JsonHandler.Instance.jspCallParams.transType = "2";
		JsonHandler.Instance.jspCallParams.ticketCount = "1";
		JsonHandler.Instance.jspCallParams.mode = "2";
		JsonHandler.Instance.jspCallParams.deviceIdentifier = SystemInfo.deviceUniqueIdentifier;
		
		curRegState = RegistrationState.AUTO_SUBSCRIBE;
		JsonHandler.Instance.CallJSP(JsonHandler.Instance.jspCallParams);
	}

	#endregion

	#region Button Window Calls

	public void GoToTermsAndConditions()
	{
		Application.OpenURL("http://www.games.example/");
	}

	/// <summary>
	/// Mirrors the terms toggle onto the verify submit button. This is the only method here that
	/// turns that button on.
	/// </summary>
	public void DisableVerifButtons()
	{
		if(termsToggle.value)
		{
			submitverifybtn.isEnabled = true;
		}
		else
		{
			submitverifybtn.isEnabled = false;
		}
	}

	/// <summary>
	/// Opens the number-entry panel. curRegState does not change until a number is submitted.
	/// </summary>
	public void ShowPopupRegistration()
	{
		NGUITools.SetActive(registerHud, true);
		NGUITools.SetActive(loadingKuyaKim, false);
		NGUITools.SetActive(subsErrorHud, false);
		print("REGISTER_MIN State");
	}

	/// <summary>
	/// Unlike the other subscription requests, this one takes the number from PlayerPrefs and
	/// leaves ticketCount as it is.
	/// </summary>
	public void CheckSubsription()
	{
		NGUITools.SetActive(subsErrorHud, false);
		NGUITools.SetActive(loadingKuyaKim, true);
		JsonHandler.Instance.jspCallParams.transType = "3";
		JsonHandler.Instance.jspCallParams.mode = "2";
		JsonHandler.Instance.jspCallParams.number = PlayerPrefs.GetString("UserMobileNumber");
		JsonHandler.Instance.jspCallParams.deviceIdentifier = SystemInfo.deviceUniqueIdentifier;

		curRegState = RegistrationState.VERIFY_SUBSCRIPTION;
		JsonHandler.Instance.CallJSP(JsonHandler.Instance.jspCallParams);

	}

	public void ReceiveErrorMessage()
	{

		print("Popup prompt will apear!");

	}

	public void SessionTimeout()
	{
	}

	/// <summary>
	/// Stops every coroutine on this object, including a running telco or promo request, then loads
	/// the login scene.
	/// </summary>
	public void TapOkayButton() {

		StopAllCoroutines();
		NGUITools.SetActive(popupHud, false);
		NGUITools.SetActive(loadingKuyaKim, false);
		Application.LoadLevel("AndroidLoginScene");
	}

	public void GoToSubscription()
	{
		StopAllCoroutines();
		NGUITools.SetActive(subsErrorHud, false);
		NGUITools.SetActive(loadingKuyaKim, false);
		print("goto subscene");
	}

	/// <summary>
	/// Undoes the lock set with the second popup. It re-enables the terms button, the code field
	/// and the resend button, closes the popups, and stays on the current panel.
	/// </summary>
	public void TapOkayErrorButtonNull()
	{
		termsBtn.enabled = true;
		verifycodefield.enabled = true;
		resendBtn.isEnabled = true;
		StopAllCoroutines();
		NGUITools.SetActive(popupHud, false);
		NGUITools.SetActive(loadingKuyaKim, false);
		NGUITools.SetActive(popupErrorHudNull, false);
	}

	/// <summary>
	/// Also unlocks the controls. With SuccessfullyRegistered saved it leaves for the login scene;
	/// otherwise it stays so the player can retry.
	/// </summary>
	public void TapOkayErrorButton()
	{

		termsBtn.enabled = true;
		verifycodefield.enabled = true;
		resendBtn.isEnabled = true;
		if (PlayerPrefs.HasKey("SuccessfullyRegistered"))
		{
			StopAllCoroutines();
			NGUITools.SetActive(popupHud, false);
			NGUITools.SetActive(loadingKuyaKim, false);
			NGUITools.SetActive(popupErrorHud, false);

			Application.LoadLevel("AndroidLoginScene");
		}
		else
		{
			StopAllCoroutines();
			NGUITools.SetActive(popupHud, false);
			NGUITools.SetActive(loadingKuyaKim, false);
			NGUITools.SetActive(popupErrorHud, false);
		}

	}

	/// <summary>
	/// Closes the popups and sends the subscription check again with the saved number.
	/// </summary>
	public void TapJsonPopup()
	{
		StopAllCoroutines();
		NGUITools.SetActive(popupHud, false);
		NGUITools.SetActive(loadingKuyaKim, false);
		NGUITools.SetActive(popupErrorHud, false);
		CheckSubsription();
	}

	#endregion
	
	#region Coroutines

	/// <summary>
	/// Hides the shared loading popup, then loads the login scene.
	/// </summary>
	IEnumerator CoShowPopupLoading()
	{
		StopAllCoroutines();
		ElnovexSingleton<GoodPopupManager>.instance.HideLoadingPopup();
		Application.LoadLevel("AndroidLoginScene");
		bgTexture.SetActive(false);
		yield return null;
	}

	/// <summary>
	/// Shows the shared loading popup for a fixed 1.5 seconds, whatever state any request is in. If
	/// StopAllCoroutines runs before then, the hide call is skipped and the popup stays up.
	/// </summary>
	IEnumerator CoShowPopupLoadingStart()
	{
		ElnovexSingleton<GoodPopupManager>.instance.ShowLoadingPopup("loading");
		yield return new WaitForSeconds(1.5f);
		ElnovexSingleton<GoodPopupManager>.instance.HideLoadingPopup();
	}
	#endregion
}
