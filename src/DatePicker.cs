/*
 * Holds the day, month and year chosen by three DatePickerScroll wheels and opens one wheel at a
 * time. Each wheel writes its field here and then calls OnChange, which clamps the day and closes
 * every wheel. Update copies the three values into their labels every frame.
 */
using UnityEngine;

public class DatePicker : MonoBehaviour {

    public DatePickerScroll m_UIDay;
    public DatePickerScroll m_UIMonth;
    public DatePickerScroll m_UIYear;

    public int m_Day;
    public int m_Month;
    public int m_Year;

    public UILabel m_UILabelDay;
    public UILabel m_UILabelMonth;
    public UILabel m_UILabelYear;

    private void OnEnable()
    {
        // Today is only the fallback; when logged in, all three are replaced by the birth date
        // kept in the cookie.
        m_Day = System.DateTime.Now.Day;
        m_Month = System.DateTime.Now.Month;
        m_Year = System.DateTime.Now.Year;

        if(FB.IsLoggedIn)
        {
            m_Year = Singleton<TELRONEXManager>.Instance.m_TELRONEXCookie.m_BirthDateYear;
            m_Month = Singleton<TELRONEXManager>.Instance.m_TELRONEXCookie.m_BirthDateMonth;
            m_Day = Singleton<TELRONEXManager>.Instance.m_TELRONEXCookie.m_BirthDateDay;
        }
    }

    public void ShowYear()
    {
        m_UIYear.m_OpenClose.Open();
        m_UIMonth.m_OpenClose.Close();
        m_UIDay.m_OpenClose.Close();
    }

    public void ShowMonth()
    {
        m_UIMonth.m_OpenClose.Open();
        m_UIYear.m_OpenClose.Close();
        m_UIDay.m_OpenClose.Close();
    }

    public void ShowDay()
    {
        m_UIDay.m_OpenClose.Open();
        m_UIYear.m_OpenClose.Close();
        m_UIMonth.m_OpenClose.Close();
    }

    public void OnChange()
    {
        // Keeps the day valid after a month or year change: with day 31 and month 4, DaysInMonth
        // returns 30, so the day drops to 30.
        int d = System.DateTime.DaysInMonth(m_Year,m_Month);

        if(m_Day > d) m_Day = d;

        m_UIDay.m_OpenClose.Close();
        m_UIYear.m_OpenClose.Close();
        m_UIMonth.m_OpenClose.Close();
    }

    public void Update()
    {
        m_UILabelDay.text = m_Day.ToString();
        m_UILabelMonth.text = MonsterUtility.Localize("General/loc_month_" + m_Month.ToString());
        m_UILabelYear.text = m_Year.ToString();
    }
}
