/*
 * Takes in-game screenshots on request, at most one per timeout seconds and only while fewer than
 * maxScreenshots are stored. TakeInGameScreenshot starts the cooldown and a coroutine that briefly
 * hides the track indicator and pauses a running game. The coroutine captures once rendering
 * finishes, flashes the UI, then resumes the game only if it did the pausing.
 */
using System.Collections;
using UnityEngine;

namespace OBRIFEN
{
	public class MonsterScreenshotManager : Singleton<MonsterScreenshotManager> {
		
		public int maxScreenshots = 10;
		
		public float timeout = 0.5f;
		public float timeoutCurrent = 0;
		
		public bool forceDisable = false;

		////////////////////////
		
		private IEnumerator _TakeInGameScreenshot() {
			bool pausedgame = false;
			
			Singleton<MonsterTrackUIManager>.Instance.DisableIndicatorForSeconds(0.1f);
			
			// pausedgame records whether this coroutine paused the game, so a game already paused,
			// or running at time scale 0.9 or below, is left as it was.
			if (!Singleton<GameManager>.Instance.IsGamePaused() && AdvancedTime.scaleGame1 > 0.9f) {
				pausedgame = true;
				
				Singleton<GameManager>.Instance.PauseGame();
			}

			yield return new WaitForEndOfFrame();
            MonsterMain player = Singleton<RaceManager>.Instance.GetPlayerRacer();
            
            if (player) {
	            if (!player.TakeRandomScreenshot()) {
	            }
            
	            Singleton<UIManager>.Instance.ActivateScreenshotFlashEffect();
            }
			
			yield return new WaitForSeconds(0.25f);
			
			if (pausedgame) {
				Singleton<GameManager>.Instance.ResumeGame();
			}
		}

		public void TakeInGameScreenshot() {
			if (timeoutCurrent > 0) {
				return;
			}
			
			if (forceDisable || Singleton<ScreenshotManager>.Instance.screenshotList.Count >= maxScreenshots) {
				return;
			}
			
			timeoutCurrent = timeout;
			this.StartCoroutine("_TakeInGameScreenshot");
		}

		////////////////////////
		
		private void Start() {
			Singleton<ScreenshotManager>.Instance.InitializeForDevice();
		}
		
		private void Update() {
			if (timeoutCurrent > 0) {
				timeoutCurrent -= Time.deltaTime;
			}
		}
	}
}
