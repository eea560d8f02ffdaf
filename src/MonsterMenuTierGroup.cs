/*
 * Shows one tier of race buttons, found in trackData.tierDictionary by this GameObject's name.
 * Activate hides the whole group when the tier is unknown. Otherwise, for each button it checks
 * whether the profile has unlocked that race type and walks the type's tracks in order to count
 * finished ones. From that it sets the button's progress bar, completion mark and visibility.
 */
using UnityEngine;
using System.Collections.Generic;

public class MonsterMenuTierGroup : MonoBehaviour {
	
	[HideInInspector]
	public MonsterMenuTrackData.TrackTierGroup tierGroup;
	
	public List<MonsterMenuRaceSelectButton> buttons;
	
	/// <summary>
	/// Taken from the GameObject name on the first Initialize and kept afterwards, even if the
	/// object is later renamed.
	/// </summary>
	private string tierName = string.Empty;
	
	/// <summary>
	/// Returns the first button whose type matches, or null.
	/// </summary>
	public MonsterMenuRaceSelectButton GetButton(string type){
		for(int q=0; q<buttons.Count; q++) {
			if( buttons[q].type == type){
				return buttons[q];
			}
		}
		return null;
	}
	
	public void Activate() {
		gameObject.SetActive(true);
		Initialize();
		
		if( Singleton<GameManager>.Instance.trackData.tierDictionary.ContainsKey(tierName) ) {
			tierGroup = Singleton<GameManager>.Instance.trackData.tierDictionary[tierName];
		} else {
			tierGroup = null;
		}
		
		if(tierGroup == null) {
			Deactivate();
			return;
		}
		
		for(int q=0; q<buttons.Count; q++) {
			bool activateButton = false;
			MonsterMenuRaceSelectButton b = buttons[q];
			
			// Arrows are only hidden here; nothing in this method shows them.
			if(b.arrow) { 
				b.arrow.Deactivate();
			}
			
			if( tierGroup.raceTypes.ContainsKey(b.type) ) {
				MonsterMenuTrackData.TrackList l = tierGroup.raceTypes[b.type];
				if(Singleton<MonsterProfileManager>.Instance.activeProfile.isTrackTypeUnlocked(l)){
					activateButton = true;
					
					//update track completion bar!
                    List<TrackImporter.Track> trackList = tierGroup.raceTypes[b.type].list;
                    int totalTrackCount = trackList.Count;
                    int completedTrackCount = 0;
                    bool grindable = false;
                    for (int i = 0; i < trackList.Count; ++i) {
                        grindable = trackList[i].Grindable;

                        bool trackIsDone = Singleton<MonsterProfileManager>.Instance.activeProfile.isTrackWon(trackList[i].Name_of_the_track);
                        // A track with a special requirement counts as done once it has been
                        // played, even if it was not won.
                        if (!trackIsDone && trackList[i].Requirement_Special != null && trackList[i].Requirement_Special.Length > 0)
                        {
                            trackIsDone = Singleton<MonsterProfileManager>.Instance.activeProfile.gameProgression.wasTrackPlayed(trackList[i].Name_of_the_track);
                        }

                        // The first unfinished track ends the walk. Progress is the share of
                        // tracks done before it, so 2 of 5 gives 0.4. The button is shown only if
                        // that track is unlocked.
                        if (!trackIsDone) {
							buttons[q].SetProgress(((float)completedTrackCount/(float)totalTrackCount));
							bool trackIsUnlocked = Singleton<MonsterProfileManager>.Instance.activeProfile.isTrackUnlocked(trackList[i]);
							if(trackIsUnlocked) {
								activateButton = true;
							} else {
								activateButton = false;
							}
                            break;
                        } else {
							++completedTrackCount;
						}
                    }
					// When all tracks are done, the bar is full and the completed mark shows
					// unless the last track is grindable. An empty track list also ends up here
					// with 0 == 0 and is marked completed.
					if(completedTrackCount == totalTrackCount) {
						buttons[q].SetProgress(1.0f);
						if(!grindable) {
							buttons[q].SetCompleted(true);
						} else {
							buttons[q].SetCompleted(false);
						}
					} else {
						buttons[q].SetCompleted(false);
					}
				}else {
					activateButton = false;
				}
			} else {
				activateButton = false;
			}

			if(activateButton) {
				buttons[q].Activate();
			} else {
				buttons[q].Deactivate();
			}
		}
	}
	
	public void Deactivate() {
		gameObject.SetActive(false);
	}
	
	private void Initialize() {
		if(tierName.Length == 0) {
			tierName = gameObject.name;
		}
	}
	
	private void Start() {
	}
	
	private void Update() {
	}
}
