using System;
using System.Collections.Generic;
using System.Linq;
using Facebook.MiniJSON;
using UnityEngine;

/// <summary>
/// Holds the signed-in player's profile and a map of friends keyed by Facebook id, and drives a
/// download queue for profile pictures with at most one picture loading at a time.
/// </summary>
public class FBFriends : Singleton<FBFriends>
{
    /// <summary>
    /// Replaced with a fresh instance on logout, so anything holding the old reference keeps stale
    /// data.
    /// </summary>
    private FBFriend      me      = new FBFriend();
    public  Dictionary<string,FBFriend> friends = new Dictionary<string,FBFriend>();
    /// <summary>
    /// Non-null exactly while a picture download is in flight; this is what keeps downloads one at
    /// a time.
    /// </summary>
    private WWW      getpic;
    /// <summary>
    /// Counts pictures currently holding a texture; raised when a download finishes and lowered
    /// when PurgeCache drops one.
    /// </summary>
    private int      loadedImages;
    public  bool     busy;

    /// <summary>
    /// Determines how long the image resources are cached.
    /// </summary>
    [Serializable]
    public class FBFriendImageCacheSettings
    {
        /// <summary>
        /// How many images will be cached (can be exceeded if a profile picture was shown for just a short time)
        /// </summary>
        public int    maxCachedImages    = 32;
        
        /// <summary>
        /// How many seconds a image must be shown at least to get to the wantToLoad state
        /// </summary>
        public float  minimumVisibleTime = 1;
        
        /// <summary>
        /// How many seconds an image store in needed state can stay unused before being put back
        /// </summary>
        public float  unusedTimeout      = 3;
    }
    /// <summary>
    /// Awake raises maxCachedImages from the system memory size, so the inspector value is only the
    /// base.
    /// </summary>
    public FBFriendImageCacheSettings cacheSettings   = new FBFriendImageCacheSettings();
    public List<FBFriendImageResource> activeImageResources = new List<FBFriendImageResource>();

    static DateTime m_UpdateTime = DateTime.MinValue;

    /// <summary>
    /// Registers the logout hook and sizes the image cache once per instance.
    /// </summary>
    public override void Awake()
    {
        base.Awake();

        // Hook into login state change
        TELRONEXManager.m_StateChangeCallbacks.Add(TELRONEXStateChange);
        
        // extend cache size by 8 per 256 MB system memory available
        cacheSettings.maxCachedImages += SystemInfo.systemMemorySize/256*8;
    }
 
    /// <summary>
    /// Callback when login state changes.
    /// </summary>
    void TELRONEXStateChange()
    {
        // Reset cache when logged out
        if (!FB.IsLoggedIn) 
        {
            me = new FBFriend();
            friends.Clear();
            // PurgeCache returns early while loadedImages is below maxCachedImages, so a logout
            // with a small cache keeps its textures.
            PurgeCache();
        }
    }

    /// <summary>
    /// Find FB profile data for a given ID
    /// </summary>
    /// <param name="fbid"></param>
    /// <returns></returns>
    public FBFriend FindFriendData(string fbid)
    {
        // Return own data
        if (fbid == me.id)
        {
            return me;
        }

        // Retrieve friend's data if found
        FBFriend find = null;
        if (friends.TryGetValue(fbid, out find))
        {
            return find;
        }

        return null;
    }

    /// <summary>
    /// Try getting FB profile
    /// </summary>
    /// <param name="force">Request new data</param>
    public void GetMyFaceBookData(bool force)
    {
        // Update profile picture and name every 7 hours
        if ((DateTime.Now - m_UpdateTime).TotalHours > 7)
        {
            m_UpdateTime = DateTime.Now;
            force = true;
        }

        if (force) 
        {
            // Cleared in OnRequestFriends, or when either request fails; FBLogin.Validate waits on
            // it.
            busy = true;
            Debug.Log ("[FB] Getting FB data");
            FB.API("me?fields=picture.width(130).height(130),name", Facebook.HttpMethod.GET, OnGetMyFaceBookData);
        }
    }

    /// <summary>
    /// Callback for own profile data
    /// </summary>
    /// <param name="result"></param>
    void OnGetMyFaceBookData(FBResult result)
    {
        if(!string.IsNullOrEmpty(result.Error))
        {
            Debug.LogError(result.Error);
            busy = false;
            return;
        }

        // Cleared before the friend request is sent, so during that request FindFriendData only
        // finds the player.
        friends.Clear();

        // Assumes a JSON object body; a null dict here would throw on the first TryGetValue.
        var dict = Json.Deserialize(result.Text) as Dictionary<string,object>;
        me.friendType = FBFriend.FriendType.Me;
    
        // Profile name
        object name;
        if (dict.TryGetValue("name", out name)) 
        {
            me.name    = name as string;
            me.BuildShortName();
        }
        
        // FB id
        object fbid;
        if (dict.TryGetValue("id", out fbid)) 
        {
            me.id   = fbid as string;
        }
    
        // Profile picture
        object picture;
        if (dict.TryGetValue("picture", out picture)) 
        {
            var picDict = picture as Dictionary<string, object>;
            object pictureData;
            if (picDict.TryGetValue("data", out pictureData)) 
            {
                var urlDict  = pictureData as Dictionary<string, object>;
                object urlImage;
                if (urlDict.TryGetValue("url", out urlImage)) 
                {
                    // Only the URL is stored; the picture is fetched later through the
                    // Needed/WantToLoad states in UpdateImageResource.
                    me.imageResource.urlImage = urlImage.ToString();
                }
            }
        }

        Debug.Log ("[FB] FB Data received");

        // The friend list is requested only after the player's own data arrives, so friends are
        // always reloaded together with the profile.
        RequestFriends();
    }

    /// <summary>
    /// Request friends
    /// </summary>
    void RequestFriends ()
    {
        Debug.Log ("[FB] Getting FB friends");
        // Get friends name, id and profile picture
        FB.API("me?fields=friends%7Bname,picture.width(130).height(130)%7D,invitable_friends", Facebook.HttpMethod.GET, OnRequestFriends);
    }

    /// <summary>
    /// Friend list response
    /// </summary>
    /// <param name="result"></param>
    void OnRequestFriends(FBResult result) 
    {
        if (!string.IsNullOrEmpty (result.Error)) 
        {
            Debug.LogError (result.Error);
            busy = false;
            return;
        }

        var dict = Json.Deserialize (result.Text) as Dictionary<string,
            object>;
        if ( dict == null )
        {
            busy = false;
            return;
        }

        // This local hides the friends field; lookups inside OnRequest still use the field.
        object friends;
        if ( dict.TryGetValue("friends", out friends) ) 
        {
            var obj1     = friends as Dictionary<string,object>;
            object data;
            if (obj1.TryGetValue("data", out data))
            {
                var list = data as List<object>;
                OnRequest(list, false);
            }
        }
        
        // Game friends are added first, so a person who appears in both lists keeps the GameFriend
        // type.
        if (dict.TryGetValue("invitable_friends", out friends))
        {
            var obj2     = friends as Dictionary<string,object>;
            object data;
            if (obj2.TryGetValue("data", out data))
            {
                var list = data as List<object>;
                OnRequest(list, true);
            }
        }
        
        busy = false;
    }
    
    /// <summary>
    /// Add friends from list
    /// </summary>
    /// <param name="data">List</param>
    /// <param name="inviteOnly">Non-players</param>
    void OnRequest(List<object> data, bool inviteOnly) 
    {
        if (data != null)
        {
            Debug.Log("[FB] Got " + data.Count + " friends");
            for (int i = 0; i < data.Count; i++) 
            {
                var obj = data[i] as Dictionary<string, object>;

                // Skip if no valid friend
                if (obj == null ) 
                {
                    continue;
                }

                string fbid = null;
                string name = null;
                object tempObj;
                if ( obj.TryGetValue("id", out tempObj) ) 
                {
                    fbid  = tempObj as string;
                }
                    
                if ( obj.TryGetValue("name", out tempObj))
                {
                    name  = tempObj as string;
                }
                    
                // Only add if not in list already
                FBFriend findFriend = null;
                // Dictionary lookups throw on a null key, so an entry without a string "id" stops
                // the whole loop here.
                if ( friends.TryGetValue(fbid, out findFriend) ) 
                {
                    continue;
                }

                FBFriend friend = new FBFriend();
                if (inviteOnly) 
                {
                    friend.friendType = FBFriend.FriendType.InviteOnlyFriend;
                }
                else 
                {
                    friend.friendType = FBFriend.FriendType.GameFriend;
                }
                    
                // Id
                friend.id = fbid;
                    
                // Name
                friend.name = name;
                friend.BuildShortName();

                // Picture URL
                object picture;
                if (obj.TryGetValue("picture", out picture)) 
                {
                    var picDict = picture as Dictionary<string, object>;
                    object pictureData;
                    if (picDict.TryGetValue("data", out pictureData)) 
                    {
                        var urlDict  = pictureData as Dictionary<string, object>;
                        object urlImage;
                        if (urlDict.TryGetValue("url", out urlImage)) 
                        {
                            friend.imageResource.urlImage = urlImage.ToString();
                        }
                    }
                }
                    
                // Add to local data
                friends.Add(friend.id, friend);
            }
        }
    }
    
#region Image caching

    /// <summary>
    /// Throws out unwanted pictures
    /// </summary>
    public void PurgeCache()
    {
        // should we clean up?
        if (loadedImages < cacheSettings.maxCachedImages)
        {
            return;
        }

        // determine how long each image has been unused
        List<FBFriendImageResource> resList = activeImageResources.OrderBy(o=>o.lastUsedTime).ToList();
        // get the last quarter unused or *all* pics if there are fewer than max cached pics
        int removenum = Mathf.Min(cacheSettings.maxCachedImages/4, resList.Count);
        
        // put the unwanted pics back into their wishlist
        for (int i=0; i<removenum; i++)
        {
            FBFriendImageResource imageResource = resList[i];
            // Decrements only for a picked resource that held a texture.
            if (imageResource.texImage != null)
            {
                --loadedImages;
            }
            if (imageResource.state == FBFriendImageResource.State.Loading)
            {
                getpic = null;
            }
            imageResource.texImage = null;
            // Listeners are told before the state changes, so they see texImage already null.
            imageResource.StateChanged();
            imageResource.state = FBFriendImageResource.State.Unwanted;
        }
    }

    /// <summary>
    /// Acts as a state machine to put demanded textures into the download queue 
    /// </summary>
    public void Update()
    {
        // iterate all users
        for (int i = 0; i < activeImageResources.Count; ++i)
        {
            UpdateImageResource(activeImageResources[i]);
        }
    }

    /// <summary>
    /// State machine for changed texture states
    /// </summary>
    /// <param name="res"></param>
    public void UpdateImageResource(FBFriendImageResource res)
    {
        switch (res.state)
        {
            case FBFriendImageResource.State.Unwanted:
            {
                // nothing here
            	break;
            }
            case FBFriendImageResource.State.Needed:
            {
                // was it unused for too long?
                if (Time.time - res.lastUsedTime > cacheSettings.unusedTimeout)
                {
                    // yes, unwant it again
                    res.state = FBFriendImageResource.State.Unwanted;
                }
                else
                {
                    // no, now see if it stayed for long enough so we can download it
                    if (res.lastUsedTime - res.firstShownTime > cacheSettings.minimumVisibleTime)
                    {
                        res.state = FBFriendImageResource.State.WantToLoad;
                    }
                }
                break;
            }
            case FBFriendImageResource.State.WantToLoad:
            {
                // was it unused for too long?
                if (Time.time - res.lastUsedTime > cacheSettings.unusedTimeout)
                {
                    // yes, unwant it again
                    res.state = FBFriendImageResource.State.Unwanted;
                }
                else
                {
                    // otherwise enqueue the download 
                    if (getpic == null)
                    {
                        // Clear cache (may need to redownload if the texture resource is gone)
                        PurgeCache();
                        getpic = new WWW(res.urlImage);
                        res.state = FBFriendImageResource.State.Loading;
                    }
                }
                break;
            }
            case FBFriendImageResource.State.Loading:
            {
                // are we done loading?
                if (getpic.isDone)
                {
                    res.state = FBFriendImageResource.State.Loaded;
                    // A failed download still finishes with isDone set, so it is counted as loaded
                    // too.
                    res.texImage = getpic.texture;
                    getpic = null;
                    ++loadedImages;
                    res.StateChanged();
                }
            	break;
            }
            case FBFriendImageResource.State.Loaded:
            {
                // do nothing
        	    break;
            }
        }
    }
#endregion

}
