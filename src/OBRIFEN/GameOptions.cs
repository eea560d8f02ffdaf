/*
 * Stores the player's recording, audio and cloud-sync choices as JSON fields. Reset picks the
 * recording defaults from the current quality level, and ApplyOldProfile copies four options from
 * a beta profile.
 */
using System;
using Newtonsoft.Json;


namespace OBRIFEN {
    [System.Serializable]
    public class GameOptions {

        #region Beta_Back_Compatibility
        /// <summary>
        /// cloudSync is not copied and keeps its current value.
        /// </summary>
        public int ApplyOldProfile(PlayerProfile pp, OBRIFEN_Beta.GameOptions gameOptions) {
                recordVideo = gameOptions.recordVideo;
                recordFace = gameOptions.recordFace;
                muteMusic = gameOptions.muteMusic;
                muteSFX = gameOptions.muteSFX;

                return 0;
            }
        #endregion
				
		[JsonProperty]
		public bool recordVideo = true;
		[JsonProperty]
		public bool recordFace;
        [JsonProperty]
        public bool muteMusic;
        [JsonProperty]
        public bool muteSFX;
        [JsonProperty]
        public bool cloudSync = true;
		
		public GameOptions() {}
		
		/// <summary>
		/// At the lowest quality level video recording starts off; recordFace ends false either
		/// way.
		/// </summary>
		public virtual void Reset() {
            if (Singleton<MonsterQualitySettingsManager>.Instance.IsLowestQuality())
            {
                recordVideo = false;
                recordFace = false;
            }
            else
            {
                recordVideo = true;
                recordFace = false;
            }
			muteMusic = false;
			muteSFX = false;
			cloudSync = true;
		}
	}
}
