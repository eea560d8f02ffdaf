/*
 * Holds three colours set in the inspector; its click handler is empty.
 */
using UnityEngine;

public class ColorStorage : MonoBehaviour {
	public Color color1;
	public Color color2;
	public Color color3;
	
	public void OnClick()
	{
	}
}
