/*
 * Awards a mystery-box reward without a network request. A tap goes straight to OnRequestTimedOut,
 * which grants 10, 20 or 30 coins by coinValue tier and plays the coin reveal. While enabled, the
 * component still handles PollingCore results and RequestTimeout events, so a fetched reward can
 * drive the coin or ticket reveal and a timeout grants the offline coins. Each reveal coroutine
 * opens the box, waits, and then swaps in the reward panel and textHud.
 */
using UnityEngine;
using System.Collections;
using System;
using Elnovex;

public class OfflineMysteryBox : MonoBehaviour {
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
    public Subscription subcriptionSub;
    public JSPCallParams jspCallParams;
    /// <summary>
    /// coinValue picks the tier in RewardOfflineCoins; randomValue and ticketValue are rolled the
    /// same way.
    /// </summary>
    public int coin, 
               ticket, 
               randomValue, 
               coinValue, 
               ticketValue;
    public bool isReward;

    /// <summary>
    /// Registers this object as JsonHandler's receiver and rolls each value with Random.Range(1,
    /// 11), which gives 1 to 10 inclusive.
    /// </summary>
    private void Start()
    {
        JsonHandler.Instance.receiver = this.gameObject;
        randomValue  = UnityEngine.Random.Range(1, 11);
        coinValue    = UnityEngine.Random.Range(1, 11);
        ticketValue  = UnityEngine.Random.Range(1, 11);
    }

    private void OnEnable()
    {
        PollingCore.OnFetchMysteryBoxReward += OnFetchMysteryBox;
        RequestTimeout.OnRequestTimedOut    += OnRequestTimedOut;
    }

    private void OnDisable()
    {
        PollingCore.OnFetchMysteryBoxReward -= OnFetchMysteryBox;
        RequestTimeout.OnRequestTimedOut    -= OnRequestTimedOut;
    }

    /// <summary>
    /// Removes the timeout handler again; removing a handler that is not attached leaves the event
    /// unchanged.
    /// </summary>
    private void OnDestroy()
    {                            
        RequestTimeout.OnRequestTimedOut -= OnRequestTimedOut;
    }

    /// <summary>
    /// Every timeout awards the offline coins, plays the coin reveal and switches off mbCollider.
    /// </summary>
    public void OnRequestTimedOut()
    {
       GoodPopupManager.instance.HideLoadingPopup();

       RewardOfflineCoins();

       mbCollider.SetActive(false);

       isReward = false;
       print("Offline Reward, no internet connection");
    }


    /// <summary>
    /// Mirrors the online handler but leaves RequestTimeout running. One ticket gets the singular
    /// label and any other count the plural, and the count is then sent through JsonHandler's
    /// shared params.
    /// </summary>
    public void OnFetchMysteryBox(MysteryRewardData data)
    {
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
            JsonHandler.Instance.jspCallParams.ticketCount = data.tickets.ToString();
            JsonHandler.Instance.CallJSP(JsonHandler.Instance.jspCallParams);
        }
    }

    /// <summary>
    /// Only hides the loading popup and clears isReward; no reply leads to any further call here.
    /// </summary>
    public void UpdateResult()
    {
        GoodPopupManager.instance.HideLoadingPopup();

        if (isReward == true)
        {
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

    /// <summary>
    /// Makes no request: the loading popup shown here is hidden again within the same call by the
    /// award path.
    /// </summary>
    public void TapMysteryBox()
    {
        GoodPopupManager.instance.ShowLoadingPopup("loading");
 
        OnRequestTimedOut();

        print("Mystery box tapped");
    }

    /// <summary>
    /// For example, coinValue 4 is under 6 and adds 10, 8 adds 20, and 10 adds 30. Since coinValue
    /// is fixed in Start, repeated awards in one scene add the same amount.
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
    /// Stops pending reveal coroutines on this component before loading LobbyScene.
    /// </summary>
    public void TapOkayReward() {
 
        StopAllCoroutines();

        Application.LoadLevel("LobbyScene");
    }

    /// <summary>
    /// With waitTime 0.5, the open box and confetti appear at once and confettiMysteryBox goes off
    /// at 0.5 s. coinReward and textHud appear at about 1 s.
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
    /// Sets the singular label after the delay, and CoTicketsLabel sets the plural; the 0.9 s delay
    /// lands just before the ticket panel appears at about 1 s.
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
    /// Uses the same timing as the coin reveal, also switches off mbCollider, and ends on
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
    /// Shows realWorldReward with both subheaders hidden and the coin and ticket panels forced off;
    /// textValue is not changed here.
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

        yield return null;
    }
}
