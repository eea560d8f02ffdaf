/*
 * Shows or hides its GameObject. With m_UseRefCounting on, it counts opens and hides only once
 * every Open has been matched by a Close.
 */
using UnityEngine;

public class OpenClose : MonoBehaviour
{
	public bool m_UseRefCounting	= false;
	private int m_RefCounter		= 0;

	public void Open()
	{
		if (m_UseRefCounting == true) {
			++m_RefCounter;
			if (m_RefCounter > 0) {
				gameObject.SetActive(true);
			}
		} else {
			gameObject.SetActive(true);
		}
	}

	public void Close()
	{
		if (m_UseRefCounting == true) {
			--m_RefCounter;
			if (m_RefCounter <= 0) {
				// Extra Close calls clamp the counter at 0 instead of going negative.
				m_RefCounter = 0;
				gameObject.SetActive(false);
			}
		} else {
			gameObject.SetActive(false);
		}
	}

	public void Switch()
	{
		if (gameObject.activeSelf == true) {
			Close();
		} else if (gameObject.activeSelf == false) {
			Open();
		}	
	}
}
