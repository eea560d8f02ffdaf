/*
 * Shows the friend leaderboard for the player's last played tier and lets the player pick up to
 * two rivals to race. Enabling the screen clears the old state and requests the board. The reply
 * stores the data, sizes the NGUI wrap and scrolls toward the player's own row, while
 * OnWrapInitializeItem maps each reused row to an entry. Play fetches score data for each selected
 * rival and counts the replies in busyCount behind a busy screen; once all have answered, it loads
 * their payloads into race playback and starts the tier's first Friend track. The screen closes
 * when the service reports the Facebook account invalid.
 */
using UnityEngine;
using System.Collections.Generic;

public class FriendChallengeLeaderboardScreenScript : Singleton<FriendChallengeLeaderboardScreenScript>
{
	public FriendChallengeLeaderboardEntry			templateFriend;
	
	// UI
	public OpenClose						openClose;
	public UIScrollView						scrollView;
	public UIWrapContent					wrap;
	public UILabel							labelNoEntries;	
	
    [HideInInspector]
    private int                 activeRequest       = 0;
	
	private string				friendlyID;
	private LeaderboardData		leaderboardData		= null;
	private List<FriendChallengeLeaderboardEntry>	entries				= new List<FriendChallengeLeaderboardEntry>();
	/// <summary>
	/// Shared with the rows, which add and remove entries; their click handler caps it at two.
	/// </summary>
	public List<LeaderboardEntry> selectedEntries		= new List<LeaderboardEntry>();

	/// <summary>
	/// Number of score replies still awaited after Play; the race starts when it reaches zero.
	/// </summary>
	public int busyCount = 0;

  	public void TELRONEXStateChange()
  	{
    	if (!TELRONEXManager.Instance.IsValid(TELRONEXManager.ValidationAttributes.FacebookAccount)) {
      		if (openClose.gameObject.activeSelf) {
        		openClose.Close();
      		}
    	}
  	}
	
	// Life cycle
	public override void Awake()
	{
		base.Awake();

		if (wrap != null)
		{
			wrap.onInitializeItem	= OnWrapInitializeItem;

			FriendChallengeLeaderboardEntry[] list = wrap.gameObject.GetComponentsInChildren<FriendChallengeLeaderboardEntry>();
			foreach (FriendChallengeLeaderboardEntry e in list)
			{
				entries.Add(e);
			}
		}

    	// The screen closes itself when a service state change leaves the Facebook account
    	// invalid.
    	TELRONEXManager.m_StateChangeCallbacks.Add(TELRONEXStateChange);
	}

	void OnWrapInitializeItem(GameObject go, int wrapIndex, int realIndex)
	{
		FriendChallengeLeaderboardEntry		entry		= go.GetComponent<FriendChallengeLeaderboardEntry>();
		// realIndex counts down from 0 toward minIndex, so negating it gives the data index:
		// realIndex -3 shows entry 3 with rank 4.
		int									index		= -realIndex;
		if (leaderboardData != null) {
			if (index < leaderboardData.data.Count && index >= 0)
			{
				LeaderboardEntry ldEntry	= leaderboardData.data[index];
				
				FBFriend friend				= FBFriends.Instance.FindFriendData(ldEntry.facebookID);
				// Entries whose Facebook ID is not among the loaded friends are hidden rather than
				// shown.
				if (friend != null)
				{
					entry.Init(index + 1,friend,ldEntry,this);
					entry.gameObject.SetActive(true);				
				}
				else
				{
					entry.gameObject.SetActive(false);
				}
			}
		}
	}

	public void OnEnable()
	{
		for (int i=0;i<entries.Count;i++)
		{
			FriendChallengeLeaderboardEntry entry		= entries[i];
			entry.gameObject.SetActive(false);
		}
		if (labelNoEntries != null) {
			labelNoEntries.gameObject.SetActive(false);
		}		

		leaderboardData = null;

		// Selections do not carry over when the screen is reopened.
		selectedEntries.Clear();

		for (int i=0;i<entries.Count;i++)
		{
			FriendChallengeLeaderboardEntry entry		= entries[i];
			entry.gameObject.SetActive(false);
		}		
		
	
		// The board ID is the last played tier followed by "Friend".
		string friendlyid = MonsterProfileManager.Instance.activeProfile.gameProgression.lastPlayedTier + "Friend";
		Populate(friendlyid);	
	}
	
	
	public void OnDisable()
	{
        if (activeRequest != 0)
        {
            TELRONEXManager.Instance.RemoveRequest(activeRequest);
            activeRequest = 0;
        }		
	}
	

    public void GetLeaderboardDataCallback(TELRONEXManager.RequestWrapper rw, TELRONEXServerError.Value erval)
    {
        // On success, TryGetValue has also filled leaderboardData with the cached board for
        // friendlyID.
        if (erval == TELRONEXServerError.Value.OK && RaceLeaderboard.Instance.leaderboardData.TryGetValue(friendlyID,out leaderboardData)) {
			if (labelNoEntries != null) {
				labelNoEntries.gameObject.SetActive(leaderboardData.data.Count <= 0);
			}

			// With 10 entries minIndex is -9, so realIndex runs from 0 to -9 and covers entries 0
			// to 9.
			wrap.minIndex = -(leaderboardData.data.Count - 1);
      		wrap.SortBasedOnScrollMovement();
      		scrollView.ResetPosition();
      		wrap.ResetChildPositions();
      		wrap.WrapContent();		
			
			// center on player's position.
			int mypos = -1;
			if (FB.IsLoggedIn == true) {
				for (int i = 0; i < leaderboardData.data.Count; ++i) {
					LeaderboardEntry entry = leaderboardData.data[i];
					if (entry.facebookID == FB.UserId) {
						mypos = i;
					}
				}
			}
			// The view scrolls only when the player's row is past index 5, and it aims two rows
			// above that row: at index 12 the panel springs by 10 item heights.
			if (mypos > 5) {
				mypos -= 2;
			} else {
				mypos = -1;
			}
			if (mypos > -1) {
				Vector3 position = scrollView.transform.position;
				position += new Vector3(0, wrap.itemSize * mypos);
				SpringPanel.Begin(scrollView.gameObject, position, 2.0f);
			}

        }
    }	
	
	public void Populate(string friendlyid)
	{
		// Cancels any request still pending before a new one is issued.
		OnDisable();
		friendlyID = friendlyid;
		// Asks for up to 100 entries.
		activeRequest = RaceLeaderboard.Instance.GetLeaderboardData(friendlyid,100,new TELRONEXManager.RequestCallback(GetLeaderboardDataCallback));
	}

	public void Play()
	{
		busyCount = selectedEntries.Count;
		// With nothing selected the race starts at once; otherwise one score request goes out per
		// rival, and the race waits for all the replies.
		if (busyCount == 0) {
			PlayReally();
		} else {
			for(int i = 0; i < selectedEntries.Count; ++i) {
				LeaderboardEntry entry		= selectedEntries[i];

				string friendlyid = MonsterProfileManager.Instance.activeProfile.gameProgression.lastPlayedTier.ToString() + "Friend";
    			// ResetPlay later reads each entry's payload and skips any that are still null.
    			RaceLeaderboard.Instance.GetUserLeaderboardScore(friendlyid, entry.telronexID, OnRequestLeaderboardPayload);
			}
			GameManager.Instance.simpleBusyScreen.Open();
		}
	}

	public void OnRequestLeaderboardPayload(TELRONEXManager.RequestWrapper rw, TELRONEXServerError.Value erval)
	{
		// Failed replies count down like successful ones, so an error does not hold up the race.
		--busyCount;
		if (busyCount <= 0) {
			GameManager.Instance.simpleBusyScreen.Close();
			PlayReally();
		}
	}

	private void PlayReally()
	{
		MonsterMenuTrackData.TrackTierGroup group = null;
		// Looks up the track group for the last played tier and takes the first track of its
		// Friend race type.
		GameManager.Instance.trackData.tierDictionary.TryGetValue(MonsterProfileManager.Instance.activeProfile.gameProgression.lastPlayedTier,out group);
		MonsterMenuTrackData.TrackList list = null;
		group.raceTypes.TryGetValue("Friend",out list);
		// just race on the first course
		GameManager.Instance.SetSelectedTrack(list.list[0]);
		
		// safety
		ResetPlay();
		GameManager.Instance.StartTrack(true);
	}
	
	public void ResetPlay()
	{
		// Turns recording on, clears old playback, then adds every selected rival that has a
		// payload, keyed by Facebook ID; playback is enabled only if at least one payload was
		// added.
		RaceRecorder.Instance.enableRecording = true;
		RacePlayback.Instance.ClearPlaybackData();
		
		for(int i = 0; i < selectedEntries.Count; ++i) {
		
			LeaderboardEntry entry		= selectedEntries[i];
			if (entry.payload != null) {
				RacePlayback.Instance.AddPlaybackData(entry.facebookID,entry.payload);
				RacePlayback.Instance.enablePlayback = true;
       		}
		}
	}


}
