/*
 * One friend tile in the friend picker. Init binds the tile to a friend, splits the name into
 * first-name and last-name labels, and hooks the friend's image resource so the picture updates
 * when it loads. Select keeps the tile's sprites in step, and on request the parent screen's
 * uiSelectedFriends list too; a click toggles both.
 */
using UnityEngine;

public class FriendVignetSelector : MonoBehaviour
{
	// Logic data
	[HideInInspector]			public bool			selected		= false;
	[HideInInspector]			public FBFriend		friend		= null;
	
	// Bound UI
	public UILabel	firstName;
	public UILabel	lastName;
	public UITexture	profilePic;
	public UISprite	unselectedSprite;
	public UISprite	selectedSprite;
	
	// Parent
	public SelectFriendsScreen parentScreen;
	
	public void Init(FBFriend _friend, SelectFriendsScreen _parentScreen)
	{
		// Clean up friend
		if (friend != null)
		{
			// The tile is reused for other friends, so the old friend's callback is removed before
			// the new one is added.
			friend.imageResource.resourceUsers.Remove(new FBFriendImageResource.ResourceChangedCallback(OnUpdateImage));
		}
		
		// Reference screen
		parentScreen	= _parentScreen;
		
		// Set it
		friend		= _friend;
		friend.imageResource.resourceUsers.Add(new FBFriendImageResource.ResourceChangedCallback(OnUpdateImage));
		
		firstName.text	= string.Empty;
		lastName.text	= string.Empty;
		// Splits on single spaces: "A B C" gives first name A and last name "B C"; a name without
		// spaces fills only the first label.
		string[] parts = friend.name.Split(' ');
		if (parts.Length <= 1)
		{
			firstName.text = friend.name;
		}
		else if (parts.Length >= 2)
		{
			firstName.text = parts[0];
			lastName.text = parts[1];
			for(int i=2;i<parts.Length;i++)
			{
				lastName.text = lastName.text + " " + parts[i];
			}
		}
		
		OnUpdateImage();
		
		// Init sets only the visual state; the screen applies the real selection right after.
		Select(false,false);
	}
	
	public void OnDestroy()
	{
		// Remove delegates
		if (friend != null)
		{
			friend.imageResource.resourceUsers.Remove(new FBFriendImageResource.ResourceChangedCallback(OnUpdateImage));
		}
	}	
	
	public void OnUpdateImage()
	{
		profilePic.mainTexture = null;
		if (friend != null && friend.imageResource.texImage != null )
		{
			profilePic.mainTexture = friend.imageResource.texImage;
		}		
	}

	public void Update()
	{
		if (friend != null && profilePic.isVisible)
		{
			friend.imageResource.MarkAsUsed(false);
		}
	}
	
	/// <summary>
	/// logicSelect decides whether the shared list changes: clicks pass true, while the screen's
	/// redraw passes false, so redrawing never adds or removes IDs. A selected tile clicked with
	/// logicSelect has its ID removed first and added back only if doselect is true.
	/// </summary>
	public void Select(bool doselect,bool logicSelect)	
	{		
		// Deselect
		if (selected)
		{
			if (logicSelect)
			{
				parentScreen.uiSelectedFriends.Remove(friend.id);
			}
			selected = false;
		}
		
		selected 	= doselect;
		if (selected)
		{
			if (logicSelect)
			{
				parentScreen.uiSelectedFriends.Add(friend.id);			
			}
			selected = true;
		}
		
		// Set selected sprite
		unselectedSprite.gameObject.SetActive(!selected);
		selectedSprite.gameObject.SetActive(selected);
	}
	
	public void OnClick()
	{
		// Toggle selected
		Select(!selected,true);
	}
}
