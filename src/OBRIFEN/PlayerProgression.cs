/*
 * Keeps the player's level, experience and one-time free-use flags as private JSON fields exposed
 * through read-only properties. AwardXP feeds both the per-level pool and the lifetime total.
 * DoLevelUp spends only from the per-level pool. ApplyOldProfile copies the beta values and leaves
 * the slot spin counter untouched.
 */
using UnityEngine;
using Newtonsoft.Json;

namespace OBRIFEN {
	[System.Serializable]
	public class PlayerProgression {

        #region Beta_Back_Compatibility
        public int ApplyOldProfile(PlayerProfile pp, OBRIFEN_Beta.PlayerProgression oldpp) {
                _level = oldpp.level;
				_xpTotalEarned = oldpp.xpTotalEarned;
				_xpCurrentLevel = oldpp.xp;
				_freeTuneUpUsed = oldpp.freeTuneUpUsed;
				_freeRefuelUsed = oldpp.freeRefuelUsed;
				_freeUpgradeUsed = oldpp.freeUpgradeUsed;
				_freeDeliveryUsed = oldpp.freeDeliveryUsed;
                return 0;
            }
        #endregion
				
		[JsonProperty]
		int _level;
		[JsonIgnore]
		public int level {
			get { return _level; }
		}
		
		[JsonProperty]
		int _xpTotalEarned;
		/// <summary>
		/// Reads the current-level pool, not the total earned.
		/// </summary>
		[JsonIgnore]
		public int xp {
			get { return _xpCurrentLevel; }
		}
		
		[JsonProperty]
		int _xpCurrentLevel;
		
		[JsonIgnore]
		public int xpTotalEarned {
			get { return _xpTotalEarned; }
		}

        [JsonProperty]
        bool _freeTuneUpUsed;
		
		[JsonIgnore]
		public bool freeTuneUpUsed {
			get { return _freeTuneUpUsed; }
		}

        [JsonProperty]
        bool _freeRefuelUsed;
		
		[JsonIgnore]
		public bool freeRefuelUsed {
			get { return _freeRefuelUsed; }
		}

        [JsonProperty]
        bool _freeUpgradeUsed;
		
		[JsonIgnore]
		public bool freeUpgradeUsed {
			get { return _freeUpgradeUsed; }
		}

        [JsonProperty]
        bool _freeDeliveryUsed;
		
		[JsonIgnore]
		public bool freeDeliveryUsed {
			get { return _freeDeliveryUsed; }
		}

        [JsonProperty]
        long _slotSpinned;
		[JsonIgnore]
		public long slotSpinned {
			get { return _slotSpinned; }
		}
				
		public void Reset() {
			_level = 0;
			
			_xpCurrentLevel = 0;		
			//total xp earned only during a playtrough
			_xpTotalEarned = 0;	
			_slotSpinned = 0;
			
			_freeTuneUpUsed = false;
			_freeRefuelUsed = false;
			_freeUpgradeUsed = false;
			_freeDeliveryUsed = false;
		}

		/// <summary>
		/// Each free-use flag only goes from false to true; within this class only Reset clears it.
		/// </summary>
		public void UseFreeDelivery() {
			if(!_freeDeliveryUsed) {
				_freeDeliveryUsed = true;
			}
		}
		public void UseFreeTuneUp() {
			if(!_freeTuneUpUsed) {
				_freeTuneUpUsed  = true;
			}
		}
		public void UseFreeRefuel() {
			if(!_freeRefuelUsed) {
				_freeRefuelUsed = true;
			}
		}
		
		public void AwardXP(int toadd) {
			_xpCurrentLevel+=toadd;
			_xpTotalEarned+=toadd;
		}
		
		/// <summary>
		/// Carries leftover experience into the next level: 150 xp with a requirement of 100 leaves
		/// 50 and raises the level by one. The lifetime total does not change.
		/// </summary>
		public void DoLevelUp(int levelrequirement){
			int excess = _xpCurrentLevel - levelrequirement;
			_xpCurrentLevel=excess;
			_level++;
		}

		/// <summary>
		/// Counts every spin with no upper bound; only Reset sets it back to zero.
		/// </summary>
		public void SpinSlot() {
			_slotSpinned++;
		}
	}
}
