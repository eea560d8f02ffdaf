/*
 * InitializeData, run from Start, loads the track table and indexes tracks by tier and then race
 * type into lists, and also by track name. It counts the event tracks (League, Ladder, Challenge,
 * BigJump) for tiers Tier01 to Tier03, and the BigJump tracks among them.
 */
using UnityEngine;
using OBRIFEN;
using System.Collections.Generic;

public class MonsterMenuTrackData : MonoBehaviour {
	public TrackImporter trackData;
	public Dictionary <string, TrackTierGroup> tierDictionary = new Dictionary<string, TrackTierGroup>();
	public Dictionary <string, TrackImporter.Track> trackDictionary = new Dictionary<string, TrackImporter.Track>();

	[System.Serializable]
	public class TrackTierGroup{
		public Dictionary <string, TrackList> raceTypes = new Dictionary<string, TrackList>();
	}

	[System.Serializable]
	public class TrackList{
		public List <TrackImporter.Track> list = new List<TrackImporter.Track>();
	}

	/// <summary>
	/// These are reset at the start of InitializeData and hold the event-track counts per tier.
	/// </summary>
	public int m_EventsTier01=0;
	public int m_EventsTier02=0;
	public int m_EventsTier03=0;
	
	public int m_BigJumpsTier01=0;
	public int m_BigJumpsTier02=0;
	public int m_BigJumpsTier03=0;
	
	public void InitializeData(){
		trackDictionary.Clear();		
		m_EventsTier01 = 0;
		m_EventsTier02 = 0;
		m_EventsTier03 = 0;		
		m_BigJumpsTier01 = 0;
		m_BigJumpsTier02 = 0;
		m_BigJumpsTier03 = 0;
		
		trackData = OBRIFEN.BaseGameData.TryLoadLocalCache(trackData);

		// On a missing table the method logs and returns, leaving the counts at zero and the name
		// index empty.
		if (trackData == null){
			Debug.LogError("No track data set!");
			return;
		}

		for (int i=0; i < trackData.sheets.Count; i++){
			TrackImporter.TrackSheet trackSheet = trackData.sheets[i];
			for (int o=0; o < trackSheet.list.Count; o++){
				TrackImporter.Track track = trackSheet.list[o];
				TrackTierGroup tierGroup = null;
				// Tier groups and race-type lists are created the first time their tier or type
				// appears.
				if (tierDictionary.ContainsKey(track.Tier)){
					tierGroup = tierDictionary[track.Tier];
				} else {
					tierGroup = new TrackTierGroup();
					tierDictionary.Add(track.Tier, tierGroup);
				}

				TrackList racingList = null;
				if (tierGroup.raceTypes.ContainsKey(track.Type)){
					racingList = tierGroup.raceTypes[track.Type];
				} else {
					racingList = new TrackList();
					tierGroup.raceTypes.Add(track.Type, racingList);
				}
				racingList.list.Add(track);
				// Indexer assignment lets a later track with the same name replace the earlier one
				// here, while both stay in the tier lists.
				trackDictionary[track.Name_of_the_track] =  track;


				bool eventOrChallenge = false;
				bool isBigJump = false;
				// Type names must match exactly, and any other type is grouped but not counted.
				if (track.Type == "League"){
					eventOrChallenge = true;
				} else if (track.Type == "Ladder"){
					eventOrChallenge = true;
				} else if (track.Type == "Challenge"){
					eventOrChallenge = true;
				} else if (track.Type == "BigJump"){
					eventOrChallenge = true;
					isBigJump = true;
				}

				if(eventOrChallenge){		
					// Tiers other than these three are grouped but not counted. A Tier02 BigJump,
					// for example, adds one to both m_EventsTier02 and m_BigJumpsTier02.
					if (track.Tier == "Tier01"){
						m_EventsTier01++;								
						if(isBigJump)
							m_BigJumpsTier01++;
					} else if (track.Tier == "Tier02"){
						m_EventsTier02++;								
						if(isBigJump)
							m_BigJumpsTier02++;
					} else if (track.Tier == "Tier03"){
						m_EventsTier03++;								
						if(isBigJump)
							m_BigJumpsTier03++;
					} 
				}
			}
		}
	}

	// Use this for initialization
	void Start () {
		InitializeData();		
	}
}
