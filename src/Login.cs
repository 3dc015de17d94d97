/*
 * Runs phone-number registration as a small state machine. SubmitRegData sends the number through
 * JsonHandler and sets curRegState to REGISTER_MIN. UpdateResult reads each reply from
 * JsonHandler's dataBank and advances the state to VERIFY_CODE and then VERIFY_SUBSCRIPTION. The
 * StartSessionTimerTimeout coroutine is started by name after a valid code and stopped on the
 * subscription reply or on known error text. Panels are switched by alpha, not by activating
 * objects.
 */
using UnityEngine;
using System;

public class Login : MonoBehaviour {
	
	[SerializeField] private UIPanel registerPanel;
	[SerializeField] private UIPanel loginPanel;
	[SerializeField] private UIButton cancelButton;
	
	[SerializeField] private GameObject registerHud;
	[SerializeField] private GameObject verifyHud;
	
	[SerializeField] private UIButton submitregbtn;
	[SerializeField] private UIInput MINinputfield;
	
	[SerializeField] private UIButton submitverifybtn;
	[SerializeField] private UIInput verifycodefield;

	[SerializeField] private GameObject loadingDummy;

	public JSPCallParams jspCallParams;
	
	/// <summary>
	/// UpdateResult acts only on REGISTER_MIN, VERIFY_CODE and VERIFY_SUBSCRIPTION; the other
	/// states do nothing there.
	/// </summary>
	public enum RegistrationState{
		IDLE = 0,
		REGISTER_MIN,
		VERIFY_CODE,
		VERIFY_SUBSCRIPTION,
		LOGIN_FB,
		REGISTRATION_DONE,
		MYSTERYBOX_REWARD,
		UPDATE_HEARTCOUNT,
	};
	
	/// <summary>
	/// Records which request the next reply answers; UpdateResult branches on it.
	/// </summary>
	RegistrationState curRegState = RegistrationState.IDLE;
	
	
	// Use this for initialization
	void Start () {
		
	}
	
	// Update is called once per frame
	void Update () {
		
	}
	
	public void onPressRegister() {
	}
	
	public void onPressCancel() {
		registerPanel.alpha = 0;
		loginPanel.alpha = 1;
	}
	
	public void SubmitRegData() {
		// Only a value of exactly 11 characters is sent; any other length logs and sends nothing.
		if (MINinputfield.value.Length == 11 && MINinputfield != null) {
			print("OnRegistrationButton: " + MINinputfield);
			
			jspCallParams.transType = "4";
			jspCallParams.number = MINinputfield.value.ToString();
			jspCallParams.ticketCount = "0";
			// Codes are left empty because no verification code exists at the number-registration
			// step.
			jspCallParams.codes = string.Empty;
			jspCallParams.deviceIdentifier = SystemInfo.deviceUniqueIdentifier;
			
			// The receiver and state are set before CallJSP, so the reply reaches this object and
			// is handled as REGISTER_MIN.
			JsonHandler.Instance.receiver = this.gameObject;
			curRegState = RegistrationState.REGISTER_MIN;
			JsonHandler.Instance.CallJSP(jspCallParams);
			
			print(MINinputfield.value.ToString());	
		}
		else {
			print("MIN nil");
		}
	}
	
	public void OnSubmitVerifyButton() {
		Debug.Log("Verify Code");
		
		if (verifycodefield.value == null) {
			Debug.Log("value null");
			return;
		}
		
		loadingDummy.SetActive(true);
		print("please put username");
	}
	
	#region Errors
	public void UpdateResult() {
		// Error text is checked before the state switch, so "multiple" or "Not a Smart Number"
		// stops the timer and leaves curRegState unchanged for a retry of the same step.
		if(JsonHandler.Instance.dataBank.OK.Contains("multiple")){
			StopCoroutine("StartSessionTimerTimeout");
			MultipleDeviceLogin();
			return;
		}
		if(JsonHandler.Instance.dataBank.OK.Contains("Not a Smart Number")){
			StopCoroutine("StartSessionTimerTimeout");
			return;
		}

		switch (curRegState)
		{
			case RegistrationState.REGISTER_MIN:
				curRegState = RegistrationState.VERIFY_CODE;
				break;
			case RegistrationState.VERIFY_CODE:
				// An "Invalid code" reply keeps the state at VERIFY_CODE, so the next reply is
				// again treated as a code check.
				if(JsonHandler.Instance.dataBank.OK.Contains("Invalid code")){
					return;
				}

				// Registration is stored as complete before the subscription check starts.
				PlayerPrefs.SetInt("SuccessfullyRegistered", 1);
				StartCoroutine("StartSessionTimerTimeout");
				
				curRegState = RegistrationState.VERIFY_SUBSCRIPTION;
				break;
			case RegistrationState.VERIFY_SUBSCRIPTION:
				StopCoroutine("StartSessionTimerTimeout");

				// For trial "4", IsSubscribed is written only when the key is absent, so an
				// existing value is never overwritten; other trial values change nothing.
				if(JsonHandler.Instance.dataBank.trial == "4"){
					if(PlayerPrefs.HasKey("IsSubscribed") == false){
						PlayerPrefs.SetString("IsSubscribed", "TRUE");
					}else{

					}
				}else if(JsonHandler.Instance.dataBank.trial == "3"){
				}

				break;
			case RegistrationState.LOGIN_FB:
				{
				break;
				}
			case RegistrationState.REGISTRATION_DONE:
				break;
			case RegistrationState.MYSTERYBOX_REWARD:
				break;
			case RegistrationState.UPDATE_HEARTCOUNT:
				break;
			// IDLE ends up here and only stops the session timer.
			default:
				StopCoroutine("StartSessionTimerTimeout");
				break;
			}
	}
	#endregion
	
	public void ReceiveErrorMessage(){

	}
	
	public void MultipleDeviceLogin(){

	}
	
	public void SessionTimeout(){

	}
}
