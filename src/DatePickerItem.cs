/*
 * One entry in a date wheel. Clicking it moves the selected look from the wheel's previous item to
 * this one and hands its m_DataIndex to the wheel, which stores it in the picker.
 */
using UnityEngine;

public class DatePickerItem : MonoBehaviour {

    public GameObject m_Selected;
    public GameObject m_Unselected;
    public UILabel m_Label;
    public DatePickerScroll m_ParentScroll;
    public DatePicker m_Parent;
    public int m_DataIndex;

    public void Select(bool doselect)
    {
        m_Selected.SetActive(doselect);
        m_Unselected.SetActive(!doselect);
    }

    public void OnClick()
    {
        if (m_ParentScroll.m_SelectedItem != null) m_ParentScroll.m_SelectedItem.Select(false);
        Select(true);

        m_ParentScroll.m_SelectedItem = this;
        m_ParentScroll.OnChange(this);
    }
}
