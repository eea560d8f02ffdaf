/*
 * Shows one part's upgrade progress: a number while the level is below the upgrade count from the
 * player bike settings, and a check mark once it reaches that count; a negative level reads 0.
 */
using UnityEngine;

public class MenuUpgradingUpgradeTypeElement : MonoBehaviour {
	
	public string partType;
	
	public UISprite checkMark;
	public UILabel numLabel;

	public void SetUpgradeLevel(int level){
		if (checkMark == null || numLabel == null) {
			return;
		}

		int upgradeCount = Singleton<GameManager>.Instance.playerBikeData.playerBikeSettings.upgradeCount;

		if(level < upgradeCount) {
			checkMark.gameObject.SetActive(false);
			numLabel.gameObject.SetActive(true);

			numLabel.text = Mathf.Clamp(level, 0, upgradeCount).ToString();
			
		}else{
			checkMark.gameObject.SetActive(true);
			numLabel.gameObject.SetActive(false);
		}
		
	}
}
