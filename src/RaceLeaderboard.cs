/*
 * Keeps a local cache of server leaderboards and their scores, fetched over REST through the
 * request manager singleton. Start waits until the player account is valid, then loads the
 * leaderboard list into two dictionaries, keyed by friendly name and by server id. The public Get
 * methods resolve a friendly name, queue a request and return its id. The matching On callbacks
 * parse the JSON reply, find the leaderboard by the id the server sends back, and fill its
 * entries. Score uploads first validate the Facebook account and are not sent if that fails.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Collections;
using Boomlagoon.JSON;

/// <summary>
/// One score row. value stays -1 until a reply sets it, and friendlyID and facebookID stay null
/// when the reply lacks those fields.
/// </summary>
public class LeaderboardEntry
{
    public string friendlyID;
    public string telronexID;   
    public string facebookID;
    public long value = -1;
    public JSONObject payload;
}

/// <summary>
/// Holds a leaderboard's two ids, the friends' rows in data, and the local player's row in myEntry.
/// myEntry is allocated up front so the callbacks can fill it without a null check.
/// </summary>
public class LeaderboardData
{
    public string fullID;
    public string friendlyName;
    public List<LeaderboardEntry> data = new List<LeaderboardEntry>();
    public LeaderboardEntry myEntry = new LeaderboardEntry();
    

    /// <summary>
    /// Matches on the server id (telronexID), not on the display name. Returns null when the id is
    /// absent.
    /// </summary>
    public LeaderboardEntry FindEntry(string fullid)
    {
        for(int i=0; i<data.Count; i++)
        {
            LeaderboardEntry e = data[i];
            if(e.telronexID == fullid)
                return e;
        }

        return null;
    }
}

public class RaceLeaderboard : Singleton<RaceLeaderboard>
{
    public ProfileLeaderboardScreenScript profileLeaderboardScreen;

    /// <summary>
    /// Keyed by friendly name; every public request method resolves its friendlyid argument here.
    /// </summary>
    public Dictionary<string, LeaderboardData> leaderboardData;
    /// <summary>
    /// Keyed by server id. The callbacks use this map because replies name the leaderboard only by
    /// that id.
    /// </summary>
    Dictionary<string, LeaderboardData> leaderboardDataID;

    /// <summary>
    /// Set while the list request is in flight; a TriggerGetLeaderboardList call during that time
    /// exits without sending.
    /// </summary>
    bool busyGetList = false;

    /// <summary>
    /// Both maps exist from construction, so lookups before the list arrives find nothing instead
    /// of failing.
    /// </summary>
    public RaceLeaderboard()
    {
        leaderboardData = new Dictionary<string, LeaderboardData>();
        leaderboardDataID = new Dictionary<string, LeaderboardData>();
    }

    public IEnumerator TriggerGetLeaderboardList()
    {
        // Polls once a second until the player account is valid; no request is sent before then.
        while(!Singleton<TELRONEXManager>.Instance.IsValid(TELRONEXManager.ValidationAttributes.PlayerAccount))
            yield return new WaitForSeconds(1);

        if(busyGetList)
            yield break;

        GetLeaderboardList();

        // Lets a caller yield on this coroutine until the reply has been handled.
        while(busyGetList)
            yield return new WaitForEndOfFrame();
    }

    void Start()
    {
        StartCoroutine(TriggerGetLeaderboardList());
    }

    public void GetLeaderboardList()
    {
        busyGetList = true;

        Debug.Log("[TELRONEX-LB] GetLeaderboardList");
        TELRONEXManager.RequestArguments ra = new TELRONEXManager.RequestArguments();

        ra.address = Singleton<TELRONEXManager>.Instance.m_TELRONEXServerURL + "/rest/api/leaderboards";
        // Only the internal callback is registered; completion is visible only through
        // busyGetList.
        ra.callbacks.Add(OnGetLeaderboardList);

        ra.headers["telronex-access-token"] = Singleton<TELRONEXManager>.Instance.m_TELRONEXCookie.m_AccessToken;

        // RunRequest is started by name on the manager, so the request coroutine runs on that
        // object.
        Singleton<TELRONEXManager>.Instance.StartCoroutine("RunRequest", ra);
    }

    void OnGetLeaderboardList(TELRONEXManager.RequestWrapper rw, TELRONEXServerError.Value erval)
    {
        // On an error the old cache is kept and only the busy flag is cleared.
        if(erval == TELRONEXServerError.Value.OK)
        {
            Debug.Log("[TELRONEX-LB] leaderboard list received");
            JSONArray jsonArrayList = JSONArray.Parse(rw.www.text);
            // Both maps are cleared before refilling, so leaderboards missing from the new reply
            // disappear. A duplicate friendlyId or id within one reply makes Dictionary.Add throw.
            leaderboardData.Clear();
            leaderboardDataID.Clear();

            foreach(JSONValue val in jsonArrayList)
            {
                JSONObject theData = val.Obj;
                LeaderboardData lb = new LeaderboardData();
                lb.fullID = theData.GetString("id");
                lb.friendlyName = theData.GetString("friendlyId");
                leaderboardData.Add(lb.friendlyName, lb);
                leaderboardDataID.Add(lb.fullID, lb);
            }
        }

        busyGetList = false;
    }

    // GET /rest/api/leaderboards/{id}/scores
    public int GetLeaderboardData(string friendlyid, int count, TELRONEXManager.RequestCallback rcb)
    {
        Debug.Log("[TELRONEX-LB] GetLeaderboardData");

        // Returns 0 when the friendly name is not cached, as before the list has loaded. Otherwise
        // it returns the id from GetRequestID.
        LeaderboardData ld = null;
        leaderboardData.TryGetValue(friendlyid, out ld);
        if(ld == null)
        {
            Debug.LogError("leaderboard data with id "+friendlyid+" not found");
            return 0;
        }

        TELRONEXManager.RequestArguments ra = new TELRONEXManager.RequestArguments();

        // Asks for count rows, limited to friends, without the per-score data field.
        ra.address = Singleton<TELRONEXManager>.Instance.m_TELRONEXServerURL + "/rest/api/leaderboards/" +ld.fullID+ "/scores"+"?count="+count+"&friendsOnly=true&showData=false";

        ra.callbacks.Add(OnGetLeaderboardData);
        ra.callbacks.Add(rcb);

        ra.headers["telronex-access-token"] = Singleton<TELRONEXManager>.Instance.m_TELRONEXCookie.m_AccessToken;

        ra.repeatIfFail = true;
        ra.checkForTimeout = true;
        ra.requestID = Singleton<TELRONEXManager>.Instance.GetRequestID();

        Singleton<TELRONEXManager>.Instance.StartCoroutine("RunRequest", ra);
        return ra.requestID;
    }

    void OnGetLeaderboardData(TELRONEXManager.RequestWrapper rw, TELRONEXServerError.Value erval)
    {
        if(erval == TELRONEXServerError.Value.OK)
        {
            Debug.Log("[TELRONEX-LB] leaderboard data received");

            JSONObject jsonData = JSONObject.Parse(rw.www.text);
            if(jsonData == null)
            {
                Debug.LogError("[TELRONEX-LB] no json data received!");
                return;
            }

            JSONValue ldid = jsonData.GetValue("leaderboardId");
            if(ldid == null)
            {
                Debug.LogError("[TELRONEX-LB] no leaderboard id received!");
                return;
            }

            LeaderboardData ld = null;
            leaderboardDataID.TryGetValue(ldid.Str, out ld);
            
            if(ld == null)
            {
                Debug.LogError("[TELRONEX-LB] leaderboard not found");
                return;
            }

            // Rows are cleared before the scores array is checked, so a reply without scores
            // leaves this leaderboard empty.
            ld.data.Clear();

            JSONArray scoreElemsArray = jsonData.GetArray("scores");
            if(scoreElemsArray == null)
            {
                Debug.LogError("[TELRONEX-LB] no scores data received!");
                return;
            }

            int count = 0;
            foreach(JSONValue scoreElemVal in scoreElemsArray)
            {
                JSONObject scoreJson = scoreElemVal.Obj;
                LeaderboardEntry le = new LeaderboardEntry();
                
                // The player object and its id are read without checks. displayName and facebookId
                // are copied only when present.
                JSONObject scorePlayer = scoreJson.GetObject("player");
                if(scorePlayer.ContainsKey("displayName"))
                {
                    le.friendlyID = scorePlayer.GetValue("displayName").Str;
                }

                if(scorePlayer.ContainsKey("facebookId"))
                {
                    le.facebookID = scorePlayer.GetValue("facebookId").Str;
                }

                le.telronexID = scorePlayer.GetValue("id").Str;
                // JSON numbers arrive as double and are truncated to long; for example, 1234.0
                // becomes 1234.
                le.value = (long)scoreJson.GetValue("value").Number;
                JSONValue payloadVal = scoreJson.GetValue("data");
                if(payloadVal != null)
                    le.payload = payloadVal.Obj;

                ld.data.Add(le);
                ++count;
            }

            Debug.Log("[TELRONEX-LB] Got " + count + " entries.");

            // Each successful friends fetch chains a request for the player's own global score,
            // with no caller callback.
            GetMyLeaderboardScore(ld.friendlyName, null);
        }
    }

    // GET /rest/api/leaderboards/{id}/scores/global/me
    public int GetMyLeaderboardScore(string friendlyid, TELRONEXManager.RequestCallback rcb)
    {
        Debug.Log("[TELRONEX-LB] GetMyLeaderboardScore");

        LeaderboardData ld = null;
        leaderboardData.TryGetValue(friendlyid, out ld);
        if(ld == null)
        {
            Debug.LogError("leaderboard data with id "+friendlyid+" not found");
            return 0;
        }

        TELRONEXManager.RequestArguments ra = new TELRONEXManager.RequestArguments();

        ra.address = Singleton<TELRONEXManager>.Instance.m_TELRONEXServerURL + "/rest/api/leaderboards/" +ld.fullID+ "/scores/global/me";
        ra.headers["telronex-access-token"] = Singleton<TELRONEXManager>.Instance.m_TELRONEXCookie.m_AccessToken;

        ra.callbacks.Add(OnGetMyLeaderboardScore);
        ra.callbacks.Add(rcb);

        ra.repeatIfFail = true;
        ra.checkForTimeout = true;
        ra.requestID = Singleton<TELRONEXManager>.Instance.GetRequestID();

        Singleton<TELRONEXManager>.Instance.StartCoroutine("RunRequest", ra);
        return ra.requestID;
    }

    void OnGetMyLeaderboardScore(TELRONEXManager.RequestWrapper rw, TELRONEXServerError.Value erval)
    {      
        if(erval == TELRONEXServerError.Value.OK)
        {
            Debug.Log("[TELRONEX-LB] OnGetMyLeaderboardScore");
            // An empty body is ignored, leaving myEntry as it was.
            if(String.IsNullOrEmpty(rw.www.text))
            {
                return;
            }

            Debug.Log("[TELRONEX-LB] my leaderboard data received");
            JSONObject jsonData = JSONObject.Parse(rw.www.text);
            
            LeaderboardData ld = null;
            // The leaderboard is found from the reply's id, not from the name the request used.
            string theId = jsonData.GetString("leaderboardId");
            if(ld == null)
            {
                leaderboardDataID.TryGetValue(theId, out ld);
                if(ld == null)
                {
                    Debug.LogError("leaderboard not found");
                    return;
                }
            }
            
            JSONObject scorePlayer = jsonData.GetObject("player");
            ld.myEntry.friendlyID = scorePlayer.ContainsKey("displayName") ? scorePlayer.GetValue("displayName").Str : null;
            // As in the friends list, displayName and facebookId are optional; the response
            // must carry id.
            ld.myEntry.facebookID = scorePlayer.ContainsKey("facebookId") ? scorePlayer.GetValue("facebookId").Str : null;
            ld.myEntry.telronexID = scorePlayer.GetValue("id").Str;

            ld.myEntry.value = (long)jsonData.GetValue("value").Number;

            JSONValue payloadVal = jsonData.GetValue("data");
            if(payloadVal != null)
               ld.myEntry.payload = payloadVal.Obj;  
        }
    }
    
    // GET /rest/api/leaderboards/{id}/scores/global/{userid}
    public int GetUserLeaderboardScore(string friendlyid, string playerid, TELRONEXManager.RequestCallback rcb)
    {
        Debug.Log("[TELRONEX-LB] GetUserLeaderboardScore");
        
        LeaderboardData ld = null;
        leaderboardData.TryGetValue(friendlyid, out ld);
        if(ld == null)
        {
            Debug.LogError("leaderboard data with id "+friendlyid+" not found");
            return 0;
        }
        
        TELRONEXManager.RequestArguments ra = new TELRONEXManager.RequestArguments();
        
        ra.address = Singleton<TELRONEXManager>.Instance.m_TELRONEXServerURL + "/rest/api/leaderboards/" +ld.fullID+ "/scores/global/" + playerid;
        ra.headers["telronex-access-token"] = Singleton<TELRONEXManager>.Instance.m_TELRONEXCookie.m_AccessToken;
        
        ra.callbacks.Add(OnGetUserLeaderboardScore);
        ra.callbacks.Add(rcb);
        
        ra.repeatIfFail = true;
        ra.checkForTimeout = true;
        ra.requestID = Singleton<TELRONEXManager>.Instance.GetRequestID();
        
        Singleton<TELRONEXManager>.Instance.StartCoroutine("RunRequest", ra);
        return ra.requestID;
    }
    
    void OnGetUserLeaderboardScore(TELRONEXManager.RequestWrapper rw, TELRONEXServerError.Value erval)
    {
        if(erval == TELRONEXServerError.Value.OK)
        {
            Debug.Log("[TELRONEX-LB] OnGetUserLeaderboardScore");
            if(String.IsNullOrEmpty(rw.www.text))
            {
                return;
            }
            
            JSONObject jsonData = JSONObject.Parse(rw.www.text);
            LeaderboardData ld = null;
            string theId = jsonData.GetString("leaderboardId");

            leaderboardDataID.TryGetValue(theId, out ld);
            if(ld == null)
            {
                Debug.LogError("leaderboard not found");
                return;
            }

            JSONObject scorePlayer = jsonData.GetObject("player");
            string theTelronexId = scorePlayer.GetValue("id").Str;
            // Matches on server id, so a user already in the friends rows is updated in place;
            // otherwise a new row is appended to data.
            LeaderboardEntry le = ld.FindEntry(theTelronexId);
            if(le == null)
            {
                le = new LeaderboardEntry();
                le.friendlyID = scorePlayer.ContainsKey("displayName") ? scorePlayer.GetValue("displayName").Str : null;
                le.facebookID = scorePlayer.ContainsKey("facebookId") ? scorePlayer.GetValue("facebookId").Str : null;
                le.telronexID = scorePlayer.GetValue("id").Str;
                ld.data.Add(le);
            }
            
            le.value = (long)jsonData.GetValue("value").Number;

            JSONValue payloadVal = jsonData.GetValue("data");
            // Unlike the other parsers, a missing data field clears any payload left from an
            // earlier reply.
            if(payloadVal != null)
               le.payload = payloadVal.Obj;  
            else le.payload = null;     
        }
    }
    
    // POST /rest/api/leaderboards/{id}/scores 
    public void UploadScore(string friendlyid, long value, JSONObject payload, TELRONEXManager.RequestCallback rc = null)
    {
        // Returns at once; the upload runs as a coroutine on this object.
        StartCoroutine(DoUploadScore(friendlyid, value, payload, rc));
    }

    IEnumerator DoUploadScore(string friendlyid, long value, JSONObject payload, TELRONEXManager.RequestCallback rc)
    {
        // Waits for the manager's account validation to finish. If the account is still not valid
        // afterwards, the score is not sent and rc is never called.
        yield return Singleton<TELRONEXManager>.Instance.StartCoroutine(Singleton<TELRONEXManager>.Instance.Validate(TELRONEXManager.ValidationAttributes.FacebookAccount, false, true, false, "DoUploadScore"));

        if(Singleton<TELRONEXManager>.Instance.IsValid(TELRONEXManager.ValidationAttributes.FacebookAccount))
        {
            _UploadScore(friendlyid, value, payload, rc);
        }
    }

    void _UploadScore(string friendlyid, long value, JSONObject payload, TELRONEXManager.RequestCallback rc)
    {
        Debug.Log("[TELRONEX-LB] UploadScore: "+friendlyid+" value: "+value);
        
        LeaderboardData ld = null;
        leaderboardData.TryGetValue(friendlyid, out ld);
        if(ld == null)
        {
            Debug.LogError("leaderboard data with id "+friendlyid+" not found");
            return;
        }

        TELRONEXManager.RequestArguments ra = new TELRONEXManager.RequestArguments();

        ra.address = Singleton<TELRONEXManager>.Instance.m_TELRONEXServerURL + "/rest/api/leaderboards/" +ld.fullID+ "/scores";
        ra.callbacks.Add(OnUploadScore);

        // rc is optional here, so null is kept out of the callback list.
        if(rc != null)
            ra.callbacks.Add(rc);
        
        ra.headers["telronex-access-token"] = Singleton<TELRONEXManager>.Instance.m_TELRONEXCookie.m_AccessToken;
        ra.headers["Content-Type"] = "application/json";

        ra.repeatIfFail = true;
        ra.checkForTimeout = true;
        
        JSONObject jsonData = new JSONObject();
        // The long is sent as a JSON double, and payload goes in the data field that the score
        // parsers read back.
        jsonData.Add("value", (double)value);
        jsonData.Add("data", payload);

        ra.payload = jsonData;

        Singleton<TELRONEXManager>.Instance.StartCoroutine("RunRequest", ra);
    }

    /// <summary>
    /// Only logs the outcome; the cached rows are not updated after an upload.
    /// </summary>
    void OnUploadScore(TELRONEXManager.RequestWrapper rw, TELRONEXServerError.Value erval)
    {
        if(erval == TELRONEXServerError.Value.OK)
        {
            Debug.Log("[TELRONEX-LB] score uploaded");
        }
        else
        {
            Debug.LogError("[TELRONEX-LB] score upload failed");
        }
    }
}
