/*
 * Holds the confirmation screen's open-close control and description label, both used by screen
 * 03.
 */
using UnityEngine;
using UnityEngine.SocialPlatforms;

public class OBRIFENSigninScreen04 : Singleton<OBRIFENSigninScreen04> 
{
    public OpenClose openClose = null;
    public UILabel m_LabelDesc1 = null;
}
