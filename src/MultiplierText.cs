/*
 * Shows the name of the first range that contains a multiplier value, and clears it 1.5 seconds
 * later.
 */
using System;
using System.Collections;
using UnityEngine;

public class MultiplierText : MonoBehaviour {
	private float CTextShowTime = 1.5f;
	public int colorText = -1;
	public MultiplierTextData[] multiplierTextData;
	public string multiplierStr;
	
	[Serializable]
	public class MultiplierTextData {
		public float min;
		public float max;
		public string name = string.Empty;
	}
	
	public void SetMultiplierText(float value)
	{
		// colorText ends as the index of the matching entry, e.g. 1 for value 2.5 with ranges [1,
		// 1.9] and [2, 2.9]; with no match it ends at Length - 1 and multiplierStr is unchanged.
		colorText = -1;
		for(int i = 0; i < multiplierTextData.Length; i++) {
			colorText++;
			float min = multiplierTextData[i].min;
			float max = multiplierTextData[i].max;
			if(value >= min && value <= max) {
				string multiplierText = multiplierTextData[i].name;
				multiplierStr = multiplierText;
				StartCoroutine(DeactivateText());
				break;
			}
		}
	}
	
	IEnumerator DeactivateText() {
		yield return new WaitForSeconds(CTextShowTime);
		multiplierStr = string.Empty;
	}
}
