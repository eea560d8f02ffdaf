/*
 * Lets the player search and pick Facebook friends and send them a fuel request. Friends are
 * filtered by name into filteredList and shown two per row in an NGUI wrap of
 * FriendVignetteSelectorPair items, while uiSelectedFriends holds the picked friend IDs shared
 * with the tiles. RunAllSelected starts the send coroutine, guarded by busy so that only one send
 * runs at a time. Subclasses override ReallyRunAllSelected and Populate to change what is sent or
 * listed.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Boomlagoon.JSON;

public class SelectFriendsScreen : MonoBehaviour
{
	public UIWrapContent wrap;
	// UI
	public UILabel						labelSearchText;
	public UIInput						labelInput;
	
	public UIScrollView					scrollView;
	public OpenClose					openClose;	
	public UIPanel						panel;
	public UICenterOnChild				centerChild;
	/// <summary>
	/// True while the send coroutine runs; cleared when it finishes or when the screen is disabled.
	/// </summary>
	protected bool						busy		= false;
	
	// Logic data
	public List<string>					uiSelectedFriends		= new List<string>();
	public List<FriendVignetteSelectorPair>	uiItemPairs				= new List<FriendVignetteSelectorPair>();
	private List<FBFriend>				filteredList				= new List<FBFriend>();

  public void TELRONEXStateChange()
  {
    if (!TELRONEXManager.Instance.IsValid(TELRONEXManager.ValidationAttributes.FacebookAccount)) {
      if (openClose.gameObject.activeSelf) {
        openClose.Close();
      }
    }
  }

	// Allocation at the start of the scene
	public void Awake()
	{
		// Set up wrap
		if (wrap != null)
		{
			wrap.onInitializeItem	= OnWrapInitializeItem;
			
			Rebuild();
		}

    TELRONEXManager.m_StateChangeCallbacks.Add(TELRONEXStateChange);
	}

	private void OnDestroy()
	{
		TELRONEXManager.m_StateChangeCallbacks.Remove(TELRONEXStateChange);
	}
	
	public void Rebuild()
	{
		uiItemPairs.Clear();
		FriendVignetteSelectorPair[] list		= wrap.gameObject.GetComponentsInChildren<FriendVignetteSelectorPair>();
		
		for (int i=0;i<list.Length;i++)
		{
			FriendVignetteSelectorPair pair	= list[i];
			// Each pair object is renamed after its position among the wrap's children.
			pair.gameObject.name = (i).ToString();
			uiItemPairs.Add(pair);
		}
	}

	public void OnEnable()
	{
		for (int i=0;i<uiItemPairs.Count;i++)
		{
			FriendVignetteSelectorPair pair				= uiItemPairs[i];
			pair.left.gameObject.SetActive(false);
			pair.right.gameObject.SetActive(false);			
		}
		// Reopening the screen clears the search text and the selection, hides every tile and
		// rebuilds the filtered list.
		labelInput.value	= string.Empty;
		OnDeselectInput();
		
		uiSelectedFriends.Clear();
		UpdateFilter();
	
		busy = false;
		}
	
	private void OnDisable()
	{
		// Stopping by name matches the string-based StartCoroutine in RunAllSelected, which a name
		// lookup requires.
		StopCoroutine("ReallyRunAllSelected");
		busy = false;
	}
	
	// Input selection states
	public void OnSelectInput()
	{
		labelSearchText.gameObject.SetActive(false);		
	}
	
	public void OnDeselectInput()
	{
		labelSearchText.gameObject.SetActive(labelInput.value.Length == 0);		
	}

	public void OnWrapInitializeItem(GameObject go, int wrapIndex, int realIndex)
	{
		FriendVignetteSelectorPair	pair		= go.GetComponent<FriendVignetteSelectorPair>();
		// Two friends per row: realIndex 0 shows entries 0 and 1, and realIndex -3 shows entries 6
		// and 7; positive realIndex values are ignored.
		int							index		= -realIndex * 2;
		
		if (index < 0)
		{
			return;
		}
		
		FBFriend left			= index < filteredList.Count ? filteredList[index] : null;
		FBFriend right			= (index+1) < filteredList.Count ? filteredList[index+1] : null;
		
		if (left != null)
		{
			pair.left.gameObject.SetActive(true);
			pair.left.Init(left,this);
			// Selection is read from uiSelectedFriends with logicSelect false, so redrawing never
			// changes the list.
			if (uiSelectedFriends.Contains(left.id))
			{
				pair.left.Select(true,false);
			}
			else
			{
				pair.left.Select(false,false);
			}
		}
		else
		{
			pair.left.gameObject.SetActive(false);
		}
		
		if (right != null)
		{
			pair.right.gameObject.SetActive(true);
			pair.right.Init(right,this);
			if (uiSelectedFriends.Contains(right.id))
			{
				pair.right.Select(true,false);
			}
			else
			{
				pair.right.Select(false,false);
			}
		}
		else
		{
			pair.right.gameObject.SetActive(false);
		}		
	}
	
	
	public virtual void Populate()
	{
		// Get the filter
		filteredList.Clear();
		string filter = labelInput.value.ToLower();
		
		foreach (KeyValuePair<string,FBFriend> kvp in FBFriends.Instance.friends)
		{
			// make lowercase
			string name = kvp.Value.name.ToLower();

			// Case-insensitive substring match; an empty filter matches every friend.
			if (name.Contains(filter) == true)
			{
				filteredList.Add(kvp.Value);
			}
		}

		// Integer division sets the row bound: 5 friends give -((5+1)/2) = -3, and 4 friends give
		// -2.
		wrap.minIndex = -((filteredList.Count+1) / 2);
	}
	
	public void UpdateFilter()
	{
		Populate();
		// Re-sorting and resetting the wrap initializes its rows again from the new filteredList.
		wrap.SortBasedOnScrollMovement();
      	scrollView.ResetPosition();
      	wrap.ResetChildPositions();
      	wrap.WrapContent();
	}

	protected virtual IEnumerator ReallyRunAllSelected()
	{
		// Start coroutine to check internet connection.
       	yield return TELRONEXManager.Instance.StartCoroutine("TestInternetConnection", true);
       	if (TELRONEXManager.Instance.m_HasInternetConnection)
       	{
			if (uiSelectedFriends.Count!= 0) {
				JSONObject jsonData = new JSONObject();
				jsonData.Add("version",FBLetter.MessageVersion);

				FB.AppRequest("FuelRequest",
					Facebook.OGActionType.AskFor,
					GameManager.Instance.FacebookObjectGas,
					uiSelectedFriends.ToArray(),
					jsonData.ToString(),
					MonsterUtility.Localize("Facebook/loc_fuelreq_text"), askStuffCallback);

				// track it!
				MainAnalytics.Log("FuelRequestSent");
			}
			
			if (openClose != null) {
				openClose.Close();			
           	}
		}	
		busy = false;
	}
	
	public void RunAllSelected()
	{
		if (busy) {
			return;
		}
		busy = true;
		StartCoroutine("ReallyRunAllSelected");
	}
	
	// default callback...
	void askStuffCallback(FBResult result)
	{
		if (!string.IsNullOrEmpty(result.Error))
		{
			Debug.LogError(result.Error);
		}
	}
	
	/// <summary>
	/// Selects every friend, including those the current filter hides, then redraws the tiles.
	/// </summary>
	public void SelectAll()
	{
		uiSelectedFriends.Clear();
		
		foreach (KeyValuePair<string,FBFriend> kvp in FBFriends.Instance.friends)
		{
			uiSelectedFriends.Add(kvp.Key);
		}
		
		UpdateFilter();
	}
}
