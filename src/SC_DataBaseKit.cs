/*
 * A Unity component that acts as a client for a web service reached through a single endpoint.
 * Each public method starts a coroutine. The coroutine builds a flat string-to-string dictionary
 * whose "Service" entry names the operation, serializes it with MiniJSON, and posts it as the one
 * form field "JSON" to address. It then waits on the WWW request. Some operations only log the
 * reply. The others parse it as a JSON object and report through static events, so subscribers
 * hear replies from every instance of this component. Coroutines started here stop if this
 * component's GameObject is deactivated or destroyed.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class SC_DataBaseKit : MonoBehaviour {

    /// <summary>
    /// Endpoint for every request. Each coroutine reads it when it creates its WWW, so changing it
    /// affects only requests started afterwards.
    /// </summary>
    public string address = "http://dbkit-server.example/Smaple.ashx";
    
	// Use this for initialization
	void Start () {
	
	}

    /// <summary>
    /// SignUpFacebook is the only method that raises this event. It passes true with the raw reply
    /// body, or false with the WWW error text.
    /// </summary>
    public delegate void DataBaseKitSignedServerCallBack(bool _IsSuccess, string _Reply);
    public static event DataBaseKitSignedServerCallBack OnSignToServer;

    /// <summary>
    /// SignUpGuest raises this event, with the same true-plus-body or false-plus-error shape.
    /// </summary>
    public delegate void DataBaseKitSignedServerGuestCallBack(bool _IsSuccess, string _Reply);
    public static event DataBaseKitSignedServerGuestCallBack OnSignGuestToServer;

    /// <summary>
    /// ReturnCurrencyAmount raises this event with both balances exactly as the server's string
    /// fields hold them.
    /// </summary>
    public delegate void ValueFromDataBase(string VirtualCurrency, string RealCurrency);
    public static event ValueFromDataBase CurrentBalance;

    /// <summary>
    /// UpdateUserCurrency raises this event only after a successful, parseable reply, passing the
    /// new virtual balance as text.
    /// </summary>
    public delegate void UpatedCurrencyHandlers(string value);
    public static event UpatedCurrencyHandlers UpdateCurrency;

    /// <summary>
    /// UpdateUserRealCurrency raises this event, passing the new real balance as text.
    /// </summary>
    public delegate void UpatedRealCurrencyHandlers(string value);
    public static event UpatedRealCurrencyHandlers UpdateRealCurrency;

    /// <summary>
    /// Every argument is a string. On a transport or parse failure the values are "False", "0" and
    /// the failure text.
    /// </summary>
    public delegate void EmailLoginResponseHandler(string IsSuccess, string RealCurrency, string Error);
    public static event EmailLoginResponseHandler OnEmailLoginResponse;

    /// <summary>
    /// PullMail raises this event with the decoded rows. The list is empty when the server reports
    /// zero rows.
    /// </summary>
    public delegate void PulledMailHandler(List<PulledMail> pulledMail);
    public static event PulledMailHandler OnMailPulled;

    /// <summary>
    /// DeleteMail raises this event only when the request had no transport error. The reply body is
    /// never inspected.
    /// </summary>
    public delegate void DeleteMailHandler();
    public static event DeleteMailHandler OnDeleteMail;

    /// <summary>
    /// The string carries the server's Error field, or the failure text when the reply could not be
    /// read.
    /// </summary>
    public delegate void RegisterRealCurrencyUserHandler(bool isSuccess, string info);
    public static event RegisterRealCurrencyUserHandler OnRegisterRealCurrencyUser;

    /// <summary>
    /// The dictionary is the decoded nested CreditCardsDictionary on success, and null on failure.
    /// </summary>
    public delegate void GetCreditCardsHandler(bool isSuccess, Dictionary<string, object> _CreditCardDictionary);
    public static event GetCreditCardsHandler OnGetCreditCards;

    public delegate void CreditCardInsertHandler(bool isSuccess);
    public static event CreditCardInsertHandler OnCreditCardInsert;

    public delegate void DepositMoneyHandler(bool isSuccess);
    public static event DepositMoneyHandler OnDepositMoney;

    /// <summary>
    /// Both GetHighScore and SetHighScore raise this event. On success the list always has ten
    /// entries, one per rank.
    /// </summary>
    public delegate void GetScoreListHandler(bool isSuccess, List<Dictionary<string, string>> scoreList);
    public static event GetScoreListHandler OnGetScoreList;

    // Update is called once per frame
	void Update () {
	
	}

    /// <summary>
    /// Fire-and-forget: the reply is only logged, and no event reports the result.
    /// </summary>
    public void CheckIfUserRegistered(string _DeviceUniqueIdentifier)
    {
        StartCoroutine(CheckIfUserRegisteredIEnumerator(_DeviceUniqueIdentifier));
    }

    IEnumerator CheckIfUserRegisteredIEnumerator(string _DeviceUniqueIdentifier)
    {
        Dictionary<string, string> _formDictionary = new Dictionary<string, string>();

        _formDictionary.Add("Service", "CheckIfUserRegistered");
        _formDictionary.Add("DeviceUniqueIdentifier", _DeviceUniqueIdentifier);
        // No device token is available here, so an empty string is sent under that key.
        _formDictionary.Add("DeviceToken", string.Empty);

        // The dictionary becomes a single JSON object, and the whole payload travels as the one
        // form field "JSON".
        string _dict = MiniJSON.Json.Serialize(_formDictionary);
        Debug.Log(_dict);

        WWWForm form = new WWWForm();
        form.AddField("JSON", _dict);

        // Passing a WWWForm makes this a POST. Yielding the WWW suspends the coroutine until the
        // request finishes or fails.
        WWW w = new WWW(address, form);
        yield return w;

        // Logged whether or not the request failed.
        Debug.Log(w.text);
    }

    /// <summary>
    /// The currency defaults are 0 and are sent as their decimal text, so _VirtualCurrency 50
    /// travels as "50".
    /// </summary>
    public void SignUpFacebook(string _DeviceUniqueIdentifier, string _Email, string _UserName, string _FirstName, 
                                string _LastName, string _FacebookId, string _FacebookAccessToken, string _Password,
                                string _PictureUrl, int _VirtualCurrency = 0, int _RealCurrency = 0)
    {
        StartCoroutine(SignUpFacebookIEnumerator(_DeviceUniqueIdentifier, _Email, _UserName, _FirstName,
                                                _LastName, _FacebookId, _FacebookAccessToken, _Password,
                                                _PictureUrl, _VirtualCurrency, _RealCurrency));
    }

    IEnumerator SignUpFacebookIEnumerator(string _DeviceUniqueIdentifier, string _Email, string _UserName, string _FirstName,
                                            string _LastName, string _FacebookId, string _FacebookAccessToken, string _Password, 
                                            string _PictureUrl, int _VirtualCurrency, int _RealCurrency)
    {
        Dictionary<string, string> _formDictionary = new Dictionary<string, string>();

        _formDictionary.Add("Service", "SignUpFacebook");
        _formDictionary.Add("DeviceUniqueIdentifier", _DeviceUniqueIdentifier);
        _formDictionary.Add("Email", _Email);
        _formDictionary.Add("UserName", _UserName);
        _formDictionary.Add("FirstName", _FirstName);
        _formDictionary.Add("LastName", _LastName);
        _formDictionary.Add("FacebookId", _FacebookId);
        _formDictionary.Add("FacebookAccessToken", _FacebookAccessToken);
        _formDictionary.Add("Password", _Password);
        _formDictionary.Add("PictureUrl", _PictureUrl);
        _formDictionary.Add("VirtualCurrency", _VirtualCurrency.ToString());
        _formDictionary.Add("RealCurrency", _RealCurrency.ToString());
        _formDictionary.Add("DeviceToken", string.Empty);
        
        string _dict = MiniJSON.Json.Serialize(_formDictionary);

        WWWForm form = new WWWForm();
        form.AddField("JSON", _dict);

        WWW w = new WWW(address, form);
        yield return w;


        // Success is judged only by the absence of a transport error. The body is not parsed, so a
        // refusal written by the server still arrives as true together with its text.
        if(w.error == null)
        {
            // Invoking an event that has no subscribers throws NullReferenceException, which is
            // why every raise in this class is guarded.
            if (OnSignToServer != null)
            {
                OnSignToServer(true, w.text);
            }
        }
        else
        {
            if (OnSignToServer != null)
            {
                OnSignToServer(false, w.error);
            }
        }

    }

    /// <summary>
    /// String and string are the same type, so the two parameter spellings behave identically.
    /// </summary>
    public void SignUpGuest(String _DeviceUniqueIdentifier, string _DeviceToken, int _VirtualCurrency = 0, int _RealCurrency = 0)
    {
        StartCoroutine(SignUpGuestIEnumerator(_DeviceUniqueIdentifier, _DeviceToken, _VirtualCurrency, _RealCurrency));
    }

    IEnumerator SignUpGuestIEnumerator(String _DeviceUniqueIdentifier, string _DeviceToken, int _VirtualCurrency, int _RealCurrency)
    {
        // The token is wrapped in a nested object with a count and indexed keys. For token "abc"
        // this gives {"DevicesAmount":"1","Device0":"abc"}. That object is serialized on its own,
        // so AndroidNotificationKey carries JSON text embedded inside the outer JSON.
        Dictionary<string, string> _temp = new Dictionary<string, string>();

        _temp.Add("DevicesAmount", "1");
        _temp.Add("Device0", _DeviceToken);

        Dictionary<string, string> _formDictionary = new Dictionary<string, string>();

        _formDictionary.Add("Service", "SignUpGuest");
        _formDictionary.Add("DeviceUniqueIdentifier", _DeviceUniqueIdentifier);
        _formDictionary.Add("AndroidNotificationKey", MiniJSON.Json.Serialize(_temp));
        // Only the Android key is filled; the iOS key is always sent empty.
        _formDictionary.Add("IOSNotificationKey", string.Empty);
        _formDictionary.Add("VirtualCurrency", _VirtualCurrency.ToString());
        _formDictionary.Add("RealCurrency", _RealCurrency.ToString());

        string _dict = MiniJSON.Json.Serialize(_formDictionary);
        Debug.Log(_dict);

        WWWForm form = new WWWForm();
        form.AddField("JSON", _dict);

        WWW w = new WWW(address, form);
        yield return w;

        Debug.Log(w.text);

        if (w.error == null)
        {
            if (OnSignGuestToServer != null)
            {
                OnSignGuestToServer(true, w.text);
            }
        }
        else
        {
            if (OnSignGuestToServer != null)
            {
                OnSignGuestToServer(false, w.error);
            }
        }

    }

    /// <summary>
    /// The reply is only logged; no event reports whether the deletion happened.
    /// </summary>
    public void DeleteUser(string _DeviceUniqueIdentifier)
    {
        StartCoroutine(DeleteUserIEnumerator(_DeviceUniqueIdentifier));
    }

    IEnumerator DeleteUserIEnumerator(string _DeviceUniqueIdentifier)
    {

        Dictionary<string, string> _formDictionary = new Dictionary<string, string>();

        _formDictionary.Add("Service", "DeleteUser");
        _formDictionary.Add("DeviceUniqueIdentifier", _DeviceUniqueIdentifier);

        string _dict = MiniJSON.Json.Serialize(_formDictionary);
        Debug.Log(_dict);

        WWWForm form = new WWWForm();
        form.AddField("JSON", _dict);

        WWW w = new WWW(address, form);
        yield return w;

        Debug.Log(w.text);
    }

    /// <summary>
    /// Sends an amount plus a direction, and reports the server's resulting virtual balance through
    /// UpdateCurrency.
    /// </summary>
    public void UpdateUserCurrency(string _DeviceUniqueIdentifier, int _CurrencyAmount, CurrencyAction _Action)
    {
        StartCoroutine(UpdateUserCurrencyIEnumerator(_DeviceUniqueIdentifier, _CurrencyAmount, _Action));
    }

    IEnumerator UpdateUserCurrencyIEnumerator(string _DeviceUniqueIdentifier, int _CurrencyAmount, CurrencyAction _Action)
    {

        Dictionary<string, string> _formDictionary = new Dictionary<string, string>();

        _formDictionary.Add("Service", "UpdateUserCurrency");
        _formDictionary.Add("DeviceUniqueIdentifier", _DeviceUniqueIdentifier);
        // The amount is sent unchanged; the direction travels separately in Action.
        _formDictionary.Add("VirtualCurrency", _CurrencyAmount.ToString());
        // Each of the two declared CurrencyAction members adds one Action entry, "+" or "-".
        if (_Action == CurrencyAction.Addition)
        {
            _formDictionary.Add("Action", "+");
        }
        else if (_Action == CurrencyAction.Subtraction)
        {
            _formDictionary.Add("Action", "-");
        }       

        string _dict = MiniJSON.Json.Serialize(_formDictionary);
        Debug.Log(_dict);

        WWWForm form = new WWWForm();
        form.AddField("JSON", _dict);

        WWW w = new WWW(address, form);
        yield return w;

        Debug.Log(w.text);

        // The reply is parsed before the error check. If the body is not a JSON object, the
        // as-cast yields null and the next check treats it as a failure.
        Dictionary<string, object> _dict2 = MiniJSON.Json.Deserialize(w.text) as Dictionary<string, object>;

        // A failure is only logged. UpdateCurrency is not raised, so listeners receive no failure
        // signal.
        if (w.error != null || _dict2 == null)
        {
            Debug.Log("UpdateUserCurrency failed " + w.error);
            yield break;
        }

        if (UpdateCurrency != null)
        {
            // The server must send CurrentVirtualCurrency as a JSON string. A missing key throws
            // KeyNotFoundException, and any non-string value makes the cast throw; either
            // exception ends the coroutine.
            UpdateCurrency((string)_dict2["CurrentVirtualCurrency"]);
        }
    }

    /// <summary>
    /// Mirrors UpdateUserCurrency for the real balance. It sends RealCurrency, reads
    /// CurrentRealCurrency and raises UpdateRealCurrency.
    /// </summary>
    public void UpdateUserRealCurrency(string _DeviceUniqueIdentifier, int _CurrencyAmount, CurrencyAction _Action)
    {
        StartCoroutine(UpdateUserRealCurrencyIEnumerator(_DeviceUniqueIdentifier, _CurrencyAmount, _Action));
    }

    IEnumerator UpdateUserRealCurrencyIEnumerator(string _DeviceUniqueIdentifier, int _CurrencyAmount, CurrencyAction _Action)
    {

        Dictionary<string, string> _formDictionary = new Dictionary<string, string>();

        _formDictionary.Add("Service", "UpdateUserRealCurrency");
        _formDictionary.Add("DeviceUniqueIdentifier", _DeviceUniqueIdentifier);
        _formDictionary.Add("RealCurrency", _CurrencyAmount.ToString());
        if (_Action == CurrencyAction.Addition)
        {
            _formDictionary.Add("Action", "+");
        }
        else if (_Action == CurrencyAction.Subtraction)
        {
            _formDictionary.Add("Action", "-");
        }

        string _dict = MiniJSON.Json.Serialize(_formDictionary);
        Debug.Log(_dict);

        WWWForm form = new WWWForm();
        form.AddField("JSON", _dict);

        WWW w = new WWW(address, form);
        yield return w;

        Debug.Log(w.text);

        Dictionary<string, object> _dict2 = MiniJSON.Json.Deserialize(w.text) as Dictionary<string, object>;

        if (w.error != null || _dict2 == null)
        {
            Debug.Log("UpdateUserRealCurrency failed " + w.error);
            yield break;
        }
        
        if (UpdateRealCurrency != null)
        {
            // Like the virtual case, this needs CurrentRealCurrency to be present and to be a JSON
            // string.
            UpdateRealCurrency((string)_dict2["CurrentRealCurrency"]);
        }
    }

    /// <summary>
    /// Chooses the sign sent in the Action field of both currency-update requests.
    /// </summary>
    public enum CurrencyAction
    {
        Addition,
        Subtraction
    }

    /// <summary>
    /// The reply is only logged. The Service value is the exact string the server dispatches on,
    /// spelling included.
    /// </summary>
    public void CheckIfHaveCurrrency(string _DeviceUniqueIdentifier, int _CurrencyAmount)
    {
        StartCoroutine(CheckIfHaveCurrrencyIEnumerator(_DeviceUniqueIdentifier, _CurrencyAmount));
    }

    IEnumerator CheckIfHaveCurrrencyIEnumerator(string _DeviceUniqueIdentifier, int _CurrencyAmount)
    {

        Dictionary<string, string> _formDictionary = new Dictionary<string, string>();

        _formDictionary.Add("Service", "CheckIfHaveCurrrency");
        _formDictionary.Add("DeviceUniqueIdentifier", _DeviceUniqueIdentifier);
        _formDictionary.Add("VirtualCurrency", _CurrencyAmount.ToString());

        string _dict = MiniJSON.Json.Serialize(_formDictionary);
        Debug.Log(_dict);

        WWWForm form = new WWWForm();
        form.AddField("JSON", _dict);

        WWW w = new WWW(address, form);
        yield return w;

        Debug.Log(w.text);
    }

    /// <summary>
    /// Asks for both balances and reports them together through CurrentBalance.
    /// </summary>
    public void ReturnCurrencyAmount(string _DeviceUniqueIdentifier)
    {
        StartCoroutine(ReturnCurrencyAmountIEnumerator(_DeviceUniqueIdentifier));
    }

    IEnumerator ReturnCurrencyAmountIEnumerator(string _DeviceUniqueIdentifier)
    {

        Dictionary<string, string> _formDictionary = new Dictionary<string, string>();

        _formDictionary.Add("Service", "ReturnCurrencyAmount");
        _formDictionary.Add("DeviceUniqueIdentifier", _DeviceUniqueIdentifier);

        string _dict = MiniJSON.Json.Serialize(_formDictionary);
        Debug.Log(_dict);

        WWWForm form = new WWWForm();
        form.AddField("JSON", _dict);

        WWW w = new WWW(address, form);
        yield return w;

        Debug.Log(w.text);

        Dictionary<string, object> _dict2 = MiniJSON.Json.Deserialize(w.text) as Dictionary<string, object>;

        if (w.error != null || _dict2 == null)
        {
            Debug.Log("ReturnCurrencyAmount failed " + w.error);
            yield break;
        }

        if (CurrentBalance != null)
        {
            // Both keys must be present and hold JSON strings, or the lookup or cast throws before
            // the event and the log line.
            CurrentBalance((string)_dict2["CurrentVirtualCurrency"], (string)_dict2["CurrentRealCurrency"]);
        }
        Debug.Log("ReturnCurrencyAmount :" + (string)_dict2["CurrentVirtualCurrency"] + " " + (string)_dict2["CurrentRealCurrency"]);
        
    }

    /// <summary>
    /// Posts the device id, email and password, and reports the server's verdict through
    /// OnEmailLoginResponse.
    /// </summary>
    public void LoginEmail(string _DeviceUniqueIdentifier, string _Email, string _Password)
    {
        StartCoroutine(LoginEmailIEnumerator(_DeviceUniqueIdentifier, _Email, _Password));
    }

    IEnumerator LoginEmailIEnumerator(string _DeviceUniqueIdentifier, string _Email, string _Password)
    {

        Dictionary<string, string> _formDictionary = new Dictionary<string, string>();

        _formDictionary.Add("Service", "LoginEmail");
        _formDictionary.Add("DeviceUniqueIdentifier", _DeviceUniqueIdentifier);
        _formDictionary.Add("Email", _Email);
        _formDictionary.Add("Password", _Password);

        string _dict = MiniJSON.Json.Serialize(_formDictionary);

        WWWForm form = new WWWForm();
        form.AddField("JSON", _dict);

        WWW w = new WWW(address, form);
        yield return w;

        Debug.Log(w.text);

        Dictionary<string, object> _dict2 = MiniJSON.Json.Deserialize(w.text) as Dictionary<string, object>;

        if (w.error != null || _dict2 == null)
        {
            if (OnEmailLoginResponse != null)
            {
                // The transport error is preferred. When there is none, the raw body that failed
                // to parse is passed instead; for example, an HTML error page arrives as the Error
                // text.
                OnEmailLoginResponse("False", "0", w.error ?? w.text);
            }
            yield break;
        }

        if (OnEmailLoginResponse != null)
        {
            // IsSuccess is forwarded as text, such as "True", and listeners compare it themselves.
            // RealCurrency and Error must also be present as strings.
            OnEmailLoginResponse((string)_dict2["IsSuccess"], (string)_dict2["RealCurrency"], (string)_dict2["Error"]);
        }

        Debug.Log("LoginEmailIEnumerator :" + (string)_dict2["IsSuccess"] + " " + (string)_dict2["Error"]);
    }

    /// <summary>
    /// The public name differs from the Service value "DepositMoney" sent to the server. All
    /// amounts and card data are passed through as caller-supplied strings.
    /// </summary>
    public void DeposeMoney(string _DeviceUniqueIdentifier, string _Index, string _CCNumber, string _DeposeAmount)
    {
        StartCoroutine(DeposeMoneyIEnumerator(_DeviceUniqueIdentifier, _Index, _CCNumber, _DeposeAmount));
    }

    IEnumerator DeposeMoneyIEnumerator(string _DeviceUniqueIdentifier, string _Index, string _CCNumber, string _DeposeAmount)
    {

        Dictionary<string, string> _formDictionary = new Dictionary<string, string>();

        _formDictionary.Add("Service", "DepositMoney");
        _formDictionary.Add("DeviceUniqueIdentifier", _DeviceUniqueIdentifier);
        _formDictionary.Add("Index", _Index);
        _formDictionary.Add("CCNumber", _CCNumber);
        _formDictionary.Add("DeposeAmount", _DeposeAmount);

        string _dict = MiniJSON.Json.Serialize(_formDictionary);

        WWWForm form = new WWWForm();
        form.AddField("JSON", _dict);

        WWW w = new WWW(address, form);
        yield return w;

        Debug.Log(w.text);

        Dictionary<string, object> _dic2 = MiniJSON.Json.Deserialize(w.text) as Dictionary<string, object>;

        if (OnDepositMoney != null)
        {
            // Success needs no transport error, a parsed object and a DepositMoney field that
            // prints as "True". A JSON true is read by MiniJSON as a bool, whose ToString is also
            // "True". If there is no subscriber, nothing is logged or raised.
            if (w.error == null && _dic2 != null && _dic2["DepositMoney"].ToString() == "True")
            {
                Debug.Log("DepositMoney True");
                OnDepositMoney(true);
            }
            else
            {
                Debug.Log("DepositMoney False");
                OnDepositMoney(false);
            }
        }
    }

    /// <summary>
    /// Identifies the sender and receiver by the given ids rather than a device id. The reply is
    /// only logged.
    /// </summary>
    public void PushMail(string _InviterId, string _InvitedId, string _BetAmount, string _GameId)
    {
        StartCoroutine(PushMailIEnumerator(_InviterId, _InvitedId, _BetAmount, _GameId));
    }

    IEnumerator PushMailIEnumerator(string _InviterId, string _InvitedId, string _BetAmount, string _GameId)
    {

        Dictionary<string, string> _formDictionary = new Dictionary<string, string>();

        _formDictionary.Add("Service", "PushMail");
        _formDictionary.Add("InviterId", _InviterId);
        _formDictionary.Add("InvitedId", _InvitedId);
        _formDictionary.Add("BetAmount", _BetAmount);
        _formDictionary.Add("GameId", _GameId);

        string _dict = MiniJSON.Json.Serialize(_formDictionary);

        WWWForm form = new WWWForm();
        form.AddField("JSON", _dict);

        WWW w = new WWW(address, form);
        yield return w;

        Debug.Log(w.text);

    }

    /// <summary>
    /// Fetches a list of invitations for the device and game and delivers them as PulledMail
    /// objects through OnMailPulled.
    /// </summary>
    public void PullMail(string _DeviceUniqueIdentifier, string _GameId)
    {
        StartCoroutine(PullMailEnumerator(_DeviceUniqueIdentifier, _GameId));

    }

    IEnumerator PullMailEnumerator(string _DeviceUniqueIdentifier, string _GameId)
    {

        Dictionary<string, string> _formDictionary = new Dictionary<string, string>();

        _formDictionary.Add("Service", "PullMail");
        _formDictionary.Add("DeviceUniqueIdentifier", _DeviceUniqueIdentifier);
        _formDictionary.Add("GameId", _GameId);

        string _dict = MiniJSON.Json.Serialize(_formDictionary);

        WWWForm form = new WWWForm();
        form.AddField("JSON", _dict);

        WWW w = new WWW(address, form);
        yield return w;

        Debug.Log(w.text);

        Dictionary<string, object> _retDict = MiniJSON.Json.Deserialize(w.text) as Dictionary<string, object>;

        if (w.error != null || _retDict == null)
        {
            Debug.Log("PullMail failed " + w.error);
            yield break;
        }

        // AmountOfRows is read through its text form. A missing key or non-numeric text throws and
        // ends the coroutine before any event.
        int _amount = int.Parse(_retDict["AmountOfRows"].ToString());


        List<PulledMail> _pulledMail = new List<PulledMail>();

        if (_amount > 0)
        {
            // Rows are stored under the keys "0" to n-1, so AmountOfRows "2" reads "0" and "1".
            // Each row value is itself JSON text that is decoded a second time.
            for (int i = 0; i < _amount; i++)
            {
                Dictionary<string, object> _retRow = MiniJSON.Json.Deserialize(_retDict[i.ToString()].ToString()) as Dictionary<string, object>;

                // HavePulled counts as true only if it prints exactly "True". The two branches
                // differ only in the last constructor argument.
                if (_retRow["HavePulled"].ToString() == "True")
                {
                    // float.Parse reads BetAmount using the current culture's number format. Id,
                    // InviterId and InviteDate must also be present in every row.
                    _pulledMail.Add(new PulledMail(_retRow["Id"].ToString(), _retRow["InviterId"].ToString(), float.Parse(_retRow["BetAmount"].ToString()), _retRow["InviteDate"].ToString(), true));
                }
                else
                {
                    _pulledMail.Add(new PulledMail(_retRow["Id"].ToString(), _retRow["InviterId"].ToString(), float.Parse(_retRow["BetAmount"].ToString()), _retRow["InviteDate"].ToString(), false));
                }
            }
        }

        // Builds a one-line-per-mail dump used only for the log.
        string _t = string.Empty;
        foreach (PulledMail pm in _pulledMail)
        {
            _t += pm.id + " " + pm.inviterId + " " + pm.betAmount + " " + pm.inviteDate + Environment.NewLine;
        }

        Debug.Log(_t);

        // Raised even when the list is empty, so listeners can clear their view when there is no
        // mail.
        if (OnMailPulled != null)
        {
            OnMailPulled(_pulledMail);
        }
    }

    /// <summary>
    /// The first parameter is sent under the DeviceUniqueIdentifier key, alongside the mail Id and
    /// GameId.
    /// </summary>
    public void DeleteMail(string _FacebookId, string _MailId, string _GameId)
    {
        StartCoroutine(DeleteMailEnumerator(_FacebookId, _MailId, _GameId));
    }

    IEnumerator DeleteMailEnumerator(string _FacebookId, string _MailId, string _GameId)
    {

        Dictionary<string, string> _formDictionary = new Dictionary<string, string>();

        _formDictionary.Add("Service", "DeleteMail");
        _formDictionary.Add("DeviceUniqueIdentifier", _FacebookId);
        _formDictionary.Add("Id", _MailId);
        _formDictionary.Add("GameId", _GameId);

        string _dict = MiniJSON.Json.Serialize(_formDictionary);

        WWWForm form = new WWWForm();
        form.AddField("JSON", _dict);

        WWW w = new WWW(address, form);
        yield return w;

        Debug.Log(w.text);

        // Only the transport result is checked; the reply body is not read before OnDeleteMail
        // fires.
        if(w.error == null && OnDeleteMail != null)
        {
            OnDeleteMail();
        }
    }

    /// <summary>
    /// Registers an email account with a starting currency amount, passed as text, and reports the
    /// outcome through OnRegisterRealCurrencyUser.
    /// </summary>
    public void RegisterRealCurrencyUser(string _Email, string _Password, string _CurrencyAmount)
    {
        StartCoroutine(RegisterRealCurrencyUserEnumerator(_Email, _Password, _CurrencyAmount));
    }

    IEnumerator RegisterRealCurrencyUserEnumerator(string _Email, string _Password, string _CurrencyAmount)
    {

        Dictionary<string, string> _formDictionary = new Dictionary<string, string>();

        _formDictionary.Add("Service", "RegisterRealCurrencyUser");
        _formDictionary.Add("Email", _Email);
        _formDictionary.Add("Password", _Password);
        _formDictionary.Add("CurrencyAmount", _CurrencyAmount);

        string _dict = MiniJSON.Json.Serialize(_formDictionary);

        WWWForm form = new WWWForm();
        form.AddField("JSON", _dict);

        WWW w = new WWW(address, form);
        yield return w;

        Debug.Log(w.text);


        Dictionary<string, object> _dict2 = MiniJSON.Json.Deserialize(w.text) as Dictionary<string, object>;

        if (w.error != null || _dict2 == null)
        {
            if (OnRegisterRealCurrencyUser != null)
            {
                // The transport error is preferred; otherwise the unparseable body is forwarded as
                // the info string.
                OnRegisterRealCurrencyUser(false, w.error ?? w.text);
            }
            yield break;
        }

        // Both RegisterRealCurrencyUser and Error are read even on success. A missing key throws
        // here, before any event is raised.
        Debug.Log(_dict2["RegisterRealCurrencyUser"].ToString() + " " + _dict2["Error"].ToString());

        if (OnRegisterRealCurrencyUser != null)
        {
            // In both outcomes the info argument carries the server's Error field.
            if (_dict2["RegisterRealCurrencyUser"].ToString() == "True")
            {
                OnRegisterRealCurrencyUser(true, _dict2["Error"].ToString());
            }
            else
            {
                OnRegisterRealCurrencyUser(false, _dict2["Error"].ToString());
            }
        }
    }

    /// <summary>
    /// Posts the card fields as strings and reports only a success flag through OnCreditCardInsert.
    /// </summary>
    public void InsertCreditCard(string _Email, string _FullName, string _CreditNumber, string _CreditCVC, string _ExpirationDate, string _Type)
    {
        StartCoroutine(InsertCreditCardEnumerator(_Email, _FullName, _CreditNumber, _CreditCVC, _ExpirationDate, _Type));
    }

    IEnumerator InsertCreditCardEnumerator(string _Email, string _FullName, string _CreditNumber, string _CreditCVC, string _ExpirationDate, string _Type)
    {

        Dictionary<string, string> _formDictionary = new Dictionary<string, string>();

        _formDictionary.Add("Service", "InsertCreditCard");
        _formDictionary.Add("CreditNumber", _CreditNumber);
        _formDictionary.Add("FullName", _FullName);
        _formDictionary.Add("Email", _Email);
        _formDictionary.Add("CreditCVC", _CreditCVC);
        _formDictionary.Add("ExpirationDate", _ExpirationDate);
        _formDictionary.Add("Type", _Type);

        string _dict = MiniJSON.Json.Serialize(_formDictionary);

        WWWForm form = new WWWForm();
        form.AddField("JSON", _dict);

        WWW w = new WWW(address, form);
        yield return w;

        Debug.Log(w.text);

        Dictionary<string, object> _dic2 = MiniJSON.Json.Deserialize(w.text) as Dictionary<string, object>;

        if (OnCreditCardInsert != null)
        {
            // Same success rule as DepositMoney: no transport error, a parsed object and a field
            // that prints as "True".
            if (w.error == null && _dic2 != null && _dic2["InsertCreditCard"].ToString() == "True")
            {
                Debug.Log("InsertCreditCard True");
                OnCreditCardInsert(true);
            }
            else
            {
                Debug.Log("InsertCreditCard False");
                OnCreditCardInsert(false);
            }
        }
    }

    /// <summary>
    /// Requests the cards stored for an email address. The raw reply is not logged.
    /// </summary>
    public void GetCreditCards(string _Email)
    {
        StartCoroutine(GetCreditCardsEnumerator(_Email));
    }

    IEnumerator GetCreditCardsEnumerator(string _Email)
    {

        Dictionary<string, string> _formDictionary = new Dictionary<string, string>();

        _formDictionary.Add("Service", "GetCreditCards");
        _formDictionary.Add("Email", _Email);

        string _dict = MiniJSON.Json.Serialize(_formDictionary);

        WWWForm form = new WWWForm();
        form.AddField("JSON", _dict);

        WWW w = new WWW(address, form);
        yield return w;

        Dictionary<string, object> _dict2 = MiniJSON.Json.Deserialize(w.text) as Dictionary<string, object>;

        if (OnGetCreditCards != null)
        {
            if (w.error == null && _dict2 != null && _dict2["GetCreditCards"].ToString() == "True")
            {
                Debug.Log("GetCreditCards " + _dict2["GetCreditCards"].ToString());
                // CreditCardsDictionary holds JSON text, so it is decoded a second time. If that
                // text is not a JSON object, _dict3 is null and is still passed along with true.
                string _s = _dict2["CreditCardsDictionary"].ToString();
                Dictionary<string, object> _dict3 = MiniJSON.Json.Deserialize(_s) as Dictionary<string, object>;
                OnGetCreditCards(true, _dict3);
            }
            else
            {
                OnGetCreditCards(false, null);
            }
        }
    }

    /// <summary>
    /// Requests the ranked score table for a game and delivers it as a ten-slot list through
    /// OnGetScoreList.
    /// </summary>
    public void GetHighScore(string _GameId)
    {
        StartCoroutine(GetHighScoreEnumerator(_GameId));
    }

    IEnumerator GetHighScoreEnumerator(string _GameId)
    {

        Dictionary<string, string> _formDictionary = new Dictionary<string, string>();

        _formDictionary.Add("Service", "GetHighScore");
        _formDictionary.Add("GameId", _GameId);
        string _dict = MiniJSON.Json.Serialize(_formDictionary);

        WWWForm form = new WWWForm();
        form.AddField("JSON", _dict);

        WWW w = new WWW(address, form);
        yield return w;

        Debug.Log(w.text);

        Dictionary<string, object> _dict2 = MiniJSON.Json.Deserialize(w.text) as Dictionary<string, object>;

        if (OnGetScoreList != null)
        {
            if (w.error == null && _dict2 != null && _dict2["GetHighScore"].ToString() == "True")
            {
                Debug.Log(_dict2["ScoreList"].ToString());
                string _s = _dict2["ScoreList"].ToString();
                Dictionary<string, object> _dict3 = MiniJSON.Json.Deserialize(_s) as Dictionary<string, object>;
                // Ten empty dictionaries are created first, so ranks the server omits stay as
                // empty slots rather than missing indexes.
                List<Dictionary<string, string>> _score = new List<Dictionary<string, string>>();

                for (int i = 0; i < 10; i++)
                {
                    _score.Add(new Dictionary<string, string>());
                }


                // Ranks are keyed "1" to "10" and map to index key minus 1; for example, key "3"
                // fills _score[2]. A key outside that range throws ArgumentOutOfRangeException,
                // and a non-numeric key throws FormatException.
                foreach (string s in _dict3.Keys)
                {
                    _score[int.Parse(s) - 1] = new Dictionary<string, string>();

                    // Each rank entry is JSON text, decoded again and copied field by field as
                    // strings.
                    Dictionary<string, object> _dict4 = MiniJSON.Json.Deserialize(_dict3[s].ToString()) as Dictionary<string, object>;

                    foreach (string s1 in _dict4.Keys)
                    {
                        _score[int.Parse(s) - 1].Add(s1, _dict4[s1].ToString());
                    }
                }

                OnGetScoreList(true, _score);
            }
            else
            {
                OnGetScoreList(false, null);
            }
        }
    }

    /// <summary>
    /// Submits a name and score and receives the updated table in the same reply, which is
    /// delivered like GetHighScore's result.
    /// </summary>
    public void SetHighScore(string _GameId, string _Name, string _Score)
    {
        StartCoroutine(SetHighScoreEnumerator(_GameId, _Name, _Score));
    }

    IEnumerator SetHighScoreEnumerator(string _GameId, string _Name, string _Score)
    {

        Dictionary<string, string> _formDictionary = new Dictionary<string, string>();

        _formDictionary.Add("Service", "SetHighScore");
        _formDictionary.Add("Name", _Name);
        _formDictionary.Add("GameId", _GameId);
        _formDictionary.Add("Score", _Score);
        string _dict = MiniJSON.Json.Serialize(_formDictionary);

        WWWForm form = new WWWForm();
        form.AddField("JSON", _dict);

        WWW w = new WWW(address, form);
        yield return w;

        Debug.Log(w.text);

        Dictionary<string, object> _dict2 = MiniJSON.Json.Deserialize(w.text) as Dictionary<string, object>;

        // Unlike GetHighScore, the table is decoded before the subscriber check, so the parsing
        // runs even when nobody is listening.
        if (w.error == null && _dict2 != null && _dict2["SetHighScore"].ToString() == "True")
        {
            Debug.Log(_dict2["ScoreList"].ToString());
            string _s = _dict2["ScoreList"].ToString();
            Dictionary<string, object> _dict3 = MiniJSON.Json.Deserialize(_s) as Dictionary<string, object>;
            List<Dictionary<string, string>> _score = new List<Dictionary<string, string>>();

            for (int i = 0; i < 10; i++)
            {
                _score.Add(new Dictionary<string, string>());
            }


            // Uses the same rank-to-index rule as GetHighScore: key "1" goes to index 0, and keys
            // outside "1" to "10" throw.
            foreach (string s in _dict3.Keys)
            {
                _score[int.Parse(s) - 1] = new Dictionary<string, string>();

                Dictionary<string, object> _dict4 = MiniJSON.Json.Deserialize(_dict3[s].ToString()) as Dictionary<string, object>;

                foreach (string s1 in _dict4.Keys)
                {
                    _score[int.Parse(s) - 1].Add(s1, _dict4[s1].ToString());
                }
            }

            // The list goes out through OnGetScoreList, so listeners cannot tell a SetHighScore
            // reply from a GetHighScore one.
            if (OnGetScoreList != null)
            {
                OnGetScoreList(true, _score);
            }
        }
        else
        {
            if (OnGetScoreList != null)
            {
                OnGetScoreList(false, null);
            }
        }        
    }

}
