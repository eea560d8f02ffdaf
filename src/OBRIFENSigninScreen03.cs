/*
 * The third registration step. It checks the email and password, stores the email in the cookie,
 * and starts registration through the account manager, waiting while its busy flag is set. On
 * success it closes and opens screen 04 with the "[EMAIL]" placeholder filled in; otherwise it
 * shows an error message. The gender buttons only set the cookie's m_Male.
 */
using UnityEngine;
using System.Collections;

public class OBRIFENSigninScreen03 : Singleton<OBRIFENSigninScreen03>
{
    public OpenClose m_OpenClose = null;
    public OBRIFENSigninScreen02 m_PrevScreen = null;
    public OBRIFENSigninScreen04 m_NextScreen = null;

    public UIInput m_Username = null;
    public UIInput m_Password = null;

    public void OnBack()
    {
        m_OpenClose.Close();
        m_PrevScreen.m_OpenClose.Open();
    }

    public void OnRegister()
    {
        if (string.IsNullOrEmpty(m_Username.value) || (m_Username.value.Contains("@") == false) || (m_Username.value.Contains(".") == false))
        {
            Singleton<GameManager>.Instance.simpleMessageBox.labelText.text = MonsterUtility.Localize("General/loc_obrifen_error_entervalidemail");
            Singleton<GameManager>.Instance.simpleMessageBox.openClose.Open();
            return;
        }

        // The email reaches the cookie before the password check, so it stays stored even when the
        // password is left empty.
        Singleton<TELRONEXManager>.Instance.m_TELRONEXCookie.m_Username = m_Username.value;

        if (string.IsNullOrEmpty(m_Password.value))
        {
            Singleton<GameManager>.Instance.simpleMessageBox.labelText.text = MonsterUtility.Localize("General/loc_obrifen_error_entervalidpass");
            Singleton<GameManager>.Instance.simpleMessageBox.openClose.Open();
            return;
        }
        StartCoroutine(DoRegister(m_Username.value, m_Password.value));
    }

    public void OnGenderMale()
    {
        // Neither gender button sets a default, so if neither is pressed m_Male keeps its earlier
        // value.
        Singleton<TELRONEXManager>.Instance.m_TELRONEXCookie.m_Male = true;
    }

    public void OnGenderFemale()
    {
        Singleton<TELRONEXManager>.Instance.m_TELRONEXCookie.m_Male = false;
    }

    IEnumerator DoRegister(string username, string password)
    {
        Singleton<GameManager>.Instance.simpleBusyScreen.Open();
        Singleton<TELRONEXAccountManager>.Instance.BeginRegister(username, password);
        while(Singleton<TELRONEXAccountManager>.Instance.m_BusyRegister)
        {
            yield return new WaitForEndOfFrame();
        }
        Singleton<GameManager>.Instance.simpleBusyScreen.Close();
        // There are three outcomes: OK moves on, EmailExists gets its own message, and any other
        // error shows the generic unknown-failure text.
        if (Singleton<TELRONEXAccountManager>.Instance.m_ResultRegister == TELRONEXServerError.TELRONEXError.OK)
        {
            m_OpenClose.Close();
            m_NextScreen.m_LabelDesc1.text = MonsterUtility.Localize("General/loc_obrifen_register_confirm_desc01");
            // The localized description must contain "[EMAIL]" for the address to appear; Replace
            // swaps every occurrence for the stored username.
            m_NextScreen.m_LabelDesc1.text = m_NextScreen.m_LabelDesc1.text.Replace("[EMAIL]", Singleton<TELRONEXManager>.Instance.m_TELRONEXCookie.m_Username);
            m_NextScreen.openClose.Open();
        }
        else if (Singleton<TELRONEXAccountManager>.Instance.m_ResultRegister == TELRONEXServerError.TELRONEXError.EmailExists)
        {
            Singleton<GameManager>.Instance.simpleMessageBox.labelText.text = MonsterUtility.Localize("General/loc_obrifen_register_error_failed");
            Singleton<GameManager>.Instance.simpleMessageBox.openClose.Open();
        }
        else
        {
            Singleton<GameManager>.Instance.simpleMessageBox.labelText.text = MonsterUtility.Localize("General/loc_obrifen_register_error_failed_unknown");
            Singleton<GameManager>.Instance.simpleMessageBox.openClose.Open();
        }


    }

}
