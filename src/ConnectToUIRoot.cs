/*
 * On start, attaches this object's UIWidget to the game manager's UI root: unless anchorOnly is
 * set it is moved to the origin and reparented there, and in both cases it is anchored to the
 * root.
 */
using UnityEngine;

public class ConnectToUIRoot : MonoBehaviour 
{
	// Use this for initialization
	UIWidget widget;
	public bool anchorOnly = false;
	void Start () 
	{
		widget = GetComponent<UIWidget>();
		if (widget == null)
		{
			return;
		}
		if (Singleton<GameManager>.Instance && Singleton<GameManager>.Instance.uiroot)
		{
			if (!anchorOnly)
			{
				transform.position = Vector3.zero;
				gameObject.transform.parent = Singleton<GameManager>.Instance.uiroot.transform;
			}
			widget.SetAnchor(Singleton<GameManager>.Instance.uiroot.transform);
			widget.ResetAnchors();
			widget.UpdateAnchors();
		}
	}
	
	// Update is called once per frame
	void Update () 
	{
		
	}
}
