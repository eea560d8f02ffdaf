/*
 * Loads the player's pending Facebook app requests and shows them as letters in a wrapped scroll
 * list. OnRequestMessages validates each request with isValidMsg and maps its message text to an
 * FBMessage.Type. It merges requests of the same type, sender and data through AddMessage, and
 * deletes invalid or unrecognised ones on the server. OnWrapInitializeItem turns each scroll row
 * into the matching letter. Clicking a letter selects it and shows Accept or Show, whose handlers
 * call the letter's Execute; the letter finishes with OnExecuteEnd, which reloads the list. Login
 * state changes only set a flag, which Update handles by closing the box.
 */
using UnityEngine;
using System.Collections.Generic;
using Facebook.MiniJSON;
using Boomlagoon.JSON;
using System;

public class FBLetterBox : Singleton<FBLetterBox> {

    public UIScrollView scrollView;
    public UIWrapContent wrap;
    public OpenClose openClose;
    public GameObject ButtonAccept;
    public GameObject ButtonShow;

	[HideInInspector]
	public FBLetter selectedLetter = null;
 
    /// <summary>
    /// One inbox row. msgIDs holds the id of every request merged into it, and FBLetter shows their
    /// count as the row's number.
    /// </summary>
    public class FBMessage
    {
        public enum Type
        {
            Ask,
            Package,
            ChallengeRequest,
            ChallengeResult
        }
        public Type type;
        public List<string> msgIDs = new List<string>();
        public string fromID;
        public string fromName;
        public string msgData;
        public string version;
    }

    /// <summary>
    /// Rebuilt on each successful load; the row with realIndex -n shows the entry at index n.
    /// </summary>
    private List<FBMessage> messageList = new List<FBMessage>();
    /// <summary>
    /// Collected once in Awake from the wrap's children; OnEnable hides all of them before each
    /// reload.
    /// </summary>
    private List<FBLetterWrapper> entries = new List<FBLetterWrapper>();

    /// <summary>
    /// Sent as the request limit, so each load reads at most this many raw requests; merging can
    /// leave fewer rows.
    /// </summary>
    public int numMaxMessages = 20;

    public override void Awake()
    {
        base.Awake();

        if (wrap != null)
        {
            wrap.onInitializeItem = OnWrapInitializeItem;

            FBLetterWrapper[] wrappers = wrap.gameObject.GetComponentsInChildren<FBLetterWrapper>();
            foreach(FBLetterWrapper wrapper in wrappers)
            {
                entries.Add(wrapper);
            }
        }
        
        if (ButtonAccept != null)
            ButtonAccept.gameObject.SetActive(false);
        
        if (ButtonShow != null)
            ButtonShow.gameObject.SetActive(false);
        
        TELRONEXManager.m_StateChangeCallbacks.Add(TELRONEXChangeCallback);
    }

    private void TELRONEXChangeCallback()
    {
        // Only flagged here; the account check and the close happen in the next Update.
        m_UpdateClose = true;
    }

    void Update()
    {
        if (m_UpdateClose)
        {
            m_UpdateClose = false;
            // Close the letter box when the Facebook account is no longer valid
            if (gameObject.activeSelf && !TELRONEXManager.Instance.IsValid ( TELRONEXManager.ValidationAttributes.FacebookAccount)) 
            {
                openClose.Close();
            }
        }
    }

    /// <summary>
    /// Merges on equal type, fromID, fromName and msgData. A new entry is added only when none
    /// matched, so at most one entry can ever match. Example: two FuelRequest requests with ids a
    /// and b from the same sender with identical data give one entry with msgIDs [a, b].
    /// </summary>
    public void AddMessage(FBMessage.Type t, string msgid, string fromid, string fromname, string msgdata)
    {
        // Search if already have a message of the same type from the same person (different ids)
        bool found = false;
        for (int i = 0; i < messageList.Count; i++)
        {
            var m = messageList[i];
            if (m.type == t && m.fromID == fromid && m.fromName == fromname && m.msgData == msgdata )
            {
                // Found the one of the same type/person
                found = true;
                m.msgIDs.Add (msgid); // Accumulate (we can accept both messages as one "Send fuel back for fuel request 1+2" )
            }
        }
        
        // None existing? add message
        if (!found)
        {
            FBMessage newmsg = new FBMessage();
            newmsg.msgIDs.Add (msgid);
            newmsg.fromID = fromid;
            newmsg.fromName = fromname;
            newmsg.msgData = msgdata; // internal info for smart operators
            newmsg.type    = t;
            messageList.Add (newmsg);
        }
    }

    private bool m_UpdateClose = false;

    public void EnableShow()
    {
        ButtonAccept.gameObject.SetActive(false);
        ButtonShow.gameObject.SetActive(true);
    }
    public void EnableAccept()
    {
        ButtonAccept.gameObject.SetActive(true);
        ButtonShow.gameObject.SetActive(false);
    }
    public void SelectLetter(FBLetter letter)
    {
        if (selectedLetter != null)
        {
            selectedLetter.UnSelect();
        }
        selectedLetter = letter;
        selectedLetter.Select();
    }

    public void RequestMessages()
    {
		// Cleared because the rows are rebuilt from the new list. The busy screen opened next is
		// closed on each of the three return paths of OnRequestMessages.
		selectedLetter = null;
        GameManager.Instance.simpleBusyScreen.Open();
        FB.API("me/apprequests?fields=id,from,object,data,message&limit=" + numMaxMessages.ToString(), Facebook.HttpMethod.GET, OnRequestMessages);
    }

    /// <summary>
    /// A request is valid when it has id, message, data and from, and its data parses as a JSON
    /// object whose version rounds to FBLetter.MessageVersion. Example: with MessageVersion 0, a
    /// version of 0.4 rounds to 0 and passes, while 1 fails. FBNewMessagesIndicator counts requests
    /// with the same rule.
    /// </summary>
    public static bool isValidMsg(Dictionary<string, object> message)
    {
        if (!message.ContainsKey("id"))
        {
            return false;
        }
        string id = message["id"].ToString();

        if (message.ContainsKey("message") && message.ContainsKey("data") && message.ContainsKey("from"))
        {
            string msgdata = message["data"].ToString();
            JSONObject jsonObject = JSONObject.Parse(msgdata);
            if (jsonObject != null)
            {
                JSONValue versionValue = jsonObject.GetValue("version");
                if (versionValue != null)
                {
                    int version = Mathf.RoundToInt((float)versionValue.Number);
                    if (version == FBLetter.MessageVersion)
                    {
                        return true;
                    }
                }
            }
        }

        return false;
    }

    public void OnRequestMessages(FBResult result)
    {
        if (!string.IsNullOrEmpty(result.Error))
        {
            Debug.LogError(result.Error);
            GameManager.Instance.simpleBusyScreen.Close();
            return;
        }

        Dictionary<string, object> dict = Json.Deserialize(result.Text) as Dictionary<string, object>;
        object data;
        List<object> list;
        dict.TryGetValue("data", out data);
        if (data == null)
        {
            Debug.LogError("data is null");
            GameManager.Instance.simpleBusyScreen.Close();
            return;
        }
        // Cleared only after the response proved usable, so a failed request keeps the previous
        // list.
        messageList.Clear();

        // Counts accepted raw requests, not rows: two merged requests add 2 here but produce one
        // row.
        int count = 0;
        list = (List<object>)data;
        for (int i = 0; i < list.Count; i++)
        {
            bool erase = false;
            Dictionary<string, object> message = (Dictionary<string, object>)list[i];
            string mid = message["id"].ToString();

            bool valid = isValidMsg(message);

            if (valid)
            {
		        string msg = message["message"].ToString();
                string msgdata = message["data"].ToString();
			    Dictionary<string,object> from  = message["from"] as Dictionary<string,object>;
			    string     fromID           = from["id"].ToString();
			    string     fromName         = from["name"].ToString();
                Dictionary<string, object> obj = null;
                
                object objectData;
                if (message.TryGetValue("object", out objectData))
                {
                    obj = objectData as Dictionary<string,object>;
                }

                // A FuelRequest or ChallengeRequest whose object id differs from the expected
                // GameManager object is only logged. It is neither listed nor deleted, because
                // erase stays false.
                if (msg == "FuelRequest" && obj != null )
                {
                    string oid = obj["id"].ToString();
                    if (oid != GameManager.Instance.FacebookObjectGas)
                    {
                        Debug.LogError("Object ids don't match with message header!");
                    }
                    else
                    {
                        AddMessage(FBMessage.Type.Ask, mid, fromID, fromName, msgdata);
                        ++count;
                    }
                }
                else if (msg == "FuelConfirm" )
                {
                    AddMessage(FBMessage.Type.Package, mid, fromID, fromName, msgdata);
                    ++count;
                }
                else if (msg == "ChallengeRequest" && obj != null)
                {
                    string oid = obj["id"].ToString();
                    if (oid != GameManager.Instance.FacebookObjectChallenge)
                    {
                        Debug.LogError("Object ids don't match with message header!");
                    }
                    else
                    {
                        AddMessage(FBMessage.Type.ChallengeRequest, mid, fromID, fromName, msgdata);
                        ++count;
                    }
                }
                else if (msg == "ChallengeResult" )
                {
                    AddMessage(FBMessage.Type.ChallengeResult, mid, fromID, fromName, msgdata);
                    ++count;
                }
                else
                {
                    // A valid request with an unrecognised message text is deleted as well.
                    erase = true;
                }
            }
            else
            {
                erase = true;
            }
            
            if (erase)
            {
                // Each deletion is a separate Graph API DELETE call. DeleteFlood only logs
                // failures, and the list is not reloaded afterwards.
                FB.API("/" + mid, Facebook.HttpMethod.DELETE, DeleteFlood);
            }
        }
        
        // Rows count downward from realIndex 0, so minIndex is the negative of the last list
        // index. Example: three entries give minIndex -2, and rows 0, -1 and -2 show entries 0, 1
        // and 2.
        wrap.minIndex = -(messageList.Count - 1);
        wrap.SortBasedOnScrollMovement();
        scrollView.ResetPosition();
        wrap.ResetChildPositions();
        wrap.WrapContent();

        GameManager.Instance.simpleBusyScreen.Close();
        // Passes the count of accepted requests, so the indicator matches what the open box read.
        FBNewMessagesIndicator.Instance.SetMessageNumber(count);
    }
    
    void DeleteFlood(FBResult result)
    {
        if (!string.IsNullOrEmpty(result.Error))
        {
            Debug.Log(result.Error);
        }
    }

    void OnWrapInitializeItem(GameObject go,int wrapIndex, int realIndex)
    {
        FBLetterWrapper wrapper = go.GetComponent<FBLetterWrapper>();
        wrapper.DisableAll();
        // Negating realIndex gives the list index; rows outside the list stay fully hidden by the
        // DisableAll above.
        int index = -realIndex;
        if (index < messageList.Count && index >= 0)
        {
            FBMessage msg = messageList[index];

            switch (msg.type)
            {
            case FBMessage.Type.Ask:
                    wrapper.ask.Init(msg);
                    wrapper.ask.gameObject.SetActive(true);
                    break;
                case FBMessage.Type.Package:
                    wrapper.package.Init(msg);
                    wrapper.package.gameObject.SetActive(true);
                    break;
                case FBMessage.Type.ChallengeRequest:
                    wrapper.challengeRequest.Init(msg);
                    wrapper.challengeRequest.gameObject.SetActive(true);
                    break;
                case FBMessage.Type.ChallengeResult:
                    wrapper.challengeResult.Init(msg);
                    wrapper.challengeResult.gameObject.SetActive(true);
                    break;
            }
        }
    }

    /// <summary>
    /// Runs each time the box opens: stale rows are hidden, then the list is reloaded.
    /// </summary>
    public void OnEnable ()
    {
        for(int i=0; i<entries.Count; ++i)
        {
            FBLetterWrapper wrapper = entries[i];
            wrapper.DisableAll();
        }
        
        RequestMessages();
    }

    void OnDisable()
    {
        if (selectedLetter != null)
        {
            selectedLetter.UnSelect();
            selectedLetter = null;
        }
    }

    /// <summary>
    /// FBPackage reaches OnExecuteEnd on both of its Execute paths, and OnExecuteEnd closes the
    /// busy screen opened here.
    /// </summary>
    public void OnAccept()
    {
        if (selectedLetter != null)
        {
            GameManager.Instance.simpleBusyScreen.Open();
            selectedLetter.UnSelect();
            selectedLetter.Execute();
            ButtonAccept.SetActive(false);
        }
    }

    public void OnShow()
    {
        if (selectedLetter != null)
        {
            GameManager.Instance.simpleBusyScreen.Open();
            selectedLetter.UnSelect();
            selectedLetter.Execute();
            ButtonShow.SetActive(false);
        }
    }

    public void OnExecuteEnd()
    {
        // Reloads so that requests the executed letter deleted leave the list; the reload is
        // asynchronous, and its response closes the busy screen that RequestMessages opens again.
        RequestMessages();
        GameManager.Instance.simpleBusyScreen.Close();
    }

}
