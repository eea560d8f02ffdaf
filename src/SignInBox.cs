using UnityEngine;

public class SignInBox : MonoBehaviour
{
    /*  INSPECTOR    */
    public OpenClose m_OpenClose;
}
