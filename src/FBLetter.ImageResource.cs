/*
 * Tracks one friend's profile image and its loading state. Moving the state away from Unwanted
 * registers the resource in the FBFriends active list, and moving it back removes it. StateChanged
 * notifies every registered user callback.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class FBFriendImageResource {
	public string urlImage;
	public Texture2D texImage;
	public float lastUsedTime;
	public float firstShownTime;

	public enum State
	{
		Unwanted,
		Needed, 
		WantToLoad, 
		Loading,
		Loaded,
	};

	State _state = State.Unwanted;
	
	public State state {
		get { 
			return _state; 
		}
		
		set {
			
			// Only crossings of the Unwanted boundary touch the list, so changes between wanted
			// states never add the resource twice.
			if (_state == State.Unwanted && value != State.Unwanted)
			{
				Singleton<FBFriends>.Instance.activeImageResources.Add(this);
			}
			
			if (_state != State.Unwanted && value == State.Unwanted)
			{
				Singleton<FBFriends>.Instance.activeImageResources.Remove(this);
			}
			
			_state = value;
		}
	}

	public delegate void ResourceChangedCallback();
	public List<ResourceChangedCallback> resourceUsers = new List<ResourceChangedCallback>();

	public void MarkAsUsed(bool force)
	{
		lastUsedTime = Time.time;

        if (state != State.Unwanted)
            return;

		if (force)
		{
			state = State.WantToLoad;
		}
		else
		{
			state = State.Needed;
		}
		
		// firstShownTime is set only when leaving Unwanted, while lastUsedTime updates on every
		// call.
		firstShownTime = Time.time;
	}
	
	public void StateChanged()
	{
		foreach ( ResourceChangedCallback callback in resourceUsers)
		{
			callback();
		}
	}
}
