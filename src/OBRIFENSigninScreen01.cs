/*
 * The first sign-in screen. On enable it fills the username field from the saved cookie. Each
 * action checks the typed value: it must be non-empty and contain both "@" and ".". Password
 * reset, resend confirmation and sign-in each run a coroutine that starts a TELRONEXAccountManager
 * request, then keeps the busy screen open while that manager's busy flag is set, and then shows a
 * localized result in the shared message box. Reset and resend first ask through the query box,
 * and its accept callback starts the coroutine. Register just switches to the next screen.
 */
using UnityEngine;
using System.Collections;

public class OBRIFENSigninScreen01 : Singleton<OBRIFENSigninScreen01>
{
    public OpenClose m_OpenClose = null;
    public UIInput m_Username = null;
    public UIInput m_Password = null;
    public OBRIFENSigninScreen02 m_NextScreen = null;

    void OnEnable()
    {
        // Only overwrites the field when the cookie holds a name, so an empty cookie leaves
        // whatever is already in the input.
        if(!string.IsNullOrEmpty(Singleton<TELRONEXManager>.Instance.m_TELRONEXCookie.m_Username))
        {
            m_Username.value = Singleton<TELRONEXManager>.Instance.m_TELRONEXCookie.m_Username;
        }        
    }

    void PasswordReset()
    {
        StartCoroutine(DoPasswordReset());
    }

    IEnumerator DoPasswordReset()
    {
        Singleton<GameManager>.Instance.simpleBusyScreen.Open();
        // The typed name is stored in the cookie before the request and stays there even if
        // recovery fails.
        Singleton<TELRONEXManager>.Instance.m_TELRONEXCookie.m_Username = m_Username.value;
        Singleton<TELRONEXAccountManager>.Instance.PasswordRecovery(Singleton<TELRONEXManager>.Instance.m_TELRONEXCookie.m_Username);
        // Polls once per frame; if the busy flag never clears, the busy screen stays open and no
        // message appears.
        while (Singleton<TELRONEXAccountManager>.Instance.m_BusyPasswordRecovery)
        {
            yield return new WaitForEndOfFrame();
        }
        Singleton<GameManager>.Instance.simpleBusyScreen.Close();
        // The result flag is read only after the busy flag clears.
        if(Singleton<TELRONEXAccountManager>.Instance.m_ResultPasswordRecovery)
        {
            Singleton<GameManager>.Instance.simpleMessageBox.labelText.text = MonsterUtility.Localize("General/loc_obrifen_password_reset_info");
        }
        else
        {
            Singleton<GameManager>.Instance.simpleMessageBox.labelText.text = MonsterUtility.Localize("General/loc_obrifen_password_reset_error");
        }
        Singleton<GameManager>.Instance.simpleMessageBox.openClose.Open();
    }

    public void OnForgotPassword()
    {
        if(string.IsNullOrEmpty(m_Username.value) || (m_Username.value.Contains("@") == false) || (m_Username.value.Contains(".") == false))
        {
            Singleton<GameManager>.Instance.simpleMessageBox.labelText.text = MonsterUtility.Localize("General/loc_obrifen_error_entervalidemail");
            Singleton<GameManager>.Instance.simpleMessageBox.openClose.Open();
            return;
        }
        // No cancel callback is set, so declining the query does nothing else.
        Singleton<GameManager>.Instance.simpleQueryMessageBox.acceptCallback = new MonsterSimpleQueryMessageBox.OnAcceptCallback(this.PasswordReset);
        Singleton<GameManager>.Instance.simpleQueryMessageBox.cancelCallback = null;
        Singleton<GameManager>.Instance.simpleQueryMessageBox.labelText.text = MonsterUtility.Localize("General/loc_obrifen_password_reset_query");
        Singleton<GameManager>.Instance.simpleQueryMessageBox.openClose.Open();
    }

    public void OnResendConfirmEmail()
    {
        if(string.IsNullOrEmpty(m_Username.value) || (m_Username.value.Contains("@") == false) || (m_Username.value.Contains(".") == false))
        {
            Singleton<GameManager>.Instance.simpleMessageBox.labelText.text = MonsterUtility.Localize("General/loc_obrifen_error_entervalidemail");
            Singleton<GameManager>.Instance.simpleMessageBox.openClose.Open();
            return;
        }
        // Same flow as the password reset: accepting the query runs ResendConfirmEmail, which
        // starts the coroutine.
        Singleton<GameManager>.Instance.simpleQueryMessageBox.acceptCallback = new MonsterSimpleQueryMessageBox.OnAcceptCallback(this.ResendConfirmEmail);
        Singleton<GameManager>.Instance.simpleQueryMessageBox.cancelCallback = null;
        Singleton<GameManager>.Instance.simpleQueryMessageBox.labelText.text = MonsterUtility.Localize("General/loc_obrifen_resend_confirm_query");
        Singleton<GameManager>.Instance.simpleQueryMessageBox.openClose.Open();
    }

    void ResendConfirmEmail()
    {
        StartCoroutine(DoResendConfrimEmail());
    }

    IEnumerator DoResendConfrimEmail()
    {
        Singleton<GameManager>.Instance.simpleBusyScreen.Open();
        Singleton<TELRONEXManager>.Instance.m_TELRONEXCookie.m_Username = m_Username.value;
        Singleton<TELRONEXAccountManager>.Instance.ResendConfirmationEmail(Singleton<TELRONEXManager>.Instance.m_TELRONEXCookie.m_Username);
        while (Singleton<TELRONEXAccountManager>.Instance.m_BusyResendConfirmEmail)
        {
            yield return new WaitForEndOfFrame();
        }
        Singleton<GameManager>.Instance.simpleBusyScreen.Close();
        if (Singleton<TELRONEXAccountManager>.Instance.m_ResultResendConfirmEmail)
        {
            Singleton<GameManager>.Instance.simpleMessageBox.labelText.text = MonsterUtility.Localize("General/loc_obrifen_resend_confirm_info");
        }
        else
        {
            Singleton<GameManager>.Instance.simpleMessageBox.labelText.text = MonsterUtility.Localize("General/loc_obrifen_resend_confirm_error");
        }
        Singleton<GameManager>.Instance.simpleMessageBox.openClose.Open();
    }

    /// <summary>
    /// Register needs no input here; this screen closes and the next one opens.
    /// </summary>
    public void OnRegister()
    {
        m_OpenClose.Close();
        m_NextScreen.m_OpenClose.Open();
    }

    public void OnSignIn()
    {
        if (string.IsNullOrEmpty(m_Username.value) || (m_Username.value.Contains("@") == false) || (m_Username.value.Contains(".") == false))
        {
            Singleton<GameManager>.Instance.simpleMessageBox.labelText.text = MonsterUtility.Localize("General/loc_obrifen_error_entervalidemail");
            Singleton<GameManager>.Instance.simpleMessageBox.openClose.Open();
            return;
        }

        if (string.IsNullOrEmpty(m_Password.value))
        {
            Singleton<GameManager>.Instance.simpleMessageBox.labelText.text = MonsterUtility.Localize("General/loc_obrifen_error_entervalidpass");
            Singleton<GameManager>.Instance.simpleMessageBox.openClose.Open();
            return;
        }

        // The username is saved to the cookie and written out before signing in, so it is
        // remembered even if sign-in fails; the password is passed only to the coroutine.
        Singleton<TELRONEXManager>.Instance.m_TELRONEXCookie.m_Username = m_Username.value;
        Singleton<TELRONEXManager>.Instance.SaveCookie();
        StartCoroutine(DoSignIn(m_Username.value, m_Password.value));
    }

    IEnumerator DoSignIn(string username, string password)
    {
        Singleton<GameManager>.Instance.simpleBusyScreen.Open();
        Singleton<TELRONEXAccountManager>.Instance.LoginTELRONEX(username, password);
        while (Singleton<TELRONEXAccountManager>.Instance.m_BusyLogin)
        {
            yield return new WaitForEndOfFrame();
        }
        Singleton<GameManager>.Instance.simpleBusyScreen.Close();
        // Success is judged by the cookie's IsLoggedIn after the wait, not by a result flag from
        // the account manager.
        if(!Singleton<TELRONEXManager>.Instance.m_TELRONEXCookie.IsLoggedIn())
        {
            Singleton<GameManager>.Instance.simpleMessageBox.labelText.text = MonsterUtility.Localize("General/loc_obrifen_error_signinfail");
            Singleton<GameManager>.Instance.simpleMessageBox.openClose.Open();
        }
        else
        {
            // On success only this screen closes; nothing else is opened here.
            m_OpenClose.Close();
        }
    }


}
