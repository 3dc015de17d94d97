/*
 * String fields that JsonHandler.CallJSP posts as form fields; any field left null is not sent.
 */
using System;

[Serializable]
public class JSPCallParams {

    public string transType;
    public string number;
    public string ticketCount;
    public string resend;
    public string codes;
    public string mode;
    public string deviceIdentifier;
}
