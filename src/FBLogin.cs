using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Sets up the Facebook plugin and turns changes in FB.IsLoggedIn into TELRONEXManager state change
/// callbacks.
/// </summary>
public class FBLogin : Singleton<FBLogin>
{

    bool localLoggedIn;

    public override void Awake()
    {
        base.Awake();

        // Init Facebook Plugin
        FB.Init(SetInit, OnHideUnity);
    }


    void SetInit()
    {

    }

    void OnHideUnity(bool isGameShown)
    {

    }

    void Update()
    {
        // State change? Trigger callback
        if (FB.IsLoggedIn != localLoggedIn)
        {
            TELRONEXManager.DoStateChangeCallbacks();
            localLoggedIn = FB.IsLoggedIn;
        }

    }

    public void Login( bool silent ) 
    {
        TELRONEXManager.Instance.StartCoroutine ( Validate (true, silent) );
    }

    bool loginActive;
    bool silentLogin;
    bool enumeratorRunning;

    /// <summary>
    /// Only one run at a time; a second call while one is running returns at once without waiting.
    /// </summary>
    public IEnumerator Validate(bool loginIfNeeded, bool silent)
    {
        if ( enumeratorRunning )
        {
            yield break;
        }

        Debug.Log ("[FB] Validate: loginIfNeeded: " + loginIfNeeded + " silent: " + silent + " FB.IsLoggedIn:" + FB.IsLoggedIn);

        enumeratorRunning = true;

        bool force = false;

        // Login facebook if required
        if (!FB.IsLoggedIn && loginIfNeeded)
        {
            Debug.Log ("[FB] Sign in...");
            silentLogin = silent;
            loginActive = true;
            FB.Login("public_profile,user_friends,email,publish_actions,user_likes,user_birthday", LoginCallback);
            
            // wait for async response to login request
            while (loginActive)
            {
                // wait an end of frame
                yield return new WaitForEndOfFrame();
            }
            
            // Update facebook information
            if (FB.IsLoggedIn)
            {
                force = true;
            }
        }

        if (FB.IsLoggedIn)
        {
            FBFriends.Instance.GetMyFaceBookData(force);
            // Waits for both the profile and friend requests, since busy is cleared only when the
            // friend list arrives.
            while (FBFriends.Instance.busy)
            {
                // wait an end of frame
                yield return new WaitForEndOfFrame();
            }
        }

        enumeratorRunning = false;
    }

    void LoginCallback(FBResult result) 
    {
        if(string.IsNullOrEmpty(result.Error))
        {
            Debug.Log ("[FB] Signed in");
            // Calling Update here fires the state callbacks right away instead of on the next
            // frame.
            Update();
        }
        else if (!silentLogin)
        {
            GameManager.Instance.simpleMessageBox.labelText.text = MonsterUtility.Localize("Facebook/loc_msg_signin_error");
            GameManager.Instance.simpleMessageBox.openClose.Open();
        }
        
        // Exit login yield loop
        loginActive = false;
    }
    
    /// <summary>
    /// Facebook logout
    /// </summary>
    public void Logout() 
    {
        Debug.Log ("[FB] Sign out");
        FB.Logout();
        Update();
    }
}
