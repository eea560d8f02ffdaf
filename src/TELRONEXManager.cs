/*
 * Connects the game to a remote game service over HTTP. It keeps an installation id, an access
 * token and the player and Facebook ids in a binary file under the persistent data path, and it
 * drives registration, token renewal and login checks. Requests go through RunRequest, which
 * records them in m_ActiveRequests. Update times out and resends stalled requests each frame, and
 * HandleRequest retries a failure once before it runs the request's callbacks. Validate is the
 * main entry point: guarded by a mutex, it checks the connection, then registration and the token,
 * then Facebook, then the player login, and stops at the first failure. Awake must run before any
 * checksum is built.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using Boomlagoon.JSON;
using Org.BouncyCastle.Crypto;
using Org.BouncyCastle.Crypto.Digests;
using Org.BouncyCastle.Crypto.Generators;
using Org.BouncyCastle.Crypto.Macs;
using Org.BouncyCastle.Crypto.Parameters;
using Org.BouncyCastle.Security;

/// <summary>
/// Scene-wide singleton. Coroutines started here run on this MonoBehaviour, and the per-frame
/// timeout scan in Update depends on it staying active.
/// </summary>
public class TELRONEXManager : Singleton<TELRONEXManager> {
    /// <summary>
    /// Base of every request address. Awake also searches it case-insensitively for "test" to
    /// decide whether the red test-server label is drawn in OnGUI.
    /// </summary>
    public string m_TELRONEXServerURL = "https://test-api.gameservice.example";
    /// <summary>
    /// Inserted into the registration, renewal and installation addresses, and hashed to form the
    /// registration checksum.
    /// </summary>
    public string m_GameID = "YOUR_GAME_ID";
    /// <summary>
    /// Its UTF-8 bytes become the HMAC key in Awake. Changing this field after Awake has no effect
    /// on checksums, because m_HMAC keeps the key it was initialised with.
    /// </summary>
    public string m_APIKey = "YOUR_API_KEY";
    bool m_IsTestServer = false;
    GUIStyle m_TestServerErrorStyle = new GUIStyle();

    /// <summary>
    /// Seconds of Time.time after a request's start at which UpdateRequests treats a
    /// checkForTimeout request as stalled. For example, with 5 a request started at time 10 times
    /// out on the first frame after time 15.
    /// </summary>
    public float m_NetworkTimeout = 5f;

    /// <summary>
    /// Each higher value contains the lower bits: PlayerAccount is 3 and FacebookAccount is 7. A
    /// test such as (attr &amp; InternetAccess) == InternetAccess therefore passes for all three
    /// values, so a Facebook validation also runs the internet and player steps.
    /// </summary>
    [Flags]
    public enum ValidationAttributes {
        None                    = 0x00000000,
        InternetAccess          = 0x00000001,
        PlayerAccount           = 0x00000001 | 0x00000002,
        FacebookAccount         = 0x00000001 | 0x00000002 | 0x00000004
    }

    /// <summary>
    /// Persisted by SaveCookie and restored by LoadCookie. Registration, renewal and FullReset
    /// rewrite it, and IsValid reads its ids.
    /// </summary>
    [HideInInspector]
    public TELRONEXCookie m_TELRONEXCookie = new TELRONEXCookie();
    /// <summary>
    /// Filled from timestamp responses as local time. OnTestInternetConnection resets it to the
    /// default value first, so its year also serves as the result of the connection test.
    /// </summary>
    public DateTime m_ServerDateTime;

    /// <summary>
    /// Holds each WWW that is still tracked. RunRequest adds the entry, and HandleRequest,
    /// UpdateRequests, RemoveRequest and ClearAllRequests remove it. Once an entry is gone,
    /// HandleRequest ignores that WWW, so its callbacks never run.
    /// </summary>
    Dictionary<WWW, RequestWrapper> m_ActiveRequests = new Dictionary<WWW, RequestWrapper>();

    /// <summary>
    /// Static, so one list serves every instance. The connection flag, the registration state and
    /// the cookie's player and Facebook ids call these callbacks when their value actually changes.
    /// </summary>
    public static List<TELRONEXStateChangeCallback> m_StateChangeCallbacks = new List<TELRONEXStateChangeCallback>();
    private bool _m_HasInternetConnection = false;
    /// <summary>
    /// Callbacks fire only on a real change. For example, setting false while it is already false
    /// does nothing.
    /// </summary>
    public bool m_HasInternetConnection {
        get { return _m_HasInternetConnection; }
        set {
            bool oldValue = _m_HasInternetConnection;
            _m_HasInternetConnection = value;
            if (oldValue != _m_HasInternetConnection) DoStateChangeCallbacks();
        }
    }
    /// <summary>
    /// Walks by index and re-reads Count on each pass, so a callback appended during the loop is
    /// also called in the same pass. Null entries are skipped.
    /// </summary>
    public static void DoStateChangeCallbacks() {
        for(int i = 0; i < m_StateChangeCallbacks.Count; i++) {
            TELRONEXStateChangeCallback cb = m_StateChangeCallbacks[i];
            if (cb != null) cb();
        }
    }

    /// <summary>
    /// Pairs a WWW with the arguments that produced it and its start time. Callbacks receive it so
    /// they can read the response text and arguments.
    /// </summary>
    public class RequestWrapper {
        public WWW www;
        public RequestArguments reqArg;
        public float requestTime;
    }

    /// <summary>
    /// Everything needed to send or resend a request. A retry reuses the same instance, so
    /// tryCounter is shared between the failure retries in HandleRequest and the timeout retries in
    /// UpdateRequests.
    /// </summary>
    public class RequestArguments {
        public string address;
        public List<RequestCallback> callbacks = new List<RequestCallback>();
        public Dictionary<string, string> headers = new Dictionary<string, string>();
        public JSONObject payload;
        public JSONArray payloadArray;
        public string payloadString;
        /// <summary>
        /// Enables one resend after a failed or timed-out attempt.
        /// </summary>
        public bool repeatIfFail;        
        /// <summary>
        /// Only requests with this set are ever dropped by the timeout scan; the others stay
        /// tracked until their WWW completes.
        /// </summary>
        public bool checkForTimeout;
        /// <summary>
        /// When true and a token is stored, RunRequest validates or renews the token before
        /// sending.
        /// </summary>
        public bool checkAccessToken = true;
        public int tryCounter;
        /// <summary>
        /// Matched by RemoveRequest. It stays 0 unless the caller assigns one, for example from
        /// GetRequestID.
        /// </summary>
        public int requestID;
        /// <summary>
        /// Carried so the upload and download callbacks can log which stored object the request
        /// concerned.
        /// </summary>
        public string userdataid;
    }

    /// <summary>
    /// Receives the tracked wrapper and the error value that HandleRequest derived from the WWW, or
    /// Unknown when the timeout scan gives up.
    /// </summary>
    public delegate void RequestCallback(RequestWrapper rw, TELRONEXServerError.Value erval);
    public delegate void TELRONEXStateChangeCallback();

    int m_NextRequestID = 0;

    /// <summary>
    /// HMAC-SHA1 keyed with the API key in Awake and reused for every checksum.
    /// </summary>
    HMac m_HMAC;

    /// <summary>
    /// Builds the HMAC before any Register or RenewAccessToken call can need it, and sets the
    /// test-server flag from the URL.
    /// </summary>
    public override void Awake() {
        base.Awake();

        m_HMAC = new HMac(new Sha1Digest());
        m_HMAC.Init(new KeyParameter(Encoding.UTF8.GetBytes(m_APIKey)));

        if(m_TELRONEXServerURL.ToLower().Contains("test")) {
            m_IsTestServer = true;
            m_TestServerErrorStyle.normal.textColor = Color.red;
        }
        else {
            m_IsTestServer = false;
        }
    }

    /// <summary>
    /// Startup sequence. It restores the cookie, then runs the Facebook and player validations
    /// without logging in, so it only confirms an existing session. Only when these succeed does it
    /// download the cloud profile and start the Facebook-related account calls.
    /// </summary>
    public IEnumerator DigestCookie() {
        Debug.Log("[TELRONEX] DigestCookie");

        LoadCookie();

        // loginIfNeeded is false, so neither registration nor any Facebook login is started here;
        // showBlock shows the busy screen during the check.
        yield return StartCoroutine(Validate(ValidationAttributes.FacebookAccount, false, false, true, "DigestCookie"));
        yield return StartCoroutine(Validate(ValidationAttributes.PlayerAccount, false, true, true, "DigestCookie"));
        // IsValid only reads cached state, which the two validations above have just refreshed.
        if(IsValid(ValidationAttributes.PlayerAccount)) {
            yield return Singleton<TELRONEXPlayerProfilerManager>.Instance.StartCoroutine(Singleton<TELRONEXPlayerProfilerManager>.Instance.DoDownloadCloudProfile(false, true, true));
        }
        if(IsValid(ValidationAttributes.FacebookAccount)) {
            Singleton<TELRONEXAccountManager>.Instance.SendFacebookFriends();
            Singleton<TELRONEXAccountManager>.Instance.LogUserData();
            Singleton<TELRONEXAccountManager>.Instance.RequestBirthdayStamp();
            Singleton<TELRONEXAccountManager>.Instance.FirstLoginCheck();
        }
        Debug.Log("[TELRONEX] DigestCookie Done");
    }

    void Update() {
        UpdateRequests();
    }

    /// <summary>
    /// Writes the cookie fields in a fixed order that LoadCookie must read back in exactly the same
    /// order. FileMode.Create truncates any earlier file. The parsed expiry date is not stored;
    /// LoadCookie re-parses it from the expiry string.
    /// </summary>
    public void SaveCookie() {
        string filename = Application.persistentDataPath + "/cookie.data";

        Stream stream = new FileStream(filename, FileMode.Create, FileAccess.ReadWrite, FileShare.None);

        if (stream != null) {
            BinaryWriter pw = new BinaryWriter(stream);
            // Nullable strings are written as empty strings because BinaryWriter rejects a null
            // string.
            pw.Write(m_TELRONEXCookie.m_InstallationID ?? string.Empty);
            pw.Write(m_TELRONEXCookie.m_AccessToken ?? string.Empty);
            pw.Write(m_TELRONEXCookie.m_AccessTokenExpiry ?? string.Empty);

            pw.Write(m_TELRONEXCookie.m_PlayerID);
            pw.Write(m_TELRONEXCookie.m_Username);
            pw.Write(m_TELRONEXCookie.m_FacebookID);
            pw.Write(m_TELRONEXCookie.m_DisplayName ?? string.Empty);
            // The boolean takes one byte and each birth-date int takes four bytes, matching
            // ReadBoolean and ReadInt32 in LoadCookie.
            pw.Write(m_TELRONEXCookie.m_Male);
            pw.Write(m_TELRONEXCookie.m_BirthDateYear);
            pw.Write(m_TELRONEXCookie.m_BirthDateMonth);
            pw.Write(m_TELRONEXCookie.m_BirthDateDay);

            pw.Flush();
            pw.Close();            
        }
    }

    /// <summary>
    /// Leaves the in-memory cookie untouched when no file exists. The player and Facebook ids are
    /// assigned through their properties, so restoring different ids fires the state callbacks.
    /// </summary>
    public void LoadCookie() {
        string filename = Application.persistentDataPath + "/cookie.data";
        if(!File.Exists(filename)) return;
        
        Stream stream = new FileStream(filename, FileMode.Open, FileAccess.Read, FileShare.None);

        if (stream != null) {
            BinaryReader pr = new BinaryReader(stream);
            m_TELRONEXCookie.m_InstallationID = pr.ReadString();
            m_TELRONEXCookie.m_AccessToken = pr.ReadString();
            m_TELRONEXCookie.m_AccessTokenExpiry = pr.ReadString();
            // On a parse failure the out value becomes DateTime.MinValue, so ValidateAccessToken
            // sees the token as expired and takes the renewal path.
            DateTime.TryParse(m_TELRONEXCookie.m_AccessTokenExpiry, out m_TELRONEXCookie.m_AccessTokenExpiryDate);

            m_TELRONEXCookie.m_PlayerID = pr.ReadString();
            m_TELRONEXCookie.m_Username = pr.ReadString();
            m_TELRONEXCookie.m_FacebookID = pr.ReadString();
            m_TELRONEXCookie.m_DisplayName = pr.ReadString();
            m_TELRONEXCookie.m_Male = pr.ReadBoolean();
            m_TELRONEXCookie.m_BirthDateYear = pr.ReadInt32();
            m_TELRONEXCookie.m_BirthDateMonth = pr.ReadInt32();
            m_TELRONEXCookie.m_BirthDateDay = pr.ReadInt32();

            pr.Close();
        }
    }

    /// <summary>
    /// Pre-increments and skips 0, so an id handed out here never equals the default requestID of
    /// 0. In the default unchecked context the counter wraps from int.MaxValue to negative values
    /// and passes 0 again, where it steps to 1.
    /// </summary>
    public int GetRequestID() {
        m_NextRequestID++;
        if(m_NextRequestID == 0) m_NextRequestID++;
        return m_NextRequestID;
    }

    /// <summary>
    /// Despite its name, this returns an HMAC-SHA1 keyed with the API key: 20 bytes, which callers
    /// hex-encode into 40 lowercase characters. DoFinal resets the MAC, so each call starts from a
    /// fresh state.
    /// </summary>
    private byte[] DoSHA1(byte[] input) {
        m_HMAC.BlockUpdate(input, 0, input.Length);
        byte[] outBytes = new byte[m_HMAC.GetMacSize()];
        int len = m_HMAC.DoFinal(outBytes, 0);
        return outBytes;
    }

    /// <summary>
    /// Sends one attempt of a request and registers it for timeout tracking. It finishes by handing
    /// the result to HandleRequest, which may call this method again with the same arguments to
    /// retry.
    /// </summary>
    public IEnumerator RunRequest(RequestArguments reqArg) {

        // Runs before the request is built; a token header the caller copied from the cookie is
        // refreshed, so the request carries a renewed token.
        if(reqArg.checkAccessToken && !string.IsNullOrEmpty(m_TELRONEXCookie.m_AccessToken)) yield return StartCoroutine(ValidateAccessToken(true, false));
        if(reqArg.headers.ContainsKey("telronex-access-token")) reqArg.headers["telronex-access-token"] = m_TELRONEXCookie.m_AccessToken;
        
        Debug.Log("RunRequest: " + reqArg.address);
        WWW www = null;
        // Payload precedence is the JSON object, then the JSON array, then the string. With no
        // payload, WWW is given null data and sends a GET; with any payload it sends a POST body.
        if(reqArg.payload == null && reqArg.payloadArray == null && string.IsNullOrEmpty(reqArg.payloadString)) {
            www = new WWW(reqArg.address, (byte[])null, reqArg.headers);
        }
        else if (reqArg.payload != null) {
            string jsonStr = reqArg.payload.ToString();
            byte[] bytes = Encoding.UTF8.GetBytes(jsonStr);
            www = new WWW(reqArg.address, bytes, reqArg.headers);
        } 
        else if(reqArg.payloadArray != null) {
            www = new WWW(reqArg.address, Encoding.UTF8.GetBytes(reqArg.payloadArray.ToString()), reqArg.headers);
        }
        else if(!string.IsNullOrEmpty(reqArg.payloadString)) {
            www = new WWW(reqArg.address, Encoding.UTF8.GetBytes(reqArg.payloadString), reqArg.headers);
        }
        
        RequestWrapper rw = new RequestWrapper();
        rw.www = www;
        rw.reqArg = reqArg;
        // Resets on every attempt, so a resend gets a full new timeout window.
        rw.requestTime = Time.time;
        m_ActiveRequests.Add(www, rw);

        yield return www;

        HandleRequest(www, reqArg);
    }

    /// <summary>
    /// Returns without callbacks when the WWW is no longer tracked, for example after it timed out,
    /// was removed or was cleared. A completion and a timeout therefore never both run callbacks
    /// for the same attempt.
    /// </summary>
    void HandleRequest(WWW www, RequestArguments reqArg) {
        RequestWrapper rw = null;
        if(!m_ActiveRequests.TryGetValue(www, out rw)) return;
        m_ActiveRequests.Remove(www);
        
        bool doCallbacks = true;
        TELRONEXServerError.Value erval = TELRONEXServerError.GetError(www);
        Debug.Log("[TELRONEX] Request Result: " + erval.ToString() + " for " + reqArg.address);                          
        // OK and Unauthorized go straight to the callbacks; every other value is logged and may be
        // retried.
        switch(erval) {
            case TELRONEXServerError.Value.OK:
            break;
            case TELRONEXServerError.Value.Unauthorized:
            break;
            default: {                
                Debug.LogError("[TELRONEX] Request Result1 " + www.error);
                // Trace: tryCounter starts at 0. The first failure raises it to 1 and resends
                // without callbacks; the second raises it to 2 and runs the callbacks with the
                // error. Without repeatIfFail, the callbacks run after the first failure.
                if(rw.reqArg.repeatIfFail) {
                    rw.reqArg.tryCounter++;
                    if(rw.reqArg.tryCounter < 2) {
                        StartCoroutine(RunRequest(rw.reqArg));
                        doCallbacks = false;
                    }
                    else {
                        // The connection-problem message appears only for these two values, and
                        // only after the retry is used up.
                        if(erval == TELRONEXServerError.Value.InternalServerError || erval == TELRONEXServerError.Value.Unknown) {
                            Singleton<GameManager>.Instance.simpleMessageBox.labelText.text = MonsterUtility.Localize("Menus/loc_message_internet_problem");
                            Singleton<GameManager>.Instance.simpleMessageBox.openClose.Open();
                        }  
                    }
                }
            }
            break;
        }

        // Callbacks run in the order they were added. For example, OnUploadData logs before the
        // caller's own callback runs.
        if(doCallbacks) {
            for(int i=0;i<reqArg.callbacks.Count;i++) {
                RequestCallback cb = reqArg.callbacks[i];
                if(cb != null) cb(rw, erval);
            }
        }
    }

    void UpdateRequests() {
        // Keys are collected and removed after the loop, because changing a Dictionary while
        // enumerating it throws. The loop walks a copy: the resend and the connection test below
        // add their requests as they start.
        List<WWW> remList = new List<WWW>();
        foreach(KeyValuePair<WWW, RequestWrapper> kvp in new Dictionary<WWW, RequestWrapper>(m_ActiveRequests)) {
            // Trace with the default 5 seconds: a request started at Time.time 10 is handled on
            // the first frame where the difference exceeds 5.
            if((Time.time - kvp.Value.requestTime) > m_NetworkTimeout) {
                if(kvp.Value.reqArg.checkForTimeout) {
                    // The counter only grows from zero, so after this increment it is at least 1,
                    // and a silent connection test is started on each timeout of a repeating
                    // request.
                    if(kvp.Value.reqArg.repeatIfFail) {
                        kvp.Value.reqArg.tryCounter++;
                        if(kvp.Value.reqArg.tryCounter >= 1) {
                            StartCoroutine(TestInternetConnection(true));
                        }
                        // On the second timeout the request is dropped. The connection message
                        // shows only if the connection flag is still set at this moment; the
                        // callbacks run with Unknown either way.
                        if(kvp.Value.reqArg.tryCounter >= 2) {
                            if(m_HasInternetConnection) {
                                Singleton<GameManager>.Instance.simpleMessageBox.labelText.text = MonsterUtility.Localize("Menus/loc_message_internet_problem");
                                Singleton<GameManager>.Instance.simpleMessageBox.openClose.Open();
                                Singleton<GameManager>.Instance.simpleBusyScreen.Close();
                            }
                            for(int i = 0; i < kvp.Value.reqArg.callbacks.Count; i++) {
                                RequestCallback callback = kvp.Value.reqArg.callbacks[i];
                                if(callback != null) callback(kvp.Value, TELRONEXServerError.Value.Unknown);
                            }
                        }
                        else {
                            // The resend creates a new WWW and a new entry. The old entry is
                            // removed after the loop, so if the old WWW finishes later,
                            // HandleRequest ignores it.
                            StartCoroutine(RunRequest(kvp.Value.reqArg));
                        }
                    }
                    // Every timed-out request with checkForTimeout is dropped here. One without
                    // repeatIfFail is dropped without any callback.
                    remList.Add(kvp.Key);
                }
            }
        }

        while(remList.Count > 0) {
            m_ActiveRequests.Remove(remList[0]);
            remList.RemoveAt(0);
        }
    }

    /// <summary>
    /// Removes the first request with this id, and returns at once so the enumeration does not
    /// continue over the changed dictionary. HandleRequest then ignores the completed WWW, so the
    /// request's callbacks never run.
    /// </summary>
    public void RemoveRequest(int reqID) {
        foreach(KeyValuePair<WWW, RequestWrapper> kvp in m_ActiveRequests) {
            if(kvp.Value.reqArg.requestID == reqID) {
                m_ActiveRequests.Remove(kvp.Key);
                return;
            }
        }
    }

    /// <summary>
    /// Stops tracking every request. Requests still in flight then finish without callbacks, and
    /// timed-out requests are no longer retried.
    /// </summary>
    public void ClearAllRequests() {
        m_ActiveRequests.Clear();
    }

    /// <summary>
    /// Moves the state to Pending. When an installation id is already stored, it moves straight to
    /// ValidateAccessToken without a request, and m_RegisterBusy stays false so the caller's wait
    /// ends at once.
    /// </summary>
    void Register() {
        Debug.Log("[TELRONEX] Register");
        m_RegisterBusy = false;
        m_TELRONEXRegistration = TELRONEXRegistration.Pending;
        if(!string.IsNullOrEmpty(m_TELRONEXCookie.m_InstallationID)) {
            m_TELRONEXRegistration = TELRONEXRegistration.ValidateAccessToken;
            return;
        }

        // The checksum is the lowercase hex of the HMAC over the game id, 40 characters long, sent
        // as a query parameter.
        byte[] checksumBytes = DoSHA1(Encoding.UTF8.GetBytes(m_GameID));
        StringBuilder checksumStr = new StringBuilder();
        for (int i = 0; i < checksumBytes.Length; i++) checksumStr.Append(checksumBytes[i].ToString("x2"));

        RequestArguments reqArg = new RequestArguments();
        reqArg.address = m_TELRONEXServerURL + "/rest/api/games/" + m_GameID + "/installations?checksum=" + checksumStr.ToString();
        reqArg.callbacks.Add(OnRegister);
        reqArg.repeatIfFail = true;
        reqArg.checkForTimeout = true;
        // No token exists before registration, and skipping the check keeps RunRequest from
        // entering token validation.
        reqArg.checkAccessToken = false;
        JSONObject json = new JSONObject();
        json.Add("platformFamily", "ANDROID");
        json.Add("deviceName", SystemInfo.deviceUniqueIdentifier.ToString());
        json.Add("platformName", SystemInfo.deviceModel.ToString() + ' ' + SystemInfo.operatingSystem.ToString());
        reqArg.payload = json;
        reqArg.headers["Content-Type"] = "application/json";

        // Set just before sending. OnRegister clears it, and ValidateTELRONEX polls it every
        // frame.
        m_RegisterBusy = true;
        StartCoroutine(RunRequest(reqArg));
    }

    /// <summary>
    /// On success it stores the new installation and token and clears the player id, so the player
    /// counts as not logged in until a later login sets it. On any failure it resets and saves the
    /// cookie and shows the connection message.
    /// </summary>
    void OnRegister(RequestWrapper rw, TELRONEXServerError.Value erval) {
        switch(erval) {
            case TELRONEXServerError.Value.OK: {
                Debug.Log("[TELRONEX] registered");
                JSONObject jsonReceived = JSONObject.Parse(rw.www.text);
                m_TELRONEXCookie.m_InstallationID = jsonReceived.GetString("id");
                m_TELRONEXCookie.m_AccessToken = jsonReceived.GetString("accessToken");
                m_TELRONEXCookie.m_AccessTokenExpiry = jsonReceived.GetString("accessTokenExpiry");
                // A failed parse leaves the expiry at DateTime.MinValue, which makes the next
                // ValidateAccessToken renew the token.
                DateTime.TryParse(m_TELRONEXCookie.m_AccessTokenExpiry, out m_TELRONEXCookie.m_AccessTokenExpiryDate);
                m_TELRONEXCookie.m_PlayerID = string.Empty;
                SaveCookie();
                m_TELRONEXRegistration = TELRONEXRegistration.Active;
                Singleton<RaceLeaderboard>.Instance.GetLeaderboardList();
            } break;
            default: {
                Debug.LogError("[TELRONEX] registration failed");
                m_TELRONEXRegistration = TELRONEXRegistration.None;
                m_TELRONEXCookie.FullReset();
                SaveCookie();
                Singleton<GameManager>.Instance.simpleMessageBox.labelText.text = MonsterUtility.Localize("Menus/loc_message_internet_problem");
                Singleton<GameManager>.Instance.simpleMessageBox.openClose.Open();
                Singleton<GameManager>.Instance.simpleBusyScreen.Close();
            } break;
        }
        // Cleared in every case, so the wait loops in ValidateTELRONEX and ValidateAccessToken
        // always end once the request completes.
        m_RegisterBusy = false;
    }


    /// <summary>
    /// Asks the server for a new token for the stored installation. The checksum is the HMAC over
    /// the game id and the installation id joined by "/". The request retries once on failure but
    /// has no timeout check, so it stays tracked until the WWW completes.
    /// </summary>
    void RenewAccessToken() {
        Debug.Log("[TELRONEX] RenewAccessToken");
        m_RenewAccessTokenBusy = false;
        string checksumString =  m_GameID + "/" + m_TELRONEXCookie.m_InstallationID;

        byte[] checksumBytes = DoSHA1(Encoding.UTF8.GetBytes(checksumString));
        StringBuilder checksumStr = new StringBuilder();
        for (int i = 0; i < checksumBytes.Length; i++) checksumStr.Append(checksumBytes[i].ToString("x2"));

        RequestArguments reqArg = new RequestArguments();
        reqArg.address = m_TELRONEXServerURL + "/rest/api/games/" + m_GameID + "/installations/" + m_TELRONEXCookie.m_InstallationID + "/renew?checksum=" + checksumStr.ToString();
        reqArg.callbacks.Add(OnRenewAccessToken);
        reqArg.repeatIfFail = true;
        reqArg.checkAccessToken = false;
        // A non-null empty object makes RunRequest send a body, so the request goes out as a POST
        // rather than a GET.
        reqArg.payload = new JSONObject();
        m_RenewAccessTokenBusy = true;
        StartCoroutine(RunRequest(reqArg));
    }

    /// <summary>
    /// Success stores the new token and marks the registration Active. NotFound leads to
    /// re-registration. Any other result, including Unauthorized, resets the cookie and leaves the
    /// state at None.
    /// </summary>
    void OnRenewAccessToken(RequestWrapper rw, TELRONEXServerError.Value erval) {        
        switch(erval) {
            case TELRONEXServerError.Value.OK: {
                Debug.Log("[TELRONEX] renewed");
                JSONObject jsonReceived = JSONObject.Parse(rw.www.text);
                m_TELRONEXCookie.m_InstallationID = jsonReceived.GetString("id");
                m_TELRONEXCookie.m_AccessToken = jsonReceived.GetString("accessToken");
                m_TELRONEXCookie.m_AccessTokenExpiry = jsonReceived.GetString("accessTokenExpiry");
                DateTime.TryParse(m_TELRONEXCookie.m_AccessTokenExpiry, out m_TELRONEXCookie.m_AccessTokenExpiryDate);
                SaveCookie();
                m_TELRONEXRegistration = TELRONEXRegistration.Active;
                Singleton<RaceLeaderboard>.Instance.GetLeaderboardList();
            } break;
            // The server no longer knows this installation. The state passes through None to
            // ReRegister, firing state callbacks twice. The installation id is dropped, so
            // ValidateAccessToken registers again when it sees ReRegister.
            case TELRONEXServerError.Value.NotFound: {
                m_TELRONEXRegistration = TELRONEXRegistration.None;
                m_TELRONEXCookie.FullReset();
                m_TELRONEXCookie.m_InstallationID = string.Empty;
                SaveCookie();
                m_TELRONEXRegistration = TELRONEXRegistration.ReRegister;
            } break;
            // The cookie keeps its installation id here, so a later Register goes to
            // ValidateAccessToken again rather than registering anew.
            default: {
                m_TELRONEXRegistration = TELRONEXRegistration.None;
                m_TELRONEXCookie.FullReset();
                SaveCookie();
                Singleton<GameManager>.Instance.simpleMessageBox.labelText.text = MonsterUtility.Localize("Menus/loc_message_internet_problem");
                Singleton<GameManager>.Instance.simpleMessageBox.openClose.Open();
                Singleton<GameManager>.Instance.simpleBusyScreen.Close();
            } break;
        }
        m_RenewAccessTokenBusy = false;
    }

    /// <summary>
    /// With loginIfNeeded false, Register is not called, so the token is validated only if the
    /// state is already ValidateAccessToken; otherwise the state is left unchanged.
    /// </summary>
    IEnumerator ValidateTELRONEX(bool loginIfNeeded, bool silent) {
        if(loginIfNeeded) {
            Register();
            while(m_RegisterBusy) yield return new WaitForEndOfFrame();
        }
        if(m_TELRONEXRegistration == TELRONEXRegistration.ValidateAccessToken) {
            yield return StartCoroutine(ValidateAccessToken(loginIfNeeded, silent));
        }
    }

    /// <summary>
    /// Busy flags set before a request is sent and cleared by its callback. The coroutines poll
    /// them once per frame.
    /// </summary>
    bool m_RegisterBusy = false;
    bool m_RenewAccessTokenBusy = false;

    /// <summary>
    /// Ensures only one Validate runs at a time. Every exit from Validate must clear it, or later
    /// calls wait forever.
    /// </summary>
    bool m_ValidateMutex = false;

    /// <summary>
    /// Register sets Pending, then either ValidateAccessToken or, through OnRegister, Active or
    /// None. Renewal leads to Active, ReRegister or None, and a confirmed token sets Active.
    /// Validate requires Active to continue.
    /// </summary>
    public enum TELRONEXRegistration {
        None,
        Pending,
        ValidateAccessToken,
        ReRegister,
        Active,
    }

    [HideInInspector]
    private TELRONEXRegistration _telronexRegistration = TELRONEXRegistration.None;
    /// <summary>
    /// Logs every assignment, including one that does not change the value, but fires the state
    /// callbacks only on a change.
    /// </summary>
    public TELRONEXRegistration m_TELRONEXRegistration {
        get { return _telronexRegistration; }
        set {
            Debug.Log("[TELRONEX] RegistrationState: " + _telronexRegistration.ToString() + " -> " + value.ToString());
            TELRONEXRegistration oldValue = _telronexRegistration;
            _telronexRegistration = value;
            if (oldValue != _telronexRegistration) DoStateChangeCallbacks();
        }
    }

    bool m_BusyRequestValidateToken = false;
    bool m_TokenValid = false;
    /// <summary>
    /// Checks the stored token by fetching the current player. A call made while a check is already
    /// running returns at once. checkAccessToken is false because RunRequest would otherwise start
    /// ValidateAccessToken, which calls this method.
    /// </summary>
    public void RequestValidateToken() {
        if(m_BusyRequestValidateToken) return;
        Debug.Log("[TELRONEX] RequestValidateToken");

        RequestArguments reqArg = new RequestArguments();
        reqArg.address = m_TELRONEXServerURL + "/rest/api/players/me";
        reqArg.headers["telronex-access-token"] = m_TELRONEXCookie.m_AccessToken;
        reqArg.callbacks.Add(OnRequestValidateToken);
        reqArg.repeatIfFail = true;
        reqArg.checkAccessToken = false;

        m_BusyRequestValidateToken = true;
        m_TokenValid = false;
        Singleton<TELRONEXManager>.Instance.StartCoroutine(RunRequest(reqArg));
    }
    /// <summary>
    /// Only OK marks the token valid. Unauthorized and any other error leave it false, as set when
    /// the request started, so ValidateAccessToken falls back to renewal.
    /// </summary>
    void OnRequestValidateToken(RequestWrapper rw, TELRONEXServerError.Value erval) {
        switch(erval) {
            case TELRONEXServerError.Value.OK: {
                Debug.Log("[TELRONEX] OnRequestValidateToken");
                m_TokenValid = true;
            } break;
            case TELRONEXServerError.Value.Unauthorized: {
                Debug.Log("[TELRONEX] OnRequestValidateToken");
                m_TokenValid = false;
            } break;
        }
        m_BusyRequestValidateToken = false;
    }

    /// <summary>
    /// Trace: when the local time is past the stored expiry, the token is renewed only if
    /// loginIfNeeded is set; otherwise nothing changes. When not expired, the server checks it: a
    /// valid token sets Active, and an invalid one is renewed regardless of loginIfNeeded. After a
    /// renewal that returned ReRegister, a fresh registration follows.
    /// </summary>
    IEnumerator ValidateAccessToken(bool loginIfNeeded, bool silent) {
        if(DateTime.Now > m_TELRONEXCookie.m_AccessTokenExpiryDate) {
            if(loginIfNeeded) {
                RenewAccessToken();
                while(m_RenewAccessTokenBusy) yield return new WaitForEndOfFrame();

                if(m_TELRONEXRegistration == TELRONEXRegistration.ReRegister) {
                    Register();
                    while(m_RegisterBusy) yield return new WaitForEndOfFrame();
                }
            }
        }
        else {
            RequestValidateToken();
            while (m_BusyRequestValidateToken) {
                yield return new WaitForEndOfFrame();
            }           
            if(m_TokenValid) {
                m_TELRONEXRegistration = TELRONEXRegistration.Active;
            }
            else {
                RenewAccessToken();
                while(m_RenewAccessTokenBusy) yield return new WaitForEndOfFrame();

                if(m_TELRONEXRegistration == TELRONEXRegistration.ReRegister) {
                    Register();
                    while(m_RegisterBusy) yield return new WaitForEndOfFrame();
                }
            }
        }
    }

    /// <summary>
    /// Stores JSON under the given object id as a POST carrying a PUT override header. It is sent
    /// once, with no retry or timeout drop. Because checkAccessToken stays true, RunRequest may
    /// renew the token first and then overwrites the header with the current one.
    /// </summary>
    public void UploadData(string dataid, string jsonData, RequestCallback rc) {
        Debug.Log("[TELRONEX] UploadData: " + dataid);
        RequestArguments reqArg = new RequestArguments();
        reqArg.address = Singleton<TELRONEXManager>.Instance.m_TELRONEXServerURL + "/rest/api/storage/object/me/" + dataid;
        reqArg.headers["telronex-access-token"] = m_TELRONEXCookie.m_AccessToken;
        reqArg.headers["Content-Type"] = "application/json";
        reqArg.headers["Telronex-Http-Method-Override"] = "PUT";
        reqArg.callbacks.Add(OnUploadData);
        // The caller's callback runs after OnUploadData. A null callback is skipped by
        // HandleRequest.
        reqArg.callbacks.Add(rc);
        reqArg.userdataid = dataid;
        reqArg.payloadString = jsonData;

        StartCoroutine(RunRequest(reqArg));
    }

    void OnUploadData(RequestWrapper rw, TELRONEXServerError.Value erval) {
        switch(erval) {
            case TELRONEXServerError.Value.OK: {
                Debug.Log("[TELRONEX] OnUploadData: " + rw.reqArg.userdataid);                
            } break;            
            default: {
                Debug.LogError(rw.www.error);
            } break;
        }
    }

    /// <summary>
    /// Fetches the stored object as a GET with the current token. It is a single attempt, and
    /// NotFound reaches the caller's callback like any other result.
    /// </summary>
    public void DownloadData(string dataid, RequestCallback rc) {
        Debug.Log("[TELRONEX] OnFirstloginCheck");
        RequestArguments reqArg = new RequestArguments();
        reqArg.address = Singleton<TELRONEXManager>.Instance.m_TELRONEXServerURL + "/rest/api/storage/object/me/" + dataid;
        reqArg.headers["telronex-access-token"] = m_TELRONEXCookie.m_AccessToken;
        reqArg.callbacks.Add(OnDownloadData);
        reqArg.callbacks.Add(rc);
        reqArg.userdataid = dataid;
        
        StartCoroutine(RunRequest(reqArg));
    }

    void OnDownloadData(RequestWrapper rw, TELRONEXServerError.Value erval) {
        switch(erval) {
            case TELRONEXServerError.Value.OK: {
                Debug.Log("[TELRONEX] OnDownloadData: " + rw.reqArg.userdataid);                
            } break;
            case TELRONEXServerError.Value.NotFound: {
                Debug.Log("[TELRONEX] OnDownloadData: data '" + rw.reqArg.userdataid + "' not found");                
            } break;
            default: {
                Debug.LogError(rw.www.error);
            } break;
        }
    }

    /// <summary>
    /// Fire-and-forget timestamp fetch; only a successful response updates m_ServerDateTime.
    /// </summary>
    public void RequestServerTimeStamp() {        
        RequestArguments reqArg = new RequestArguments();
        reqArg.address = m_TELRONEXServerURL + "/rest/api/timestamp";
        reqArg.callbacks.Add(OnRequestServerTimeStamp);
        StartCoroutine(RunRequest(reqArg));
    }

    /// <summary>
    /// The body is read as milliseconds since the Unix epoch. For example, "1500" becomes 1.5
    /// seconds, that is 1970-01-01 00:00:01.5 UTC, which is then converted to local time. An
    /// unparseable body leaves 0, which gives the epoch itself.
    /// </summary>
    void OnRequestServerTimeStamp(RequestWrapper rw, TELRONEXServerError.Value erval) {
        switch(erval) {
            case TELRONEXServerError.Value.OK: {
                double timeStamp = 0;
                double.TryParse(rw.www.text, out timeStamp);
                timeStamp /= 1000.0;

                m_ServerDateTime = new DateTime(1970, 1, 1, 0, 0, 0, 0, System.DateTimeKind.Utc);
                m_ServerDateTime = m_ServerDateTime.AddSeconds(timeStamp).ToLocalTime();
            } break;
        }
    }

    bool m_TestInternetConnectionActive = false;
    /// <summary>
    /// Reports a connection only if a timestamp request succeeds and yields a year between 1971 and
    /// 2099. A failed request leaves the default DateTime with year 1, and an unparseable body
    /// gives the epoch year, so both count as offline. The coroutine waits until the request's
    /// callback runs.
    /// </summary>
    public IEnumerator TestInternetConnection(bool silent) {
        m_TestInternetConnectionActive = true;
        RequestArguments reqArg = new RequestArguments();
        reqArg.address = m_TELRONEXServerURL + "/rest/api/timestamp";
        reqArg.callbacks.Add(OnTestInternetConnection);
        reqArg.checkAccessToken = false;
        // The request has neither a retry nor a timeout check, and concurrent tests share
        // m_TestInternetConnectionActive.
        StartCoroutine(RunRequest(reqArg));

        while (m_TestInternetConnectionActive) yield return new WaitForEndOfFrame();

        m_HasInternetConnection = m_ServerDateTime.Year > 1970 && m_ServerDateTime.Year < 2100;
        if(!silent && !m_HasInternetConnection) {
            Singleton<GameManager>.Instance.simpleMessageBox.labelText.text = MonsterUtility.Localize("Menus/loc_message_internet_connection");
            Singleton<GameManager>.Instance.simpleMessageBox.openClose.Open();
        }
    }

    void OnTestInternetConnection(RequestWrapper rw, TELRONEXServerError.Value erval) {
        // Cleared first, so a stale value from an earlier request cannot make a failed test look
        // successful.
        m_ServerDateTime = new DateTime();
        switch(erval) {
            case TELRONEXServerError.Value.OK: {
                double timeStamp = 0;
                double.TryParse(rw.www.text, out timeStamp);
                timeStamp /= 1000.0;

                m_ServerDateTime = new DateTime(1970, 1, 1, 0, 0, 0, 0, System.DateTimeKind.Utc);
                m_ServerDateTime = m_ServerDateTime.AddSeconds(timeStamp).ToLocalTime();
            } break;
        }
        m_TestInternetConnectionActive = false;
    }

    /// <summary>
    /// Waits for the mutex, optionally shows the busy screen, then runs the steps selected by the
    /// flags in a fixed order. Each failure closes the busy screen and releases the mutex before
    /// yield break, and the result is read afterwards through IsValid or the cookie.
    /// </summary>
    public IEnumerator Validate(ValidationAttributes validationAttr, bool loginIfNeeded, bool silent, bool showBlock, string debuginfo) {
        while(m_ValidateMutex) yield return new WaitForEndOfFrame();
        m_ValidateMutex = true;
        Debug.Log("[TELRONEX] Validate from " + debuginfo + ": attr: " + validationAttr.ToString() + " loginIfNeeded: " + loginIfNeeded.ToString() + " silent: " + silent.ToString() + " showBlock: " + showBlock.ToString());
        Debug.Log("[TELRONEX] CurrentState: m_HasInternetConnection:" + m_HasInternetConnection.ToString() 
            + " PlayerID: " + m_TELRONEXCookie.m_PlayerID.ToString() 
            + " FacebookID: " +m_TELRONEXCookie._m_FacebookID.ToString() 
            + " TELRONEX Username: " + m_TELRONEXCookie.m_Username.ToString()
            );
        if(showBlock) Singleton<GameManager>.Instance.simpleBusyScreen.Open();

        // FacebookAccount and PlayerAccount both contain this bit, so every validation starts with
        // the connection test.
        if((validationAttr & ValidationAttributes.InternetAccess) == ValidationAttributes.InternetAccess) {
            yield return StartCoroutine(TestInternetConnection(silent));
            if(!m_HasInternetConnection) {
                if(showBlock) Singleton<GameManager>.Instance.simpleBusyScreen.Close();
                m_ValidateMutex = false;
                yield break;
            }
        }

        if((validationAttr & ValidationAttributes.PlayerAccount) == ValidationAttributes.PlayerAccount) {
            yield return StartCoroutine(ValidateTELRONEX(loginIfNeeded, silent));
            if(m_TELRONEXRegistration != TELRONEXRegistration.Active) {
                if(showBlock) Singleton<GameManager>.Instance.simpleBusyScreen.Close();
                m_ValidateMutex = false;
                yield break;
            }
        }

        // Validates the Facebook session first, then rejects a session whose user differs from the
        // one stored in the cookie. It then makes sure the player is logged in and the account is
        // linked.
        if((validationAttr & ValidationAttributes.FacebookAccount) == ValidationAttributes.FacebookAccount) {
            yield return StartCoroutine(Singleton<FBLogin>.Instance.Validate(loginIfNeeded, silent));
            if(!FB.IsLoggedIn) {
                if(showBlock) Singleton<GameManager>.Instance.simpleBusyScreen.Close();
                m_ValidateMutex = false;
                yield break;
            }
            // An empty stored Facebook id skips this comparison, so the first linked account is
            // accepted.
            if(!string.IsNullOrEmpty(m_TELRONEXCookie.m_FacebookID) && FB.UserId != m_TELRONEXCookie.m_FacebookID) {
                if(showBlock) Singleton<GameManager>.Instance.simpleBusyScreen.Close();
                if(!silent) {
                    Singleton<GameManager>.Instance.simpleMessageBox.labelText.text = MonsterUtility.Localize("Facebook/loc_message_different_account");
                    Singleton<GameManager>.Instance.simpleMessageBox.openClose.Open();
                }
                m_ValidateMutex = false;
                yield break;
            }

            if(!m_TELRONEXCookie.IsLoggedIn()) {
                yield return Singleton<TELRONEXAccountManager>.Instance.StartCoroutine(Singleton<TELRONEXAccountManager>.Instance.ValidateLoginFacebook(loginIfNeeded, silent));
            }
            // Linking is attempted only when loginIfNeeded is set. Without it, an unlinked account
            // passes this step and continues to the player login check.
            if(!m_TELRONEXCookie.IsFBLinked() && loginIfNeeded) {
                yield return Singleton<TELRONEXAccountManager>.Instance.StartCoroutine(Singleton<TELRONEXAccountManager>.Instance.ValidateFacebookLink(loginIfNeeded, silent));
                if(!m_TELRONEXCookie.IsFBLinked()) {
                    if(showBlock) Singleton<GameManager>.Instance.simpleBusyScreen.Close();
                    m_ValidateMutex = false;
                    yield break;
                }
            }
        }

        // Runs after the Facebook step, so a Facebook validation also ends with the player login
        // check.
        if((validationAttr & ValidationAttributes.PlayerAccount) == ValidationAttributes.PlayerAccount) {
            yield return  Singleton<TELRONEXAccountManager>.Instance.StartCoroutine(Singleton<TELRONEXAccountManager>.Instance.ValidateLoginTELRONEX(loginIfNeeded, silent));
            if(!m_TELRONEXCookie.IsLoggedIn()) {
                if(showBlock) Singleton<GameManager>.Instance.simpleBusyScreen.Close();
                m_ValidateMutex = false;
                yield break;
            }
        }

        if(showBlock) Singleton<GameManager>.Instance.simpleBusyScreen.Close();
        m_ValidateMutex = false;
    }

    /// <summary>
    /// Reads only cached state and makes no request. For FacebookAccount, the connection flag, the
    /// player id and the Facebook link must all be set, and the Facebook SDK's user id must equal
    /// the stored one.
    /// </summary>
    public bool IsValid(ValidationAttributes validationAttr) {
        if((validationAttr & ValidationAttributes.InternetAccess) == ValidationAttributes.InternetAccess && !m_HasInternetConnection) return false;
        if((validationAttr & ValidationAttributes.PlayerAccount) == ValidationAttributes.PlayerAccount && !m_TELRONEXCookie.IsLoggedIn()) return false;
        if((validationAttr & ValidationAttributes.FacebookAccount) == ValidationAttributes.FacebookAccount) {
            if(!m_TELRONEXCookie.IsFBLinked() || !FB.IsLoggedIn || FB.UserId != m_TELRONEXCookie.m_FacebookID) return false;
        }
        return true;
    }

    /// <summary>
    /// Full Facebook validation that may log in or link, and shows the busy screen.
    /// </summary>
    public void TriggerValidateFacebook() {
        StartCoroutine(Validate(ValidationAttributes.FacebookAccount, true, false, true, "TriggerValidateFacebook"));
    }

    /// <summary>
    /// Player validation that may register or log in, without the busy screen.
    /// </summary>
    public void TriggerValidateTELRONEX() {
        StartCoroutine(Validate(ValidationAttributes.PlayerAccount, true, false, false, "TriggerValidateTELRONEX"));
    }

    /// <summary>
    /// After validation, opens one panel and closes the other only if IsValid confirms the
    /// requested level; otherwise both stay as they were.
    /// </summary>
    IEnumerator ValidateAndOpen(OpenClose open, OpenClose close, ValidationAttributes valAttr, bool loginIfNeeded, bool silent, bool showBlock) {
        yield return Singleton<TELRONEXManager>.Instance.StartCoroutine(Singleton<TELRONEXManager>.Instance.Validate(valAttr, loginIfNeeded, silent, showBlock, "ValidateAndOpen: " + open.gameObject.name.ToString()));
        if(Singleton<TELRONEXManager>.Instance.IsValid(valAttr)) {
            if(open != null) open.Open();
            if(close != null) close.Close();
        }
    }

    public void TriggerValidateAndOpen(OpenClose open, OpenClose close = null) {
        StartCoroutine(ValidateAndOpen(open, close, ValidationAttributes.FacebookAccount, true, false, true));
    }

    public void TriggerValidateAndOpenTELRONEX(OpenClose open, OpenClose close = null) {
        StartCoroutine(ValidateAndOpen(open, close, ValidationAttributes.PlayerAccount, true, false, true));
    }

    /// <summary>
    /// Draws the test-server warning, and in debug builds the stored player and Facebook ids next
    /// to the SDK's current user id.
    /// </summary>
    public void OnGUI() {
        if(m_IsTestServer) {
            GUI.Label(new Rect((Screen.width/2f), 10, 500, 30), "TELRONEX TEST SERVER!", m_TestServerErrorStyle);
        }
        if(Debug.isDebugBuild) {
            GUI.Label(new Rect(100, 100, 500, 30), "TELRONEXCookie.PlayerID: " + m_TELRONEXCookie.m_PlayerID);
            GUI.Label(new Rect(100, 130, 500, 30), "TELRONEXCookie.FacebookID: " + m_TELRONEXCookie.m_FacebookID);
            GUI.Label(new Rect(100, 160, 500, 30), "FB.UserID: " + FB.UserId);
        }
    }

    /// <summary>
    /// Session data saved by SaveCookie. The expiry date is derived from the expiry string rather
    /// than stored separately.
    /// </summary>
    [Serializable]
    public class TELRONEXCookie {
        public string m_InstallationID;
        public string m_AccessToken;
        public string m_AccessTokenExpiry;
        public DateTime m_AccessTokenExpiryDate;

        /// <summary>
        /// The player id and Facebook id notify the outer class's static state callbacks when they
        /// change, so screens can react to login and linking.
        /// </summary>
        private string _m_PlayerID = string.Empty;
        public string m_PlayerID { 
            get { return _m_PlayerID; } 
            set {
                string oldValue = _m_PlayerID;
                _m_PlayerID = value;
                if (oldValue != _m_PlayerID) DoStateChangeCallbacks();
            }
        }
        public string m_Username = string.Empty;
        /// <summary>
        /// Assigning this public backing field directly bypasses the state callbacks.
        /// </summary>
        public string _m_FacebookID = string.Empty;
        public string m_FacebookID { 
            get { return _m_FacebookID; } 
            set {
                string oldValue = _m_FacebookID;
                _m_FacebookID = value;
                if (oldValue != _m_FacebookID) DoStateChangeCallbacks();
            }
        }
        public string m_DisplayName;
        public bool m_Male;
        public int m_BirthDateDay;
        public int m_BirthDateMonth;
        public int m_BirthDateYear;

        /// <summary>
        /// Clears the player and Facebook ids and the token, but keeps the installation id, display
        /// name, gender and birth date. The NotFound branch of OnRenewAccessToken clears the
        /// installation id separately to force a new registration.
        /// </summary>
        public void FullReset() {
            m_PlayerID = string.Empty;
            m_Username = string.Empty;
            m_FacebookID = string.Empty;
            m_AccessToken = string.Empty;
            m_AccessTokenExpiry = string.Empty;
            m_AccessTokenExpiryDate = DateTime.MinValue;
        }

        /// <summary>
        /// A non-empty player id counts as logged in.
        /// </summary>
        public bool IsLoggedIn() {
            return !string.IsNullOrEmpty(m_PlayerID);
        } 
        
        /// <summary>
        /// A non-empty stored Facebook id counts as linked.
        /// </summary>
        public bool IsFBLinked() {
            return !string.IsNullOrEmpty(m_FacebookID);
        } 
    }
}
