/*
 * Base view for one inbox row. Init stores an FBLetterBox.FBMessage, shows how many request ids it
 * merges, and looks up the sender in FBFriends. It then subscribes to that friend's image resource
 * so the picture refreshes when the resource changes, and lets a subclass fill its labels through
 * UserInit. Clicking selects the row in FBLetterBox and enables the Accept or Show button chosen
 * by buttonType. The box later calls Execute on the selected letter.
 */
using UnityEngine;
using System.Collections.Generic;
using Facebook.MiniJSON;

public abstract class FBLetter : MonoBehaviour
{
    public enum ButtonType
    {
        Accept,
        Show
    }
    public UITexture    profilePic;
    public UILabel      labelTitle;
    public UILabel      labelSubtitle;
    public UISprite     background;
    public UILabel      labelNumber;
    public GameObject   selectedUI;
    public GameObject   unselectedUI;
    public FBFriend     friend;
    public FBLetterBox.FBMessage  message;
    public ButtonType   buttonType;
    public void Start()
    {
        UnSelect();
    }
    
    // Associates the profile data to the texture
    public void OnUpdateImage()
    {
        // Cleared first so a row whose friend has no texture, or that has no friend at all, shows
        // no picture instead of an earlier one.
        profilePic.mainTexture = null;
        if (friend != null && friend.imageResource.texImage != null)
        {
            profilePic.mainTexture = friend.imageResource.texImage;
        }
    }
    
    // Mark the image resource as used (self garbage collection)
    public void Update()
    {
        // Reported every frame, but only while the picture is visible and a friend is linked, so
        // only rows on screen keep the friend's image resource marked as used.
        if (profilePic.isVisible && friend != null)
        {
            friend.imageResource.MarkAsUsed(false);
        }
    }
    
    // Unregister from the image resource
    public void OnDestroy()
    {
        if (friend != null)
        {
            friend.imageResource.resourceUsers.Remove(OnUpdateImage);
        }
    }

    public void Init(FBLetterBox.FBMessage msg)
    {
        message = msg;
        labelNumber.text = message.msgIDs.Count.ToString();
        LinkFBData();
        UserInit();
    }
    public virtual void UserInit()
    {
        
    }
    // Sets the current FB friend to the FB profile image
    public void LinkFBData()
    {
        friend = FBFriends.Instance.FindFriendData(message.fromID);
        if (friend != null)
        {
            friend.imageResource.resourceUsers.Add(OnUpdateImage);
        }
        OnUpdateImage();
    }

    /// <summary>
    /// FBLetterBox.isValidMsg compares this with the rounded version in each request's data, and
    /// OnRequestMessages deletes requests that have any other version.
    /// </summary>
    public static int MessageVersion = 0;

    // Selection handling
    public void Select()
    {
        selectedUI.gameObject.SetActive(true);
        unselectedUI.gameObject.SetActive(false);
    }
    public void UnSelect()
    {
        selectedUI.gameObject.SetActive(false);
        unselectedUI.gameObject.SetActive(true);
    }
    public virtual void OnClick()
    {
        FBLetterBox.Instance.SelectLetter(this);
        if (buttonType == ButtonType.Show)
            FBLetterBox.Instance.EnableShow();
        else if (buttonType == ButtonType.Accept)
            FBLetterBox.Instance.EnableAccept();
    }
    // Execute the appropriate shared object action
    public virtual void Execute()
    {
    }
}
