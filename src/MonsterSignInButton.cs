/*
 * Holds a sign-in button's label and texture references and has no behaviour of its own.
 */
using UnityEngine;

public class MonsterSignInButton : MonoBehaviour {
    public UILabel m_Label;

    public UITexture m_Texture;
}
