/*
 * Runs the voucher-code dialog. OnEnable seeds the input with a template, OnInputChange shows the
 * accept button only for two five-digit groups joined by a hyphen, and OnAccept passes the stored
 * text to ProcessCodeAndApply. That static method decodes the code with IBBridgeCode and grants a
 * reward for a recognised left value, unless the profile has already used that exact string. It
 * then records the code, saves the profile and shows a success or failure message. A TELRONEX
 * state callback closes the dialog if player account validation fails while it is active.
 */
using UnityEngine;
using System;
using System.Linq;

public class MonsterVoucherBox : Singleton<MonsterVoucherBox>
{
    /*  INSPECTOR    */
    public OpenClose m_OpenClose;
    public UIInput m_InputBox;
    public UIButton m_ButtonAccept;
    public UIButton m_ButtonCancel;

    private string m_ValueText="0";


    public override void Awake()
    {
        base.Awake();

        // Registered in Awake, so the callback can fire while the dialog is inactive, which is why
        // it checks activeSelf.
        TELRONEXManager.m_StateChangeCallbacks.Add(TELRONEXChangeCallback);
        
    }

    void TELRONEXChangeCallback()
    {
        if (this.gameObject.activeSelf)
        {
            // We need our account for some things :(
		    if (!Singleton<TELRONEXManager>.Instance.IsValid(TELRONEXManager.ValidationAttributes.PlayerAccount))
            {
                m_OpenClose.Close();
		    }
	    }
    }

    public void OnAccept()
    {
        ProcessCodeAndApply(m_ValueText,false);
    }

    public void OnClose()
    {

    }

    /// <summary>
    /// Accepts only the ASCII characters '0' to '9'; an empty string returns true.
    /// </summary>
    bool IsDigitsOnly(string str)
    {
        foreach (char c in str)
        {
            if (c < '0' || c > '9')
                return false;
        }

        return true;
    }

    public void OnInputChange()
    {
        // The lowercased text is what OnAccept passes on and what the used-code check compares.
        m_ValueText = m_InputBox.value.ToLower();

        string[] sides = m_ValueText.Split('-');
        // "12345-67890" passes, "1234-567890" fails on length and "12345-6789a" fails the digit
        // check.
        if (sides.Length==2 && sides[0].Length == 5 && sides[1].Length==5 && IsDigitsOnly(sides[0]) && IsDigitsOnly(sides[1]))
        {
            m_ButtonAccept.gameObject.SetActive(true);
        }
        else
        {
            m_ButtonAccept.gameObject.SetActive(false);
        }

    }

    public void OnEnable()
    {
        // Resets the field to the template each time the dialog is enabled.
        m_InputBox.value = "00000-00000";
    }

    public static void ProcessCodeAndApply(string strcode, bool silentFail)
    {
        byte leftValue = 0;
        ushort rightValue = 0;

        bool reward=false;
        IBBridgeCode.Decode(strcode,out leftValue,out rightValue);

        // The duplicate check compares the exact string, so each code rewards a profile once.
        if( Singleton<MonsterProfileManager>.Instance.activeProfile.economy.m_UsedVoucherCodes.Contains(strcode) == false)
        {

            // Only a left value of 1 gives a reward, 50 premium cash; any other value falls
            // through to the failure path.
            switch (leftValue)
            {
                case 1:
                    Singleton<MonsterProfileManager>.Instance.activeProfile.economy.AwardPremiumCash(50);
                    reward = true;
                    break;
                default:
                    break;
            }
        }

        if( reward )
        {
            // Only rewarded codes are recorded, so a code that gave nothing can be entered again.
            Singleton<MonsterProfileManager>.Instance.activeProfile.economy.m_UsedVoucherCodes.Add(strcode);
            Singleton<MonsterProfileManager>.Instance.SaveProfile();

            Singleton<GameManager>.Instance.simpleMessageBox.labelText.text = MonsterUtility.Localize("Menus/loc_men_voucher_reward_text_ok");
            Singleton<GameManager>.Instance.simpleMessageBox.openClose.Open();
        }
        else
        {
            // silentFail suppresses only the failure message; a success is always announced.
            if (silentFail == false)
            {
                Singleton<GameManager>.Instance.simpleMessageBox.labelText.text = MonsterUtility.Localize("Menus/loc_men_voucher_reward_text_fail");
                Singleton<GameManager>.Instance.simpleMessageBox.openClose.Open();
            }
        }
    }
}
