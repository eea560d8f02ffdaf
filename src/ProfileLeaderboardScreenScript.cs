/*
 * Shows a leaderboard chosen by the caller. Prepare sets the board ID, the title and the value
 * format and hides old rows; enabling the screen then requests up to 100 entries. The reply fills
 * an NGUI wrap whose negative realIndex values map to entries, hides rows for players who are not
 * in the friends list, and scrolls toward the player's own row. Disabling the screen cancels a
 * pending request, and the screen closes when the service reports the player account invalid.
 */
using UnityEngine;
using System.Collections.Generic;

public class ProfileLeaderboardScreenScript : Singleton<ProfileLeaderboardScreenScript> {
	// UI
	public OpenClose					openClose;
	public UIScrollView scrollView;
	public UIWrapContent wrap;
	public UILabel						labelTitle;
	public UICenterOnChild				centerChild;

	private LeaderboardData		leaderboardData	= null;
	private string				friendlyID;
	private List<ProfileLeaderboardEntry>	entries				= new List<ProfileLeaderboardEntry>();
	public bool					valueAsTime		= false;
  /// <summary>
  /// Pending request handle; 0 means none.
  /// </summary>
  private int         activeRequest   = 0;

  public void TELRONEXStateChange()
  {
    if (!TELRONEXManager.Instance.IsValid(TELRONEXManager.ValidationAttributes.PlayerAccount))
    {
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
			wrap.onInitializeItem = OnWrapInitializeItem;

			ProfileLeaderboardEntry[] list = wrap.gameObject.GetComponentsInChildren<ProfileLeaderboardEntry>();
			foreach (ProfileLeaderboardEntry e in list)
			{
				entries.Add(e);
			}		
		}

    TELRONEXManager.m_StateChangeCallbacks.Add(TELRONEXStateChange);
	}
  
	void OnWrapInitializeItem(GameObject go, int wrapIndex, int realIndex)
	{
		ProfileLeaderboardEntry		entry		= go.GetComponent<ProfileLeaderboardEntry>();
		// realIndex runs from 0 down to minIndex, so realIndex -2 shows entry 2 as rank 3; rows
		// outside the data are hidden.
		int									index		= -realIndex;
		if (leaderboardData != null && index < leaderboardData.data.Count && index >= 0)
		{
			LeaderboardEntry ldEntry	= leaderboardData.data[index];
			
			FBFriend friend				= FBFriends.Instance.FindFriendData(ldEntry.facebookID);
			if (friend != null)
			{
				entry.Init(index + 1,friend,ldEntry,valueAsTime);
				entry.gameObject.SetActive(true);				
			}
			else
			{
				entry.gameObject.SetActive(false);
			}
		}
		else
		{
			entry.gameObject.SetActive(false);
		}
	}
	
	/// <summary>
	/// Call this before enabling the screen, since OnEnable requests whatever board friendlyID
	/// holds.
	/// </summary>
	public void Prepare(string _friendlyid,string _loctitle,bool valueastime)
	{
		valueAsTime = valueastime;
		labelTitle.text	= MonsterUtility.Localize(_loctitle);
		leaderboardData = null;
		for (int i=0;i<entries.Count;i++)
		{
			ProfileLeaderboardEntry entry		= entries[i];
			entry.gameObject.SetActive(false);
		}
		
		friendlyID = _friendlyid;
	}
	
	public void OnEnable()
	{
		Populate(friendlyID);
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
    // The request is finished, so the handle is cleared and OnDisable will not try to remove it.
    activeRequest   = 0;
    if (erval == TELRONEXServerError.Value.OK && RaceLeaderboard.Instance.leaderboardData.TryGetValue(friendlyID,out leaderboardData)) {
			
			// populate wrap content.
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
			// Scrolls only when the player is past index 5, aiming two rows above them: at index 8
			// the panel moves by 6 item heights.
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
		friendlyID = friendlyid;
		activeRequest = RaceLeaderboard.Instance.GetLeaderboardData(friendlyid,100,new TELRONEXManager.RequestCallback(GetLeaderboardDataCallback));
	}

}
