/*
 * Drives the player's account against the remote service: registration, password recovery,
 * confirmation resend, login by email or Facebook, logout, Facebook link and unlink, plus
 * follow-up requests for profile data, birthday rewards, friend upload and a first-login reward.
 * Each public action follows the same pattern: it returns at once if its busy flag is set, fills a
 * TELRONEXManager.RequestArguments with the URL, headers, payload and a callback, sets the flag,
 * and starts RunRequest as a coroutine. The matching On… callback gets the wrapper and an error
 * value, writes results into the shared m_TELRONEXCookie, saves it and clears the flag. Coroutines
 * such as DoLogout or ValidateLoginFacebook start an action and then poll its flag at the end of
 * every frame until the callback has run.
 */
using Boomlagoon.JSON;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class TELRONEXAccountManager : Singleton<TELRONEXAccountManager>
{
    /// <summary>
    /// Busy flags block a second call of the same action while its request is in flight; the
    /// callbacks clear them, and the waiting coroutines poll them.
    /// </summary>
    [HideInInspector] public bool m_BusyRegister;
    /// <summary>
    /// Written only by OnBeginRegister; read it after m_BusyRegister goes back to false.
    /// </summary>
    [HideInInspector] public TELRONEXServerError.TELRONEXError m_ResultRegister;

    [HideInInspector] public bool m_BusyPasswordRecovery;
    /// <summary>
    /// Set to false when a recovery request starts and to true only on an OK reply, so a poller
    /// sees false until success is confirmed.
    /// </summary>
    [HideInInspector] public bool m_ResultPasswordRecovery;

    [HideInInspector] public bool m_BusyResendConfirmEmail;
    [HideInInspector] public bool m_ResultResendConfirmEmail;

    /// <summary>
    /// Stays true across two chained requests, player info and then registration data, and is
    /// cleared only when the second one finishes.
    /// </summary>
    [HideInInspector] public bool m_BusyPlayerInfo;

    [HideInInspector] public bool m_BusyLogin;
    [HideInInspector] public bool m_BusyLogout;
    
    [HideInInspector] public bool m_FacebookAccountLinkBusy;
    [HideInInspector] public bool m_FacebookAccountUnlinkBusy;

    //------------
    // REGISTER
    public void BeginRegister(string username, string password)
    {
        // A repeated call while a registration is pending is dropped silently rather than queued.
        if( m_BusyRegister ) return;
        Debug.Log("[TELRONEX-ACC] BeginRegister");

        TELRONEXManager.RequestArguments args = new TELRONEXManager.RequestArguments();
        // The body is JSON with gameId, email, password, displayName and a nested data object
        // holding birthday and gender taken from the cookie.
        args.address = TELRONEXManager.Instance.m_TELRONEXServerURL + "/rest/api/players/registration";
        args.callbacks.Add(OnBeginRegister);
		args.repeatIfFail = true;
        JSONObject root = new JSONObject();
        root.Add("gameId", TELRONEXManager.Instance.m_GameID);
        root.Add("email", username);
        root.Add("password", password);
        // display name derived from email
        string displayName = username;
        displayName = displayName.Replace('@','-');
        displayName = displayName.Replace('.','-');
        root.Add("displayName", displayName);
        JSONObject data = new JSONObject();
        root.Add("data", data);
        // The cookie's birth year, month and day must form a valid date or this constructor
        // throws; that happens before m_BusyRegister is set and before the busy screen opens, so
        // no flag is left stuck.
        DateTime date = new DateTime(TELRONEXManager.Instance.m_TELRONEXCookie.m_BirthDateYear, TELRONEXManager.Instance.m_TELRONEXCookie.m_BirthDateMonth, TELRONEXManager.Instance.m_TELRONEXCookie.m_BirthDateDay);
        // The date is converted to UTC and written with DateTime's default, culture-dependent
        // ToString format; OnGetPlayerRegistrationData parses it back and converts it to local
        // time.
        data.Add("birthday", date.ToUniversalTime().ToString());
        data.Add("gender", TELRONEXManager.Instance.m_TELRONEXCookie.m_Male ? "male" : "female");
        // request
        args.payload = root;
		args.headers["Content-Type"] = "application/json";
        // The busy screen opened here is closed in OnBeginRegister on both the success and the
        // failure path.
        m_BusyRegister = true;
        GameManager.Instance.simpleBusyScreen.Open();
        TELRONEXManager.Instance.StartCoroutine(TELRONEXManager.Instance.RunRequest(args));
    }
    private void OnBeginRegister(TELRONEXManager.RequestWrapper rw, TELRONEXServerError.Value erval)
    {
        if( erval == TELRONEXServerError.Value.OK )
        {
            Debug.Log("[TELRONEX-ACC] account registration started ok");
            m_ResultRegister = TELRONEXServerError.TELRONEXError.OK;
        } else {
            // On failure the specific error is taken from the response through GetTELRONEXError,
            // so the UI can tell error kinds apart instead of just seeing a failure.
            m_ResultRegister = TELRONEXServerError.GetTELRONEXError(rw.www);
            Debug.Log("[TELRONEX-ACC] account registration failed");
        }
        m_BusyRegister = false;
        GameManager.Instance.simpleBusyScreen.Close();
    }
    
    //------------
    // PASSWORD RECOVERY
    public void PasswordRecovery(string username)
    {
        if( m_BusyPasswordRecovery ) return;
        Debug.Log("[TELRONEX-ACC] PasswordRecovery");
        m_ResultPasswordRecovery = false;
        
        TELRONEXManager.RequestArguments args = new TELRONEXManager.RequestArguments();
        args.address = TELRONEXManager.Instance.m_TELRONEXServerURL + "/rest/api/players/password/recovery/begin";
		args.headers["Content-Type"] = "application/x-www-form-urlencoded";
		args.callbacks.Add(OnPasswordRecovery);
		args.repeatIfFail = true;
        // The form body escapes the email with Uri.EscapeDataString and turns a null username into
        // an empty string; the game id is appended unescaped.
        args.payloadString = "email=" + Uri.EscapeDataString(username ?? string.Empty) + "&game=" + TELRONEXManager.Instance.m_GameID;  
        m_BusyPasswordRecovery = true;
        GameManager.Instance.simpleBusyScreen.Open();
        TELRONEXManager.Instance.StartCoroutine(TELRONEXManager.Instance.RunRequest(args));
    }
    private void OnPasswordRecovery(TELRONEXManager.RequestWrapper rw, TELRONEXServerError.Value erval)
    {
        if( erval == TELRONEXServerError.Value.OK ) {
            m_ResultPasswordRecovery = true;
            Debug.Log("[TELRONEX-ACC] password recovery ok");
        } else {
            Debug.Log("[TELRONEX-ACC] password recovery failed");
        }
        m_BusyPasswordRecovery = false;
        GameManager.Instance.simpleBusyScreen.Close();
    }
    
    //------------
    // RESEND CONFIRMATION EMAIL
    public void ResendConfirmationEmail(string username)
    {
        if( m_BusyResendConfirmEmail ) return;
        Debug.Log("[TELRONEX-ACC] ResendConfirmationEmail");
        // Reset before sending so the result only turns true through OnResendConfirmationEmail.
        m_ResultResendConfirmEmail = false;
        
        TELRONEXManager.RequestArguments args = new TELRONEXManager.RequestArguments();
        args.address = TELRONEXManager.Instance.m_TELRONEXServerURL + "/rest/api/players/registration/resend";
		args.headers["Content-Type"] = "application/json";
		args.callbacks.Add(OnResendConfirmationEmail);
		args.repeatIfFail = true;
        args.payload = new JSONObject();
        args.payload.Add( "gameId", TELRONEXManager.Instance.m_GameID);
        args.payload.Add( "email", username);
        m_BusyResendConfirmEmail = true;
        GameManager.Instance.simpleBusyScreen.Open();
        TELRONEXManager.Instance.StartCoroutine(TELRONEXManager.Instance.RunRequest(args));
    }
    private void OnResendConfirmationEmail(TELRONEXManager.RequestWrapper rw, TELRONEXServerError.Value erval)
    {
        if( erval == TELRONEXServerError.Value.OK ) {
            m_ResultResendConfirmEmail = true;
            Debug.Log("[TELRONEX-ACC] OnResendConfirmationEmail ok");
        } else {
            Debug.Log("[TELRONEX-ACC] OnResendConfirmationEmail failed");
        }
        m_BusyResendConfirmEmail = false;
        GameManager.Instance.simpleBusyScreen.Close();
    }

    //------------
    // PLAYER INFO
    public void GetPlayerInfo()
    {
        if( m_BusyPlayerInfo ) return;
        Debug.Log("[TELRONEX-ACC] GetPlayerInfo");
        
        TELRONEXManager.RequestArguments args = new TELRONEXManager.RequestArguments();
        args.address = TELRONEXManager.Instance.m_TELRONEXServerURL + "/rest/api/players/me";
        // Needs the stored access token; the reply is parsed as JSON in OnGetPlayerInfo.
        args.headers["telronex-access-token"] = TELRONEXManager.Instance.m_TELRONEXCookie.m_AccessToken;
        args.callbacks.Add(OnGetPlayerInfo);
        args.repeatIfFail = true;
        m_BusyPlayerInfo = true;
        // No busy screen here, unlike register or login, so this request runs in the background.
        TELRONEXManager.Instance.StartCoroutine(TELRONEXManager.Instance.RunRequest(args));
    }
    private void OnGetPlayerInfo(TELRONEXManager.RequestWrapper rw, TELRONEXServerError.Value erval)
    {
        if( erval == TELRONEXServerError.Value.OK ) {
            Debug.Log("[TELRONEX-ACC] OnGetPlayerInfo");
            // Only id, facebookId and displayName are copied into the cookie; the other fields of
            // the reply are ignored.
            JSONObject root = JSONObject.Parse(rw.www.text);
            // just update ids and names
            TELRONEXManager.Instance.m_TELRONEXCookie.m_PlayerID = root.GetString("id");
            TELRONEXManager.Instance.m_TELRONEXCookie.m_FacebookID = root.GetString("facebookId");
            TELRONEXManager.Instance.m_TELRONEXCookie.m_DisplayName = root.GetString("displayName");
            TELRONEXManager.Instance.SaveCookie();
        } else {
            Debug.Log("[TELRONEX-ACC] OnGetPlayerInfo failed");
        }
        // Called on success and on failure alike, so the registration-data request always follows
        // and is the one that clears m_BusyPlayerInfo.
        GetPlayerRegistrationData();
    }
    //gender-birthday
    void GetPlayerRegistrationData()
    {
        Debug.Log("[TELRONEX-ACC] GetPlayerRegistrationData");
        TELRONEXManager.RequestArguments args = new TELRONEXManager.RequestArguments();
        args.address = TELRONEXManager.Instance.m_TELRONEXServerURL + "/rest/api/storage/object/me/registration-data";
		args.headers["telronex-access-token"] = TELRONEXManager.Instance.m_TELRONEXCookie.m_AccessToken;
		args.callbacks.Add(OnGetPlayerRegistrationData);
		args.repeatIfFail = true;
        // This follow-up request does not check or set any busy flag itself; it relies on
        // m_BusyPlayerInfo from GetPlayerInfo.
        TELRONEXManager.Instance.StartCoroutine(TELRONEXManager.Instance.RunRequest(args));
    }
    private void OnGetPlayerRegistrationData(TELRONEXManager.RequestWrapper rw, TELRONEXServerError.Value erval)
    {
        if( erval == TELRONEXServerError.Value.OK ) {
            Debug.Log("[TELRONEX-ACC] OnGetPlayerRegistrationData");
            JSONObject root = JSONObject.Parse(rw.www.text);
            // Any gender other than exactly "female", including a missing value, is stored as
            // male.
            TELRONEXManager.Instance.m_TELRONEXCookie.m_Male = root.GetString("gender") == "female" ? false : true;
            string birthday = root.GetString("birthday");
            // Parsed with DateTime.Parse and converted to local time, mirroring the UTC conversion
            // done when registering; only year, month and day are kept in the cookie.
            DateTime date = DateTime.Parse(birthday).ToLocalTime();
            TELRONEXManager.Instance.m_TELRONEXCookie.m_BirthDateYear = date.Year;
            TELRONEXManager.Instance.m_TELRONEXCookie.m_BirthDateMonth = date.Month;
            TELRONEXManager.Instance.m_TELRONEXCookie.m_BirthDateDay = date.Day;
            TELRONEXManager.Instance.SaveCookie();
        } else {
            Debug.Log("[TELRONEX-ACC] OnGetPlayerRegistrationData failed");
        }
        // Cleared here whatever the outcome, which ends the player-info sequence started by
        // GetPlayerInfo.
        m_BusyPlayerInfo = false;
    }

    //------------
    // LOGIN
    IEnumerator PromptLoginTELRONEX()
    {
        Debug.Log("[TELRONEX-ACC] PromptLoginTELRONEX");
        // Opens the sign-in screen and then waits until its GameObject is deactivated; the result
        // of the sign-in itself is not checked here.
        GameManager.Instance.m_SignInScreen01.m_OpenClose.Open();
        while( GameManager.Instance.m_SignInScreen01.gameObject.activeSelf )
        {
            yield return new WaitForEndOfFrame();
        }
    }
    public void LoginTELRONEX(string username, string password)
    {
        if( m_BusyLogin ) return;

        Debug.Log("[TELRONEX-ACC] LoginTELRONEX");

        TELRONEXManager.RequestArguments args = new TELRONEXManager.RequestArguments();
        args.address = TELRONEXManager.Instance.m_TELRONEXServerURL + "/rest/api/players/login";
		// The current access token is sent along with the email and password as an escaped form
		// body.
		args.headers["telronex-access-token"] = TELRONEXManager.Instance.m_TELRONEXCookie.m_AccessToken;
		args.headers["Content-Type"] = "application/x-www-form-urlencoded";
		args.callbacks.Add(OnLoginTELRONEX);
		args.repeatIfFail = true;
        args.payloadString = "email=" + Uri.EscapeDataString(username ?? string.Empty) + "&password=" + Uri.EscapeDataString(password ?? string.Empty);
        m_BusyLogin = true;
        GameManager.Instance.simpleBusyScreen.Open();
        TELRONEXManager.Instance.StartCoroutine(TELRONEXManager.Instance.RunRequest(args));
    }
    private void OnLoginTELRONEX(TELRONEXManager.RequestWrapper rw, TELRONEXServerError.Value erval)
    {
        if( erval == TELRONEXServerError.Value.OK ) {
            Debug.Log("[TELRONEX-ACC] TELRONEX account login");
            JSONObject root = JSONObject.Parse(rw.www.text);
            TELRONEXManager.Instance.m_TELRONEXCookie.m_PlayerID = root.GetString("id");
            TELRONEXManager.Instance.m_TELRONEXCookie.m_FacebookID = root.GetString("facebookId");
            TELRONEXManager.Instance.SaveCookie();
            // After a successful login, player info is fetched and a cloud-profile download is
            // started in parallel; neither is awaited before the busy flag clears below.
            GetPlayerInfo();
            TELRONEXPlayerProfilerManager.Instance.StartCoroutine(TELRONEXPlayerProfilerManager.Instance.DoDownloadCloudProfile(false, true, true));
        } else {
            Debug.Log("[TELRONEX-ACC] TELRONEX account login failed");
        }
        m_BusyLogin = false;
        GameManager.Instance.simpleBusyScreen.Close();
    }
    public IEnumerator ValidateLoginTELRONEX(bool loginIfNeeded, bool silent)
    {
        // account
        if( string.IsNullOrEmpty(TELRONEXManager.Instance.m_TELRONEXCookie.m_PlayerID) && loginIfNeeded )
        {
            yield return StartCoroutine( PromptLoginTELRONEX() );
        }
    }
    public void LoginFacebook()
    {
        if( m_BusyLogin ) return;

        Debug.Log("[TELRONEX-ACC] LoginFacebook");

        TELRONEXManager.RequestArguments args = new TELRONEXManager.RequestArguments();
        args.address = TELRONEXManager.Instance.m_TELRONEXServerURL + "/rest/api/players/login/facebook";
		args.headers["telronex-access-token"] = TELRONEXManager.Instance.m_TELRONEXCookie.m_AccessToken;
		args.headers["Content-Type"] = "application/x-www-form-urlencoded";
		args.callbacks.Add(OnLoginFacebook);
		args.repeatIfFail = true;
        // Token and user id come straight from the FB SDK's current session and are placed into
        // the form body unescaped.
        args.payloadString = "facebookAccessToken=" + FB.AccessToken + "&facebookId=" + FB.UserId;
        m_BusyLogin = true;
        // Unlike LoginTELRONEX, this opens no busy screen.
        TELRONEXManager.Instance.StartCoroutine(TELRONEXManager.Instance.RunRequest(args));
    }
    private void OnLoginFacebook(TELRONEXManager.RequestWrapper rw, TELRONEXServerError.Value erval)
    {
        if( erval == TELRONEXServerError.Value.OK ) {
            Debug.Log("[TELRONEX-ACC] Facebook account login");
            JSONObject root = JSONObject.Parse(rw.www.text);
            TELRONEXManager.Instance.m_TELRONEXCookie.m_PlayerID = root.GetString("id");
            TELRONEXManager.Instance.m_TELRONEXCookie.m_FacebookID = root.GetString("facebookId");
            TELRONEXManager.Instance.SaveCookie();
            // A successful Facebook login starts a chain of independent requests: player info, the
            // social achievement, cloud profile download, friend upload, demographic logging, the
            // birthday check and the first-login reward check.
            GetPlayerInfo();
            AchievementsManager.Instance.UnlockAchievement("Achieve_Socialite");
            TELRONEXPlayerProfilerManager.Instance.StartCoroutine(TELRONEXPlayerProfilerManager.Instance.DoDownloadCloudProfile(false, true, true));
            SendFacebookFriends();
            LogUserData();
            RequestBirthdayStamp();
            FirstLoginCheck();
        } else {
            Debug.Log("[TELRONEX-ACC] Facebook account login failed");
        }
        m_BusyLogin = false;
    }
    public IEnumerator ValidateLoginFacebook(bool loginIfNeeded, bool silent)
    {
        ///// facebook
        if( string.IsNullOrEmpty(TELRONEXManager.Instance.m_TELRONEXCookie.m_FacebookID) && loginIfNeeded )
        {
            LoginFacebook();
            // If LoginFacebook returned early because another login was already running, this loop
            // still waits for that earlier login to finish.
            while( m_BusyLogin ) {
                yield return new WaitForEndOfFrame();
            }
        }
    }
    
    //------------
    // LOGOUT
    public void Logout()
    {
        if( m_BusyLogout ) return;

        Debug.Log("[TELRONEX-ACC] Logout");

        TELRONEXManager.RequestArguments args = new TELRONEXManager.RequestArguments();
        args.address = TELRONEXManager.Instance.m_TELRONEXServerURL + "/rest/api/players/logout";
		// Sends the access token with an empty JSON body.
		args.headers["telronex-access-token"] = TELRONEXManager.Instance.m_TELRONEXCookie.m_AccessToken;
		args.callbacks.Add(OnLogout);
		args.repeatIfFail = true;
        args.payload = new JSONObject();
        m_BusyLogout = true;
        TELRONEXManager.Instance.StartCoroutine(TELRONEXManager.Instance.RunRequest(args));
    }
    private void OnLogout(TELRONEXManager.RequestWrapper rw, TELRONEXServerError.Value erval)
    {
        if( erval == TELRONEXServerError.Value.OK ) {
            Debug.Log("[TELRONEX-ACC] account logout");
            // success
            TELRONEXManager.Instance.m_TELRONEXCookie.FullReset();
            TELRONEXManager.Instance.SaveCookie();
            // clear facebook part
            FB.Logout();
        } else {
            Debug.Log("[TELRONEX-ACC] account logout failed");
            // force anyway
        }
        // Runs on both paths, so the local cookie is wiped and saved even when the server rejected
        // or never got the logout.
        TELRONEXManager.Instance.m_TELRONEXCookie.FullReset();
        TELRONEXManager.Instance.SaveCookie();
        m_BusyLogout = false;
        // Pending requests are cleared after the flag drops, so anything queued under the old
        // session does not continue.
        TELRONEXManager.Instance.ClearAllRequests();
    }
    /// <summary>
    /// Entry point for UI code that cannot start a coroutine itself; the busy screen stays open
    /// until OnLogout has run.
    /// </summary>
    public void TriggerLogout()
    {
        StartCoroutine( DoLogout() );
    }
    private IEnumerator DoLogout()
    {
        GameManager.Instance.simpleBusyScreen.Open();
        Logout();
        while( m_BusyLogout ) {
            yield return new WaitForEndOfFrame();
        }
        GameManager.Instance.simpleBusyScreen.Close();
    }
    
    //------------
    // FACEBOOK ACCOUNT LINK/UNLINK
    private void FacebookAccountLink()
    {
        // Returns early if a link is already in progress.
        if( m_FacebookAccountLinkBusy ) return;

        Debug.Log("[TELRONEX] FacebookAccountLink");

        m_FacebookAccountLinkBusy = false;
        TELRONEXManager.RequestArguments args = new TELRONEXManager.RequestArguments();
        args.address = TELRONEXManager.Instance.m_TELRONEXServerURL + "/rest/api/players/me/facebook/link";
        args.callbacks.Add(OnFacebookAccountLink);
		args.repeatIfFail = true;
        args.headers["telronex-access-token"] = TELRONEXManager.Instance.m_TELRONEXCookie.m_AccessToken;
        // force=true is sent along with the Facebook token and id as a form body; no Content-Type
        // header is set on this request.
        args.payloadString = "facebookAccessToken=" + FB.AccessToken + "&facebookId=" + FB.UserId + "&force=true";
        m_FacebookAccountLinkBusy = true;
        StartCoroutine(TELRONEXManager.Instance.RunRequest(args));
    }
    private void OnFacebookAccountLink(TELRONEXManager.RequestWrapper rw, TELRONEXServerError.Value erval)
    {
        if( erval == TELRONEXServerError.Value.OK ) {
        Debug.Log("[TELRONEX] facebook user linked");
            // success
            JSONObject root = JSONObject.Parse(rw.www.text);
            TELRONEXManager.Instance.m_TELRONEXCookie.m_PlayerID = root.GetString("id");
            // The stored Facebook id comes from the SDK's current user, not from the server reply;
            // the player id does come from the reply.
            TELRONEXManager.Instance.m_TELRONEXCookie.m_FacebookID = FB.UserId;
            TELRONEXManager.Instance.SaveCookie();
            // A successful link triggers the same follow-up chain as a Facebook login, except that
            // no player-info fetch is started.
            AchievementsManager.Instance.UnlockAchievement("Achieve_Socialite");
            TELRONEXPlayerProfilerManager.Instance.StartCoroutine(TELRONEXPlayerProfilerManager.Instance.DoDownloadCloudProfile(false, true, true));
            SendFacebookFriends();
            LogUserData();
            RequestBirthdayStamp();
            FirstLoginCheck();
        } else {
            // BadRequest is the one case shown as "account already used"; every other failure gets
            // the generic internet-problem message, and both clear the stored Facebook id.
            if( erval == TELRONEXServerError.Value.BadRequest ) {
                // player has already account
                TELRONEXManager.Instance.m_TELRONEXCookie.m_FacebookID = string.Empty;
                TELRONEXManager.Instance.SaveCookie();
                GameManager.Instance.simpleMessageBox.labelText.text = MonsterUtility.Localize("Facebook/loc_message_facebook_account_used");
                GameManager.Instance.simpleMessageBox.openClose.Open();
            } else {
                TELRONEXManager.Instance.m_TELRONEXCookie.m_FacebookID = string.Empty;
                TELRONEXManager.Instance.SaveCookie();
                GameManager.Instance.simpleMessageBox.labelText.text = MonsterUtility.Localize("Menus/loc_message_internet_problem");
                GameManager.Instance.simpleMessageBox.openClose.Open();
            }
        }
        m_FacebookAccountLinkBusy = false;
    }
    public IEnumerator ValidateFacebookLink(bool loginIfNeeded, bool silent)
    {
        // Links only when the cookie reports no Facebook link and the caller asked for it, then
        // waits for OnFacebookAccountLink to clear the flag.
        if( !TELRONEXManager.Instance.m_TELRONEXCookie.IsFBLinked() && loginIfNeeded )
        {
            FacebookAccountLink();
            while( m_FacebookAccountLinkBusy ) {
                yield return new WaitForEndOfFrame();
            }
        }
    }
    /// <summary>
    /// Wrapper for UI callers; it passes loginIfNeeded true, so a link is attempted whenever the
    /// cookie is not linked.
    /// </summary>
    public void TriggerValidateFacebookLink()
    {
        StartCoroutine( ValidateFacebookLink(true, false) );
    }
    private void FacebookAccountUnlink()
    {
        if( m_FacebookAccountUnlinkBusy ) return;

        Debug.Log("[TELRONEX] FacebookAccountUnlink");
        
        TELRONEXManager.RequestArguments args = new TELRONEXManager.RequestArguments();
        args.address = TELRONEXManager.Instance.m_TELRONEXServerURL + "/rest/api/players/me/facebook/unlink";
        args.callbacks.Add(OnFacebookAccountUnlink);
        args.headers["telronex-access-token"] = TELRONEXManager.Instance.m_TELRONEXCookie.m_AccessToken;
		args.repeatIfFail = true;
        // The unlink request sends the access token and an empty JSON object.
        args.payload = new JSONObject();
        m_FacebookAccountUnlinkBusy = true;
        StartCoroutine(TELRONEXManager.Instance.RunRequest(args));
    }
    private void OnFacebookAccountUnlink(TELRONEXManager.RequestWrapper rw, TELRONEXServerError.Value erval)
    {
        if( erval == TELRONEXServerError.Value.OK ) {
        Debug.Log("[TELRONEX] OnFacebookAccountUnlink");
            // success
            JSONObject root = JSONObject.Parse(rw.www.text);
            TELRONEXManager.Instance.m_TELRONEXCookie.m_PlayerID = root.GetString("id");
            // When the reply says no account remains, the player id just read from the reply is
            // cleared again, leaving the cookie without a player.
            bool accountPresent = root.GetBoolean("accountPresent");
            if( !accountPresent )
            {
                TELRONEXManager.Instance.m_TELRONEXCookie.m_PlayerID = string.Empty;
            }
            // On success the Facebook id is cleared and the SDK session ended before saving; on
            // failure the cookie is left untouched and only a message is shown.
            TELRONEXManager.Instance.m_TELRONEXCookie.m_FacebookID = string.Empty;
            FB.Logout();
            TELRONEXManager.Instance.SaveCookie();
        } else {
            GameManager.Instance.simpleMessageBox.labelText.text = MonsterUtility.Localize("Menus/loc_message_internet_problem");
            GameManager.Instance.simpleMessageBox.openClose.Open();
        }
        m_FacebookAccountUnlinkBusy = false;
    }
    /// <summary>
    /// Keeps the busy screen open from the start of the unlink until its callback clears the flag.
    /// </summary>
    private IEnumerator DoFacebookAccountUnlink()
    {
        GameManager.Instance.simpleBusyScreen.Open();
        FacebookAccountUnlink();
        while( m_FacebookAccountUnlinkBusy ) {
            yield return new WaitForEndOfFrame();
        }
        GameManager.Instance.simpleBusyScreen.Close();
    }
    public void TriggerFacebookAccountUnlink()
    {
        StartCoroutine( DoFacebookAccountUnlink() );
    }
    
    //------------
    // STATS AGE/GENDER
    public void LogUserData()
    {
        // Asks the Graph API for gender, birthday and age range; the reply goes to OnLogUserData.
        FB.API("me?fields=gender,birthday,age_range", Facebook.HttpMethod.GET, OnLogUserData);
    }
    public void OnLogUserData(FBResult result)
    {
        // A non-empty error string logs the error and leaves the cookie and analytics unchanged.
        if (!String.IsNullOrEmpty(result.Error))
        {
            Debug.LogError(result.Error);
            return;
        }
        Dictionary<string, object> data = Facebook.MiniJSON.Json.Deserialize(result.Text) as Dictionary<string, object>;

        object value = null;
        if (data.TryGetValue("gender", out value))
        {
            // Analytics receives a female flag, while the cookie gets m_Male true only for exactly
            // "male", so any other value sets m_Male to false.
            MainAnalytics.LogUserGender(value.ToString().ToLower() == "female" ? true : false);
            Singleton<TELRONEXManager>.Instance.m_TELRONEXCookie.m_Male = value.ToString().ToLower() == "male" ? true : false;
        }

        value = null;
        // The birthday is used only when it splits on '/' into exactly three parts, read as month,
        // day, year: temp[0] is the month, temp[1] the day and temp[2] the year.
        if (data.TryGetValue("birthday", out value) && value.ToString().Split("/"[0]).Length == 3)
        {
            string[] temp = value.ToString().Split("/"[0]);
            DateTime dt = new DateTime(int.Parse(temp[2]), int.Parse(temp[0]), int.Parse(temp[1]));
            // The logged age is only the difference between the current calendar year and the
            // birth year.
            MainAnalytics.LogUserAge(DateTime.Now.Year-dt.Year);
            Singleton<TELRONEXManager>.Instance.m_TELRONEXCookie.m_BirthDateYear = int.Parse(temp[2]);
            Singleton<TELRONEXManager>.Instance.m_TELRONEXCookie.m_BirthDateMonth = int.Parse(temp[0]);
            Singleton<TELRONEXManager>.Instance.m_TELRONEXCookie.m_BirthDateDay = int.Parse(temp[1]);
        }
        else if (data.TryGetValue("age_range", out value))
        {
            Dictionary<string, object> ageRange = value as Dictionary<string, object>;
            object minRange = null;
            if (ageRange.TryGetValue("min", out minRange))
            {
                MainAnalytics.LogUserAge(int.Parse(minRange.ToString()));
            }
        }
    }

    //------------
    // BIRTHDAY EVENT
    public void RequestBirthdayStamp()
    {
        // Only runs when the server year is nonzero, because the reward decision below compares
        // against the server date rather than the device clock.
        if( TELRONEXManager.Instance.m_ServerDateTime.Year == 0 ) return;
        
        TELRONEXManager.RequestArguments args = new TELRONEXManager.RequestArguments();
        args.address = TELRONEXManager.Instance.m_TELRONEXServerURL + "/rest/api/storage/object/me/birthday";
        args.headers["telronex-access-token"] = TELRONEXManager.Instance.m_TELRONEXCookie.m_AccessToken;
		args.callbacks.Add(OnRequestBirthdayStamp);
        TELRONEXManager.Instance.StartCoroutine( TELRONEXManager.Instance.RunRequest(args) );
        
    }
    /// <summary>
    /// The server stores the last year a present was given; that value is read from the "value"
    /// field of the reply.
    /// </summary>
    public void OnRequestBirthdayStamp(TELRONEXManager.RequestWrapper rw, TELRONEXServerError.Value erval)
    {
        bool tryGifting = false;
        int yearInCloud = 0;
        if( erval == TELRONEXServerError.Value.OK ) {
            JSONObject root = JSONObject.Parse(rw.www.text);
            yearInCloud = (int)root.GetNumber("value");
            tryGifting = true;
        } else if( erval == TELRONEXServerError.Value.NotFound ) {
            tryGifting = true;
        }
        // A present is given only when the stored year differs from the server year and the
        // server's month and day equal the cookie's birth month and day; for example, if the
        // stored year is one below the server year and today matches the birthday,
        // AwardBirthdayPresent runs.
        if( tryGifting && yearInCloud != TELRONEXManager.Instance.m_ServerDateTime.Year ) {
            if( TELRONEXManager.Instance.m_ServerDateTime.Month == Singleton<TELRONEXManager>.Instance.m_TELRONEXCookie.m_BirthDateMonth &&
                TELRONEXManager.Instance.m_ServerDateTime.Day == Singleton<TELRONEXManager>.Instance.m_TELRONEXCookie.m_BirthDateDay ) {
                AwardBirthdayPresent();
            }
        }
    }
    public void AwardBirthdayPresent()
    {
        // A birth year of zero is treated as an unknown birthday, and no present is written.
        if( TELRONEXManager.Instance.m_TELRONEXCookie.m_BirthDateYear == 0 ) return;
        
        TELRONEXManager.RequestArguments args = new TELRONEXManager.RequestArguments();
        args.address = TELRONEXManager.Instance.m_TELRONEXServerURL + "/rest/api/storage/object/me/birthday";
		args.callbacks.Add(OnAwardBirthdayPresent);
		args.headers["telronex-access-token"] = TELRONEXManager.Instance.m_TELRONEXCookie.m_AccessToken;
        args.headers["Content-Type"] = "application/json";
        // Uses the method-override header to store the current server year as the new stamp, so a
        // later check in the same year finds equal years and gives no second present.
        args.headers["Telronex-Http-Method-Override"] = "PUT";
        args.payload = new JSONObject();
        args.payload.Add("value", new JSONValue((double) TELRONEXManager.Instance.m_ServerDateTime.Year));
        TELRONEXManager.Instance.StartCoroutine(TELRONEXManager.Instance.RunRequest(args));
    }
    public void OnAwardBirthdayPresent(TELRONEXManager.RequestWrapper rw, TELRONEXServerError.Value erval)
    {
        if( erval == TELRONEXServerError.Value.OK ) {
            // The 10 premium cash is granted only after the stamp write succeeded, and the profile
            // is saved at once.
            MonsterProfileManager.Instance.activeProfile.economy.AwardPremiumCash(10);
            MonsterProfileManager.Instance.activeProfile.Save();
            GameManager.Instance.simpleMessageBox.labelText.text = MonsterUtility.Localize("Menus/loc_message_birthday");
            GameManager.Instance.simpleMessageBox.openClose.Open();
        }
    }
    
    //------------
    // SEND FRIENDS
    public void SendFacebookFriends()
    {
        Debug.Log("SendFacebookFriends: "+Singleton<FBFriends>.Instance.friends);
        JSONArray facebookList = new JSONArray();
        // Every friend except invite-only ones is sent by id; with no such friends, an empty JSON
        // array is still posted.
        foreach ( KeyValuePair<string, FBFriend> friend in Singleton<FBFriends>.Instance.friends )
        {
            if(friend.Value.friendType != FBFriend.FriendType.InviteOnlyFriend)
            {
                facebookList.Add(new JSONValue(friend.Value.id));
            }
        }
        TELRONEXManager.RequestArguments args = new TELRONEXManager.RequestArguments();
        args.address = TELRONEXManager.Instance.m_TELRONEXServerURL + "/rest/api/players/me/facebook/friends";
		args.callbacks.Add(OnSendFacebookFriends);
		args.headers["telronex-access-token"] = TELRONEXManager.Instance.m_TELRONEXCookie.m_AccessToken;
		args.headers["Content-Type"] = "application/json";
        // Uses payloadArray instead of payload because the body is a bare JSON array.
        args.payloadArray = facebookList;
        TELRONEXManager.Instance.StartCoroutine(TELRONEXManager.Instance.RunRequest(args));
    }
    public void OnSendFacebookFriends(TELRONEXManager.RequestWrapper rw, TELRONEXServerError.Value erval)
    {
        if( erval == TELRONEXServerError.Value.OK ) {
            Debug.Log("[TELRONEX] facebook friend list uploaded");
        }
    }
    
    //------------
    // FIRST LOGIN CHECK
    public void FirstLoginCheck()
    {
        Debug.Log("[TELRONEX] OnFirstloginCheck");
        TELRONEXManager.RequestArguments args = new TELRONEXManager.RequestArguments();
        // Reads the per-player FBLogged object; its existence marks that the first-login reward
        // was already handled.
        args.address = TELRONEXManager.Instance.m_TELRONEXServerURL + "/rest/api/storage/object/me/FBLogged";
        args.headers["telronex-access-token"] = TELRONEXManager.Instance.m_TELRONEXCookie.m_AccessToken;
        args.callbacks.Add(OnFirstLoginCheck);
        TELRONEXManager.Instance.StartCoroutine(TELRONEXManager.Instance.RunRequest(args));
    }
    public void OnFirstLoginCheck(TELRONEXManager.RequestWrapper rw, TELRONEXServerError.Value erval)
    {
        Debug.Log("[TELRONEX] OnFirstloginCheckCallback");
        // Only NotFound leads to the PUT; an OK reply, meaning the object exists, or any other
        // error does nothing.
        if( erval == TELRONEXServerError.Value.NotFound )
        {
            PutFacebookFirstLogin();
        }
    }
    public void PutFacebookFirstLogin()
    {
        Debug.Log("[TELRONEX] PutFacebookFirstLogin");
        TELRONEXManager.RequestArguments args = new TELRONEXManager.RequestArguments();
        args.address = TELRONEXManager.Instance.m_TELRONEXServerURL + "/rest/api/storage/object/me/FBLogged";
        args.headers["telronex-access-token"] = TELRONEXManager.Instance.m_TELRONEXCookie.m_AccessToken;
		args.headers["Content-Type"] = "application/json";
        args.headers["Telronex-Http-Method-Override"] = "PUT";
		args.callbacks.Add(OnPutFacebookFirstLogin);
        JSONObject root = new JSONObject();
        // The object stores logged=true and readAccess "OWNER" and is written through the PUT
        // override header.
        root.Add("logged", true);
        root.Add("readAccess", "OWNER");
        args.payload = root;
        TELRONEXManager.Instance.StartCoroutine(TELRONEXManager.Instance.RunRequest(args));
    }
    public void OnPutFacebookFirstLogin(TELRONEXManager.RequestWrapper rw, TELRONEXServerError.Value erval)
    {
        if( erval == TELRONEXServerError.Value.OK ) {
            Debug.Log("[TELRONEX] OnPutFacebookFirstLogin");
            // The 10 premium cash is given only when the marker was written; on failure the
            // request error text is logged, and a later first-login check finds no object and
            // tries again.
            MonsterProfileManager.Instance.activeProfile.economy.AwardPremiumCash(10);
            MonsterProfileManager.Instance.activeProfile.Save();
        } else {
            Debug.LogError(rw.www.error);
        }
    }
}
