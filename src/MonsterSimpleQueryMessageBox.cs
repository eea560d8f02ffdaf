/*
 * Yes/no message box: OnAccept and OnCancel each call their caller-assigned callback if it is set,
 * and otherwise do nothing. The box never hides itself here.
 */
using UnityEngine;

public class MonsterSimpleQueryMessageBox : MonoBehaviour {

    public delegate void OnAcceptCallback();
    public delegate void OnCancelCallback();

    public OnAcceptCallback acceptCallback = null;
    public OnAcceptCallback cancelCallback = null;

    public UILabel labelText;
    public OpenClose openClose;

    public void OnAccept() {
        if(acceptCallback != null) {
            acceptCallback();
        }
    }

    public void OnCancel() {
        if(cancelCallback != null) {
            cancelCallback();
        }
    }
}
