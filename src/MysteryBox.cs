/*
 * Runs the online mystery box. TapMysteryBox sends a transaction-type "1" request through
 * JsonHandler, and UpdateResult passes the stored dataBank result to CallMBListener.
 * CallMBListener then either polls PollingCore for a coin or ticket reward or runs CallTelcoCheck
 * before revealing a real-world prize. isReward ties a tap to the next UpdateResult, while
 * isConnect, once cleared by a timeout, sends later taps straight to the no-connection popup. The
 * no-connection, failure and error paths all lead to RetryFetchReward, which re-arms
 * RequestTimeout before polling again.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Elnovex;

public class MysteryBox : MonoBehaviour {
    [SerializeField] protected Animator mbLoop;
    [SerializeField] protected GameObject mbCollider;
    [SerializeField] protected GameObject mysteryBox;
    [SerializeField] protected GameObject mysteryBoxOpen;
    [SerializeField] protected GameObject confettiRed;
    [SerializeField] protected GameObject confettiGreen;
    [SerializeField] protected GameObject confettiMysteryBox;
    [SerializeField] protected GameObject realWorldReward;
    [SerializeField] protected GameObject ticketReward;
    [SerializeField] protected GameObject coinReward;
    [SerializeField] protected GameObject ticketLabel;
    [SerializeField] protected GameObject ticketsLabel;
    [SerializeField] protected GameObject textHud;
    [SerializeField] protected UILabel textValue;
    [SerializeField] protected UILabel cointicketValue;
    [SerializeField] protected UIButton textHudOkayBtn;
    [SerializeField] protected GameObject subheader;
    [SerializeField] protected GameObject subheaderLowerHud;
    [SerializeField] protected GameObject popupHud;

    /// <summary>
    /// TapMysteryBox sets this to the first Subscription found in the scene; FindObjectOfType
    /// returns null when there is none.
    /// </summary>
    public Subscription   subcriptionSub;
    public JSPCallParams    jspCallParams;
    public int coin, 
               ticket;
    /// <summary>
    /// Start rolls each of these once with Random.Range(1, 11), whose integer upper bound is
    /// exclusive, so values run from 1 to 10; coinValue picks the tier in RewardOfflineCoins.
    /// </summary>
    public int randomValue,
               coinValue,
               ticketValue;
    /// <summary>
    /// True from the moment TapMysteryBox sends its request until UpdateResult handles the reply,
    /// and UpdateResult goes on to CallMBListener only while it is true.
    /// </summary>
    public bool isReward;
    /// <summary>
    /// Starts true, and OnRequestTimedOut sets it false; nothing in this class sets it true again,
    /// so after one timeout every later tap takes the offline branch.
    /// </summary>
    public bool isConnect = true;
    /// <summary>
    /// CallTelcoCheckRoutine clears all three, CallTelcoCheck sets them from the response and
    /// rewardType, and CoStartRWConfetti reads them to pick the prize message.
    /// </summary>
    private bool isGlobe, 
                   isLoad, 
                   isGadget; 

    private string telcoCheckUser = "YOUR_TELCO_CHECK_USER"; 
    private string telcoCheckPass = "YOUR_TELCO_CHECK_PASSWORD";

    [HideInInspector]
    public   string telcoCheckURL = "https://203.0.113.10/services/app01/telcocheck/input"; 


    /// <summary>
    /// Makes this object JsonHandler's receiver, rolls the three values, and writes
    /// SuccessfullyRegistered = 1 to PlayerPrefs each time the component starts.
    /// </summary>
    void Start () {
	    JsonHandler.Instance.receiver = this.gameObject;
        randomValue  = UnityEngine.Random.Range(1, 11);
        coinValue    = UnityEngine.Random.Range(1, 11);
        ticketValue  = UnityEngine.Random.Range(1, 11);

        PlayerPrefs.SetInt("SuccessfullyRegistered", 1);
    }

    private void OnEnable()
    {
        PollingCore.OnFetchMysteryBoxReward += OnFetchMysteryBox;
        PollingCore.OnFetchMysterBoxFailed += HandleOnFetchMysterBoxFailed;

        RequestTimeout.OnRequestTimedOut += OnRequestTimedOut;
    }

    private void OnDisable()
    {
        PollingCore.OnFetchMysteryBoxReward -= OnFetchMysteryBox;
        PollingCore.OnFetchMysterBoxFailed -= HandleOnFetchMysterBoxFailed;

        RequestTimeout.OnRequestTimedOut -= OnRequestTimedOut;
    }

    /// <summary>
    /// Repeats the removals done in OnDisable; removing a delegate that is not attached leaves a C#
    /// event unchanged.
    /// </summary>
    private void OnDestroy()
    {
        PollingCore.OnFetchMysteryBoxReward -= OnFetchMysteryBox;
        PollingCore.OnFetchMysterBoxFailed -= HandleOnFetchMysterBoxFailed;

        RequestTimeout.OnRequestTimedOut -= OnRequestTimedOut;
    }

    /// <summary>
    /// Marks the box offline and replaces the loading popup with an error popup whose button goes
    /// through OnNoConnection to RetryFetchReward.
    /// </summary>
    public void OnRequestTimedOut()
    {
        isConnect = false;
        GoodPopupManager.instance.HideLoadingPopup();
        GoodPopupManager.instance.ShowErrorPopup("Please connect to the internet to claim your reward.", "Ok", OnNoConnection);
    }

    public void OnRetryCallback(int idx)
    {
        RetryFetchReward();
    }

    /// <summary>
    /// Stopping RequestTimeout first keeps OnRequestTimedOut from firing after a result has
    /// arrived. When both HasCoinsReward and HasTicketsReward are true, the coin branch wins.
    /// </summary>
    public void OnFetchMysteryBox(MysteryRewardData data)
    {
        RequestTimeout.Instance.Stop();

        print("OnFetchMysteryBox");

        if (data.HasCoinsReward) {
            cointicketValue.text = data.coins.ToString();
            print("coins from playfab");
            StartCoroutine(CoStartCoinReward(0.5f));
        }
           
        else if (data.HasTicketsReward)
        {
            cointicketValue.text = data.tickets.ToString();
            print("ticket from playfab");

            print(cointicketValue.ToString());

            // Exactly one ticket gets the singular label, and any other count, 0 included, gets
            // the plural. The label appears at 0.9 s, just before ticketReward shows at 0.5 + 0.5
            // = 1.0 s.
            if (data.tickets == 1)
            {
                StartCoroutine(CoTicketLabel(0.9f));
                StartCoroutine(CoStartTicketReward(0.5f));
            }
            else
            {
                 StartCoroutine(CoTicketsLabel(0.9f));
                 StartCoroutine(CoStartTicketReward(0.5f));
            }

            // The count is written into JsonHandler's shared params before CallJSP, so values set
            // earlier on that object, such as transType, are sent again with it.
            JsonHandler.Instance.jspCallParams.ticketCount = data.tickets.ToString();
            JsonHandler.Instance.CallJSP(JsonHandler.Instance.jspCallParams);
        }
    }

    /// <summary>
    /// Clears isReward in both branches, so a second reply for the same tap never reaches
    /// CallMBListener.
    /// </summary>
    public void UpdateResult()
    {
        GoodPopupManager.instance.HideLoadingPopup();

        if (isReward == true)
        {
            CallMBListener();

            isReward = false;
            print("isReward= false ,,, update result");
        }
        else
        {
            isReward = false;

            print("Stopna");
        }

        print("UpdateResult___MYSTERYBOX");

    }

    public void TapMysteryBox()
    {
        GoodPopupManager.instance.ShowLoadingPopup(string.Empty);

        print("isConnect: " + isConnect);

        if (isConnect == true)
        {
            subcriptionSub = GameObject.FindObjectOfType<Subscription>();

            // Fills the shared params with transaction type "1", the number stored under
            // UserMobileNumber and the device's unique identifier.
            JsonHandler.Instance.jspCallParams.transType = "1";
            JsonHandler.Instance.jspCallParams.number = PlayerPrefs.GetString("UserMobileNumber");
            JsonHandler.Instance.jspCallParams.deviceIdentifier = SystemInfo.deviceUniqueIdentifier;

            isReward = true;

            JsonHandler.Instance.CallJSP(JsonHandler.Instance.jspCallParams);

            // mbCollider is switched off in both branches, and nothing in this class turns it back
            // on.
            mbCollider.SetActive(false);

            print("Transtype 1");
        }

        else if (isConnect == false)
        {
            OnRequestTimedOut();
            print("rewards from playfab");

            mbCollider.SetActive(false);

            isReward = false;
        }

        print("Mystery box tapped");
    }

    /// <summary>
    /// Compares dataBank.reward and OK as strings. Reward "1" with OK "1" retries with a timeout,
    /// and reward "1" with any other OK runs the telco check. Reward "2" with OK "1" polls without
    /// arming the timeout, and reward "2" with any other OK does nothing more. Any other reward
    /// value polls as well.
    /// </summary>
    public void CallMBListener()
    {
        print(JsonHandler.Instance.dataBank.reward);
        GoodPopupManager.instance.HideLoadingPopup();

        if (JsonHandler.Instance.dataBank.reward == "1")
        {
            print("reward == 1");

            if (JsonHandler.Instance.dataBank.OK == "1")
            {
                print("JsonHandler.Instance.dataBank.OK == 1");
                RetryFetchReward();
            }
            else
            {
                Debug.Log("got real world prize: " + JsonHandler.Instance.dataBank.rewardType);
                CallTelcoCheckRoutine();
            }
        }
        else if (JsonHandler.Instance.dataBank.reward == "2")
        {
            print("reward == 2");

            if (JsonHandler.Instance.dataBank.OK == "1")
            {
                print("JsonHandler.Instance.dataBank.OK == 1");
                OnlineCore.instance.pollingCore.FetchMysteryBoxReward();

            }
        } else {

            OnlineCore.instance.pollingCore.FetchMysteryBoxReward();

            print("Dito sya napupunta?");
        }
    }

    /// <summary>
    /// Tiers by coinValue: 1 to 5 adds 10, 6 to 8 adds 20, and 9 or 10 adds 30; for example,
    /// coinValue 7 adds 20 and shows "20 Coins".
    /// </summary>
    public void RewardOfflineCoins()
    {
        isReward = false;

        GoodPopupManager.instance.HideLoadingPopup();

        if (coinValue < 6)
        {
            coin += 10;  
            cointicketValue.text = "10 Coins";              
        }
        else if (coinValue == 6 || coinValue == 7 || coinValue == 8)
        {
            coin += 20;
            cointicketValue.text = "20 Coins";                   
        }
        else if (coinValue == 9 || coinValue == 10)
        {
            coin += 30;
            cointicketValue.text = "30 Coins";                   
        }

        StartCoroutine(CoStartCoinReward(0.5f));
    }

    /// <summary>
    /// Arms RequestTimeout before polling, so an unanswered poll ends in OnRequestTimedOut, while a
    /// result stops the timer in OnFetchMysteryBox.
    /// </summary>
    public void RetryFetchReward()
    {
        RequestTimeout.Instance.SetTime(RequestTimeout.DEFAULT_TIME);
        GoodPopupManager.instance.ShowLoadingPopup(string.Empty);

        OnlineCore.instance.pollingCore.FetchMysteryBoxReward();                                                  

    }

    void OnTimedOutFetchReward()
    {
        Debug.Log("OnTimedOut");
        GoodPopupManager.instance.HideLoadingPopup();
        GoodPopupManager.instance.ShowErrorPopup("Please connect to the internet to claim your reward.", "Ok", OnNoConnection);
    }

    /// <summary>
    /// Confirming this popup leads through OnNoConnection to another RetryFetchReward, so failures
    /// loop for as long as the player presses the button.
    /// </summary>
    void HandleOnFetchMysterBoxFailed()
    {
        Debug.Log(string.Empty);

        GoodPopupManager.instance.ShowErrorPopup("Please connect to the internet to claim your reward.", "Ok", OnNoConnection);
    }

    void OnNoConnection(int idx)
    {
        Debug.Log("OnNoConnectionRetry");
        RetryFetchReward();
    }

    public void ReceiveErrorMessage()
    {
        Debug.Log("receive error message");
        RetryFetchReward();
    }

    /// <summary>
    /// Stops every coroutine on this component, including a reveal still waiting, before loading
    /// LobbyScene.
    /// </summary>
    public void TapOkayReward()
    {
        StopAllCoroutines();
        Application.LoadLevel("LobbyScene");
    }

    /// <summary>
    /// With waitTime 0.5, the open box and confetti appear at once and confettiMysteryBox goes off
    /// at 0.5 s. The subheaders swap and coinReward and textHud appear at about 1 s.
    /// </summary>
    IEnumerator CoStartCoinReward(float waitTime) {
        GoodPopupManager.instance.HideLoadingPopup();

        mysteryBox.SetActive(false);
        mysteryBoxOpen.SetActive(true);
        NGUITools.SetActive(confettiRed, true); 
        NGUITools.SetActive(confettiGreen, true);

        yield return new WaitForSeconds(waitTime);

        NGUITools.SetActive(confettiMysteryBox, false);

        yield return new WaitForSeconds(0.5f);

        subheader.SetActive(false);
        subheaderLowerHud.SetActive(true);

        mysteryBox.SetActive(false);
        mysteryBoxOpen.SetActive(false);
        coinReward.SetActive(true);

        NGUITools.SetActive(textHud, true);

        yield return null;
    }
 
    /// <summary>
    /// Shows the singular label and hides the plural one; CoTicketsLabel does the reverse.
    /// </summary>
    IEnumerator CoTicketLabel(float waitTime)
    {
        yield return new WaitForSeconds(waitTime);

        ticketLabel.SetActive(true);
        ticketsLabel.SetActive(false);

        yield return null;
    }

    IEnumerator CoTicketsLabel(float waitTime)
    {
        yield return new WaitForSeconds(waitTime);

        ticketLabel.SetActive(false);
        ticketsLabel.SetActive(true);

        yield return null;
    }

    /// <summary>
    /// Uses the same timing as CoStartCoinReward, but also switches off mbCollider and ends on
    /// ticketReward.
    /// </summary>
    IEnumerator CoStartTicketReward(float waitTime)
    {
        GoodPopupManager.instance.HideLoadingPopup();

        mysteryBox.SetActive(false);
        mysteryBoxOpen.SetActive(true);
        NGUITools.SetActive(confettiRed, true); 
        NGUITools.SetActive(confettiGreen, true);

        yield return new WaitForSeconds(waitTime);

        NGUITools.SetActive(confettiMysteryBox, false);

        yield return new WaitForSeconds(0.5f);

        mbCollider.SetActive(false);

        subheader.SetActive(false);
        subheaderLowerHud.SetActive(true);

        mysteryBox.SetActive(false);
        mysteryBoxOpen.SetActive(false);
        ticketReward.SetActive(true);

        NGUITools.SetActive(textHud, true);


        yield return null;
    }

    /// <summary>
    /// Uses the same timing as the coin reveal, but hides both subheaders, forces the coin and
    /// ticket panels off and shows realWorldReward.
    /// </summary>
    IEnumerator CoStartRWConfetti(float waitTime)
    {
        GoodPopupManager.instance.HideLoadingPopup();

        mysteryBox.SetActive(false);
        mysteryBoxOpen.SetActive(true);
        NGUITools.SetActive(confettiRed, true); 
        NGUITools.SetActive(confettiGreen, true);

        yield return new WaitForSeconds(waitTime);

        NGUITools.SetActive(confettiMysteryBox, false);

        yield return new WaitForSeconds(0.5f);

        mbCollider.SetActive(false);
        subheader.SetActive(false);
        subheaderLowerHud.SetActive(false);

        mysteryBox.SetActive(false);
        mysteryBoxOpen.SetActive(false);
        realWorldReward.SetActive(true);

        NGUITools.SetActive(textHud, true);
 
        ticketReward.SetActive(false);
        coinReward.SetActive(false);

        // textValue is overwritten only when isGlobe is set together with isLoad or isGadget;
        // otherwise it keeps its existing text.
        if (isGlobe)
        {
            if (isLoad)
            {
                  textValue.text = "You got a prize! Please expect it within 48 hours. Help? Call (02)5550123, Mondays to Fridays, 9 am to 6 pm.";
            }
            else if (isGadget)
            {
                textValue.text = "You got a prize. Please expect a call from customer service within 48 hours. Help? Call (02)5550123.";
            }
        }

        yield return null;
    }

    /// <summary>
    /// Clears the flags so an earlier check cannot carry over, then starts the coroutine by name,
    /// the same name that StopCoroutine uses.
    /// </summary>
    private void CallTelcoCheckRoutine()
    {
        isGlobe = false;
        isLoad  = false;
        isGadget = false; 
        StartCoroutine("CallTelcoCheck"); 
    }

    /// <summary>
    /// Posts u, pw and the stored mobile number to telcoCheckURL; a WWW built with a form sends a
    /// POST, and yielding it resumes once the request finishes. Every outcome starts
    /// CoStartRWConfetti, and the result only decides the flags.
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

        if (callUrl.isDone)
        {
            if (!string.IsNullOrEmpty(callUrl.error))
            {
                isGlobe = false;

                Debug.Log("ERROR");

                StartCoroutine(CoStartRWConfetti(0.5f));
                    
                print("RealWorld smart");
            }
            else
            {
                // The trimmed body is matched by case-sensitive substring.
                response = callUrl.text.Trim();

                Debug.Log("RESPONSE: " + response);

                if (response.Contains("globe"))
                {
                    isGlobe = true;
                    // rewardType is lower-cased and matched by prefix: "Gadget" becomes "gadget"
                    // and sets isGadget, and a value matching neither prefix leaves both flags
                    // false.
                    if (JsonHandler.Instance.dataBank.rewardType.ToLower().StartsWith("lo")){
                        isLoad  = true;
                    }
                    else if (JsonHandler.Instance.dataBank.rewardType.ToLower().StartsWith("ga")) {
                        isGadget = true;
                    }
                    StartCoroutine(CoStartRWConfetti(0.5f));
                       
                    print("RealWorld globe");
                }
                else if (response.Contains("smart"))
                {
                    // The second recognised reply and any unrecognised reply show the prize
                    // without setting a flag.
                    StartCoroutine(CoStartRWConfetti(0.5f));
                        
                    print("RealWorld smart");
                } 
                else
                {
                    StartCoroutine(CoStartRWConfetti(0.5f));
                }
            }
        
        }

        StopCoroutine("CallTelcoCheck");
    }
}
