/*
 * One reused row of the profile leaderboard. Init fills the rank, the name and the value, shown
 * either as a race time with three decimals or as the raw number. It also registers for the
 * friend's image so the picture appears once it loads.
 */
using UnityEngine;
using System.Collections.Generic;

public class ProfileLeaderboardEntry : MonoBehaviour
{
	public UILabel	labelName;
	public UILabel	labelValue;
	public UILabel	labelNumber;
	
	public UITexture	texImage;
	
	public LeaderboardEntry		ldEntry;
	public FBFriend				friend;

	public void Init(int pos,FBFriend _friend,LeaderboardEntry _lentry,bool _valueastime)
	{
		if (friend != null)
		{
			// Drops the callback on the previously shown friend before hooking the new one.
			friend.imageResource.resourceUsers.Remove(new FBFriendImageResource.ResourceChangedCallback(OnUpdateImage));
		}
		friend		= _friend;
		friend.imageResource.resourceUsers.Add(new FBFriendImageResource.ResourceChangedCallback(OnUpdateImage));
		
		ldEntry 	= _lentry;
		labelNumber.text 	= pos.ToString();
		if (_valueastime) {
			labelValue.text		= RaceManager.Instance.GetTimeFromLeaderboardValue(ldEntry.value).ToString("F3");
		}
		else
		{
			labelValue.text = ldEntry.value.ToString();
		}
		labelName.text		= friend.shortname;
		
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
		// Marks the image resource as used every frame while the texture is visible.
		if (friend != null && texImage.isVisible)
		{
			friend.imageResource.MarkAsUsed(false);
		}
	}	
}
