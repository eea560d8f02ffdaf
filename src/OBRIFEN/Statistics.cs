/*
 * Accumulates lifetime race statistics as private JSON fields with read-only properties.
 * OnRaceFinished folds one race's session stats into the totals, and ApplyOldProfile copies them
 * from a beta profile.
 */
using UnityEngine;
using Newtonsoft.Json;

namespace OBRIFEN {
	[System.Serializable]
	public class Statistics {

        #region Beta_Back_Compatibility
        public int ApplyOldProfile(PlayerProfile pp, OBRIFEN_Beta.Statistics stats) {
                _raceWon = stats.raceWon;
				_raceLost = stats.raceLost;
				_jumpsComplete = stats.jumpsComplete;
				_stuntsComplete = stats.stuntsComplete;
				_metersDriven = stats.metersDriven;
				_timesCrashed = stats.timesCrashed; 
            return 0;
        }
        #endregion

		[JsonProperty]
        long _raceWon;
		[JsonIgnore]
		public long raceWon {
			get { return _raceWon; }
		}
		
		[JsonProperty]
        long _raceLost;
		[JsonIgnore]
		public long raceLost {
			get { return _raceLost; }
		}

		[JsonProperty]
        long _jumpsComplete;
		[JsonIgnore]
		public long jumpsComplete {
			get { return _jumpsComplete; }
		}
		
		[JsonProperty]
        long _stuntsComplete;
		[JsonIgnore]
		public long stuntsComplete {
			get { return _stuntsComplete; }
		}
		
		[JsonProperty]
        long _metersDriven;
		[JsonIgnore]
		public long metersDriven {
			get { return _metersDriven; }
		}
		
		[JsonProperty]
        long _timesCrashed;
		[JsonIgnore]
		public long timesCrashed {
			get { return _timesCrashed; }
		}

        public void Reset()
        {
            _raceWon = 0;
            _raceLost = 0;
            _jumpsComplete = 0;
            _stuntsComplete = 0;
            _metersDriven = 0;
            _timesCrashed = 0;
        }

        public void OnRaceFinished(RaceManager.RaceSessionStats stats)
        {
			_jumpsComplete += stats.jumpsComplete;
			_stuntsComplete += stats.stuntWin;
			// Each race's distance is rounded to whole meters before it is added: 1234.6 adds
			// 1235.
			_metersDriven += (int)System.Math.Round(stats.playerMoveDistance);
			if(stats.hasCrashed) {
				_timesCrashed++; 
			}
			// A win needs position 0 with no crash and no quit. Every other result counts as a
			// loss, so wins plus losses equal the number of races recorded.
			if(stats.playerPos == 0 && !stats.hasCrashed && !stats.playerquit) {
				_raceWon++;
			}
			else {
				_raceLost++;
			}
        }    
	}
}
