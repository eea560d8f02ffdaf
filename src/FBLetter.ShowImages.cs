/*
 * Holds a Facebook friend's identity, type and image resource, and derives a short display name.
 */
using Boomlagoon.JSON;
using System;
using UnityEngine;

public class FBFriend {
	public enum FriendType
	{
		Me,
		GameFriend,
		InviteOnlyFriend
	}
	
	public delegate void UpdateImageCallback();
	
	public FriendType friendType;
	public string name;
	public string shortname;
	public string id;

	public FBFriendImageResource imageResource = new FBFriendImageResource();

	/// <summary>
	/// Parts split on space, dot or hyphen are rejoined with spaces, keeping each part whose length
	/// plus the current length is under 16. For parts of 6, 6 and 7 characters: 6 is kept, then 12
	/// is kept (giving 13 with the space), then 20 is dropped.
	/// </summary>
	public void BuildShortName()
	{
		string [] nameParts = name.Split( new char[]{' ', '.', '-'} );

		shortname = String.Empty;

		switch (nameParts.Length)
		{
		case 0: case 1:
			shortname = name.Substring(0, Mathf.Min(16, name.Length));
			break;
		default:
			for (int i = 0; i < nameParts.Length; i++)
			{
				string part = nameParts[i];
				if (part.Length + shortname.Length < 16)
				{
					if (i > 0)
					{
						shortname += " ";
					}
					shortname += part;
				}
			}

			break;
		}
	}
}
