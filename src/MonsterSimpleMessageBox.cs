/*
 * Singleton that holds a message box's text label and its OpenClose component, with no logic of
 * its own.
 */
using UnityEngine;

public class MonsterSimpleMessageBox : Singleton<MonsterSimpleMessageBox>
{
	public UILabel labelText;
    public OpenClose openClose;
}
