/*
 * Posts a request to the server at jspURL and hands the JSON reply to the receiver object by
 * message. CallJSP turns every public JSPCallParams field that isn't null into a form field. The
 * coroutine waits for the reply, then either sends ReceiveErrorMessage or replaces dataBank with
 * the parsed reply and sends UpdateResult, so the receiver should read dataBank only after that
 * message. The object survives scene loads.
 */
using UnityEngine;
using System.Collections;
using System.Reflection;
using PlayFab.Serialization.JsonFx;

public class JsonHandler : MonoBehaviour {

    /// <summary>
    /// The reply fields the receiver reads; each starts as an empty string rather than null.
    /// </summary>
    public class DataBank
    {
        public string OK = string.Empty;
        public string trial = string.Empty;
        public string dailyReward = string.Empty;
        public string reward = string.Empty;
        public string rewardType = string.Empty;
    }

    public static JsonHandler Instance;

    // The carrier's server; the scene sets it.
    public string jspURL;

    public GameObject receiver;
    public JSPCallParams jspCallParams = new JSPCallParams();
    public DataBank dataBank = new DataBank();

    void Awake()
    {
        Instance = this;
        DontDestroyOnLoad(gameObject);
    }

    public void CallJSP(JSPCallParams callParams)
    {
        WWWForm form = new WWWForm();
        foreach (FieldInfo field in typeof(JSPCallParams).GetFields())
        {
            string value = (string)field.GetValue(callParams);
            if (value != null)
            {
                form.AddField(field.Name, value);
            }
        }
        StartCoroutine(CoCallJSP(new WWW(jspURL, form)));
    }

    IEnumerator CoCallJSP(WWW www)
    {
        yield return www;

        if (!string.IsNullOrEmpty(www.error))
        {
            Debug.Log("JSP error: " + www.error);
            // The error text is only logged, and the receiver gets no details with the message.
            receiver.SendMessage("ReceiveErrorMessage");
            yield break;
        }

        dataBank = JsonReader.Deserialize<DataBank>(www.text);
        receiver.SendMessage("UpdateResult");
    }
}
