/*
 * Drives one wheel of the date picker over an NGUI wrap content. Rebuild sets the index range for
 * the Day, Month or Year role, fills items through OnWrapInitializeItem and springs the scroll
 * view to the current value. OnChange writes a clicked item's value back into the DatePicker.
 * Index 0 stands for day 1, month 1 or the m_YearOffset year.
 */
using UnityEngine;

public class DatePickerScroll : MonoBehaviour {

    public UIWrapContent m_Wrap;
    public UIScrollView m_ScrollView;
    public OpenClose m_OpenClose;
    public DatePickerItem m_SelectedItem;
    public DatePicker m_Parent;
    public Type m_Type;
    /// <summary>
    /// First year offered; the Year wheel runs from this year up to the current one.
    /// </summary>
    public int m_YearOffset = 1900;

    public enum Type
    {
        Day,
        Month,
        Year
    }

    private void OnEnable()
    {
        Rebuild();
    }

    public void Rebuild()
    {
        Vector3 vec3Pos = m_ScrollView.transform.position;

        m_Wrap.onInitializeItem = OnWrapInitializeItem;

        switch(m_Type)
        {
            case Type.Day:
                m_Wrap.minIndex = 0;
                // The day range is read from the picker's month and year at the moment of Rebuild,
                // for example indices 0 to 28 for a leap-year February.
                m_Wrap.maxIndex = System.DateTime.DaysInMonth(m_Parent.m_Year,m_Parent.m_Month) - 1;
                // Moves the spring target left one item width per day before the selected one;
                // with itemSize 100 and day 5 the x offset is -400.
                vec3Pos += new Vector3(-m_Wrap.itemSize * (m_Parent.m_Day - 1), transform.localPosition.y, 0);
                break;

            case Type.Month:
                m_Wrap.minIndex = 0;
                m_Wrap.maxIndex = 11;
                vec3Pos += new Vector3(-m_Wrap.itemSize * (m_Parent.m_Month - 1), transform.localPosition.y, 0);
                break;

            case Type.Year:
                m_Wrap.minIndex = 0;
                m_Wrap.maxIndex = System.DateTime.Now.Year - m_YearOffset;
                vec3Pos += new Vector3(-m_Wrap.itemSize * (m_Parent.m_Year - m_YearOffset), transform.localPosition.y, 0);
                break;
        }

        m_Wrap.SortBasedOnScrollMovement();

        // This will snap the scroll view to its starting position
        m_ScrollView.ResetPosition();
        
        m_Wrap.ResetChildPositions();
        m_Wrap.WrapContent();

        // Starts from the reset position and animates to vec3Pos at strength 3, so the wheel
        // glides to the stored value.
        SpringPanel.Begin(m_ScrollView.gameObject, vec3Pos, 3);
    }

    public void OnChange(DatePickerItem item)
    {
        switch(m_Type)
        {
            case Type.Day:
                m_Parent.m_Day = item.m_DataIndex;
                break;

            case Type.Month:
                m_Parent.m_Month = item.m_DataIndex;
                break;

            case Type.Year:
                m_Parent.m_Year = item.m_DataIndex;
                break;
        }

        m_Parent.OnChange();
    }

    public void OnWrapInitializeItem(GameObject go, int wrapIndex, int realIndex) {

        DatePickerItem dp = go.GetComponent<DatePickerItem>();

        switch(m_Type)
        {
            case Type.Day:
                // Converts the 0-based realIndex to the 1-based value and highlights the item if
                // it matches the picker, so a recycled item gets a fresh label and the right
                // selected state.
                dp.Select(m_Parent.m_Day == (realIndex + 1));
                dp.m_Label.text = (realIndex + 1).ToString();
                dp.m_DataIndex = (realIndex + 1);
                break;

            case Type.Month:
                dp.Select(m_Parent.m_Month == (realIndex + 1));
                dp.m_Label.text = MonsterUtility.Localize("General/loc_month_" + (realIndex + 1).ToString());
                dp.m_DataIndex = (realIndex + 1);
                break;

            case Type.Year:
                dp.Select(m_Parent.m_Year == (realIndex + m_YearOffset));
                dp.m_Label.text = (m_YearOffset + realIndex).ToString();
                dp.m_DataIndex = (realIndex + m_YearOffset);
                break;
        }

    }

}
