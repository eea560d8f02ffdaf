/*
 * Fills one row of race results. A matching friend supplies the short name and avatar; otherwise
 * the row shows the user id and a bot icon. It then adds the time or a crashed label. While shown,
 * the row keeps the avatar marked as used and follows image updates through a callback that it
 * removes on disable.
 */
using UnityEngine;

public class RaceResultUIElement : MonoBehaviour {

	public UILabel UILabelName;
	public UILabel UILabelTime;
	public UILabel UILabelPosition;

	public UITexture UITexture;

    public FBFriend friend;
    
    
    public static string localizationTermCrashed = "General/loc_crashed_text";
    public void Set(string userid, string iconname, string time, Color c, bool crashed)
	{
		gameObject.SetActive(true);

        // facbeook avatar setup
        friend = Singleton<FBFriends>.Instance.FindFriendData(userid);

        if(friend != null)
        {
            // Registered so that OnUpdateImage refreshes the texture when the friend's image
            // changes; OnDisable removes it.
            friend.imageResource.resourceUsers.Add(OnUpdateImage);
            
            UILabelName.text = friend.shortname;
            UITexture.mainTexture = friend.imageResource.texImage;
        }
        else
        {
            UILabelName.text = userid;
            UITexture.mainTexture = Singleton<GameManager>.Instance.GetBotIcon(iconname);
        }


        if(crashed){
            UILabelTime.text = MonsterUtility.Localize(localizationTermCrashed);
        }else{
	        UILabelTime.text = time;
        }
		UILabelPosition.color = c;
	}

	public void OnDisable()
	{
        
        if(friend!=null)
            friend.imageResource.resourceUsers.Remove(OnUpdateImage);
    }
	

	public void Update()
	{
        // The image is marked as used only while the texture is visible.
        if(friend != null && UITexture.isVisible)
        {
            friend.imageResource.MarkAsUsed(false);
        }
	}

    public void OnUpdateImage()
    {
        // The texture is cleared first, so a missing image leaves it empty rather than stale.
        UITexture.mainTexture = null;
        if(friend!=null&& friend.imageResource.texImage!=null)
            UITexture.mainTexture = friend.imageResource.texImage;
    }

    public void Hide()
    {
        gameObject.SetActive(false);
    }
	
	
}
