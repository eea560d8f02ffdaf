/*
 * Holds the two friend tiles that share one row of the friend picker's wrap.
 */
using UnityEngine;

public class FriendVignetteSelectorPair : MonoBehaviour
{
	// Parent screen
	public SelectFriendsScreen parentScreen;
	
	public FriendVignetSelector left;
	public FriendVignetSelector right;
}
