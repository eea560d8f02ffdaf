/*
 * Drives one reused row of the friend-challenge leaderboard. Whenever the wrap reuses the row, the
 * owning screen calls Init with a rank, a friend and a leaderboard entry. Init fills the labels,
 * hooks the friend's image resource so the picture refreshes when it loads, and mirrors whether
 * the entry is in the screen's selectedEntries list. A click changes that shared list, which holds
 * at most two entries, then asks the screen to lay out the list again so the rows re-read the
 * selection.
 */
using UnityEngine;
using System.Collections.Generic;

public class FriendChallengeLeaderboardEntry : MonoBehaviour
{
	public UILabel	labelName;
	public UILabel	labelValue;
	public UILabel	labelNumber;
	
	public UITexture	texImage;
	
	public LeaderboardEntry		ldEntry;
	public FBFriend				friend;
	
	public FriendChallengeLeaderboardScreenScript	parentScreen;
	
	public GameObject	selectedUI;
	public GameObject	unselectedUI;
	
	private bool		selected			= false;
	
	
	public void Start()
	{
		Deselect();
	}
	
	
	public void Init(int pos,FBFriend _friend,LeaderboardEntry _lentry,FriendChallengeLeaderboardScreenScript parent)
	{
		if (friend != null)
		{
			// The row is reused for other friends, so the callback on the previous friend is
			// removed before registering on the new one; a new delegate for the same method and
			// target compares equal, so Remove finds it.
			friend.imageResource.resourceUsers.Remove(new FBFriendImageResource.ResourceChangedCallback(OnUpdateImage));
		}
		friend		= _friend;
		friend.imageResource.resourceUsers.Add(new FBFriendImageResource.ResourceChangedCallback(OnUpdateImage));		
		
		ldEntry 	= _lentry;
		labelNumber.text	= pos.ToString();
		// The stored leaderboard value is converted to a time and shown with three decimals.
		labelValue.text		= RaceManager.Instance.GetTimeFromLeaderboardValue(ldEntry.value).ToString("F3");
		labelName.text		= friend.shortname;	
		
		parentScreen = parent;
		
		// selected?
		if (parentScreen.selectedEntries.Contains(ldEntry))
		{
			Select();
		}
		else
		{
			Deselect();
		}
		
		// Shows any texture already loaded; later loads arrive through the registered callback.
		OnUpdateImage();
	}
	
	public void OnUpdateImage()
	{
		texImage.mainTexture = null;
		if (friend != null && friend.imageResource.texImage != null )
		{
			texImage.mainTexture = friend.imageResource.texImage;
		}		
	}
	
	public void OnDestroy()
	{
		// Remove delegates
		if (friend != null)
		{
			friend.imageResource.resourceUsers.Remove(new FBFriendImageResource.ResourceChangedCallback(OnUpdateImage));
		}
	}	
	
	public void Update()
	{
		if (friend != null && texImage.isVisible)
		{
			// Reports the image resource as in use every frame while the picture is visible.
			friend.imageResource.MarkAsUsed(false);
		}
	}


	public void OnClickMe()
	{
		// clicked!
		if (selected)
		{
			Deselect();
			if (parentScreen != null) {
				// Deselecting updates this row at once and drops its entry from the shared list.
				parentScreen.selectedEntries.Remove(ldEntry);
			}
		}
		else
		{
			if (parentScreen != null)
			{
				// Keeps the selection at two by dropping the oldest entries first: with [A,B]
				// selected, clicking C leaves [B,C].
				while (parentScreen.selectedEntries.Count >= 2)
				{
					parentScreen.selectedEntries.RemoveAt(0);
				}
			
				// select now
				parentScreen.selectedEntries.Add(ldEntry);
				// The select branch never calls Select here; resetting and re-wrapping the list
				// initializes the rows again, and Init reads selectedEntries and applies Select or
				// Deselect.
				parentScreen.scrollView.ResetPosition();
				parentScreen.wrap.ResetChildPositions();
      			parentScreen.wrap.WrapContent();
			}
		}
	}
	
	public void Select()
	{
		selected = true;
		unselectedUI.gameObject.SetActive(false);
		selectedUI.gameObject.SetActive(true);		
	}
	
	public void Deselect()
	{
		selected = false;
		unselectedUI.gameObject.SetActive(true);		
		selectedUI.gameObject.SetActive(false);		
	}
}
