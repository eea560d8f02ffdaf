/*
 * The second registration step. It copies the date picker's day, month and year into the cookie,
 * moves back or forward between the neighbouring screens, and opens the terms and privacy pages.
 */
using UnityEngine;

public class OBRIFENSigninScreen02 : Singleton<OBRIFENSigninScreen02>
{
    public OpenClose m_OpenClose = null;
    public OBRIFENSigninScreen01 m_PrevScreen = null;
    public OBRIFENSigninScreen03 m_NextScreen = null;
    public DatePicker m_DatePicker = null;
    public string m_URLTerms = "https://games-publisher.example/obrifen-fb/terms-of-service.html";
    public string m_URLPolicy = "https://games-publisher.example/obrifen-fb/privacy-policy.html";

    public void OnBirthDateChanged()
    {
        Singleton<TELRONEXManager>.Instance.m_TELRONEXCookie.m_BirthDateDay = m_DatePicker.m_Day;
        Singleton<TELRONEXManager>.Instance.m_TELRONEXCookie.m_BirthDateMonth = m_DatePicker.m_Month;
        Singleton<TELRONEXManager>.Instance.m_TELRONEXCookie.m_BirthDateYear = m_DatePicker.m_Year;
    }

    public void OnBack()
    {
        m_OpenClose.Close();
        m_PrevScreen.m_OpenClose.Open();
    }

    public void OnContinue()
    {
        // The date is copied again on continue, so the cookie holds the picker's current values
        // even if the change event never fired.
        OnBirthDateChanged();
        m_OpenClose.Close();
        m_NextScreen.m_OpenClose.Open();
    }

    public void OnTerms()
    {
        // Opens the address through the platform's external handler; the game does not show the
        // page itself.
        Application.OpenURL(m_URLTerms);
    }

    public void OnPrivacyPolicy()
    {
        Application.OpenURL(m_URLPolicy);
    }

}
