/*
 * Rewards a one-time Facebook page like. While the object is enabled and not finished, Update
 * starts a check about every five seconds and first asks the TELRONEX storage object FBLiked5
 * whether the like is already recorded. On NotFound it shows the like button and queries the Graph
 * API for the page among the user's likes. If the page is there, it writes the record with a PUT
 * and grants 10 premium cash. busyCheckProcess allows only one check chain at a time, and
 * m_Finished stops polling once the record exists.
 */
using UnityEngine;
using System.Collections;

public class LikeUsOnFacebook : MonoBehaviour {

    /// <summary>
    /// Blocks a second click while the validation coroutine started by an earlier click is still
    /// running.
    /// </summary>
    private bool busyClick = false;

    private bool busyCheckProcess = false;

    public GameObject m_LikeUsButton;

    public UIGrid m_Grid;

    private string url = "https://www.facebook.com/YOUR_FACEBOOK_PAGE_ID";
    private string pageID = "YOUR_FACEBOOK_PAGE_ID";
    
    /// <summary>
    /// Seconds since the last check; setting it to 1000 makes the next Update start a check at
    /// once.
    /// </summary>
    private float m_UpdateTimer = 0;
    private bool m_Finished = false;

    private IEnumerator ReallyDoClick()
    {
        if (busyClick) yield break;
        busyClick = true;

        // Waits for account validation to finish before testing it, so the page opens only for a
        // valid Facebook account.
        yield return Singleton<TELRONEXManager>.Instance.StartCoroutine(Singleton<TELRONEXManager>.Instance.Validate(TELRONEXManager.ValidationAttributes.FacebookAccount, true, false, true, "ReallyDoClick"));

        if (Singleton<TELRONEXManager>.Instance.IsValid(TELRONEXManager.ValidationAttributes.FacebookAccount))
            Application.OpenURL(url);

        busyClick = false;
    }

    void Awake() {
        // Callbacks are added in Awake and removed in OnDestroy.
        TELRONEXManager.m_StateChangeCallbacks.Add(OnTELRONEXStateChange);

        m_Finished = false;
    }

    void OnDestroy() {
        TELRONEXManager.m_StateChangeCallbacks.Remove(OnTELRONEXStateChange);
    }

    void OnEnable() {
        EnableButton(false);
        m_UpdateTimer = 1000;
    }

    void OnTELRONEXStateChange()
    {
        // Losing the account shows the button again and clears m_Finished, so checks resume after
        // a later login; a valid account forces an immediate check.
        if (!Singleton<TELRONEXManager>.Instance.IsValid(TELRONEXManager.ValidationAttributes.FacebookAccount))
        {
            EnableButton(true);
            m_Finished = false;
        }
        else
        {
            m_UpdateTimer = 1000;
        }
    }

    public void OnClick()
    {
        StartCoroutine(ReallyDoClick());
    }

    public void Update() {

        // Each callback in the chain clears this flag unless it hands on to the next request, so
        // the timer does not advance while a check is in flight.
        if (busyCheckProcess) return;

        m_UpdateTimer += Time.deltaTime;

        if (gameObject.activeInHierarchy && m_UpdateTimer > 5 && !m_Finished)
        {
            m_UpdateTimer = 0;
            busyCheckProcess = true;

            if (Singleton<TELRONEXManager>.Instance.IsValid(TELRONEXManager.ValidationAttributes.FacebookAccount))
                CheckIsFBLikeRegistered();
            else
                busyCheckProcess = false;
        }
    }

    private void CheckIsFBLikeRegistered()
    {
        Debug.Log("CheckIsFBLikeRegistered");

        TELRONEXManager.RequestArguments requestArguments = new TELRONEXManager.RequestArguments();
        requestArguments.address = Singleton<TELRONEXManager>.Instance.m_TELRONEXServerURL + "/rest/api/storage/object/me/FBLiked5";
        requestArguments.headers["telronex-access-token"] = Singleton<TELRONEXManager>.Instance.m_TELRONEXCookie.m_AccessToken;
        requestArguments.callbacks.Add(OnCheckIsFBLikeRegistered);
        requestArguments.repeatIfFail = true;
        requestArguments.checkForTimeout = true;

        Singleton<TELRONEXManager>.Instance.StartCoroutine("RunRequest", requestArguments);
    }

    public void OnCheckIsFBLikeRegistered(TELRONEXManager.RequestWrapper rw, TELRONEXServerError.Value erval)
    {
        if (!gameObject.activeInHierarchy) {
            busyCheckProcess = false;
            return;
        }

        Debug.Log("OnCheckIsFBLikeRegistered");
        
        if (erval == TELRONEXServerError.Value.OK)
        {
            busyCheckProcess = false;
            EnableButton(false);
            // OK means the record already exists, so the button stays hidden and polling ends.
            m_Finished = true;
        }
        else if(erval == TELRONEXServerError.Value.NotFound) 
        {
            EnableButton(true);

            // NotFound leaves busyCheckProcess set, because the Graph API query continues the
            // chain.
            CheckIsFBPageLiked();
        }        
        else
        {
            busyCheckProcess = false;
        }
    }

    private void CheckIsFBPageLiked()
    {
        Debug.Log("CheckIsFBPageLiked");

        FB.API("/me/likes/" + pageID, Facebook.HttpMethod.GET, OnCheckIsFBPageLiked);
    }

    private void OnCheckIsFBPageLiked(FBResult result)
    {
        if (!gameObject.activeInHierarchy)
        {
            busyCheckProcess = false;
            return;
        }


        Debug.Log("OnCheckIsFBPageLiked");

        

        if (!string.IsNullOrEmpty(result.Error)) {
            busyCheckProcess = false;

            Debug.LogError(result.Error);
            return;
        }

        // Counts the like as present when the response text contains the page ID anywhere.
        bool liked = result.Text.Contains(pageID);

        if (liked)
            RegisterFBPageLike();
        else
            busyCheckProcess = false;
    }

    private void RegisterFBPageLike()
    {
        Debug.Log("RegisterFBPageLike");

        TELRONEXManager.RequestArguments requestArguments = new TELRONEXManager.RequestArguments();
        requestArguments.address = Singleton<TELRONEXManager>.Instance.m_TELRONEXServerURL + "/rest/api/storage/object/me/FBLiked5";
        requestArguments.headers["telronex-access-token"] = Singleton<TELRONEXManager>.Instance.m_TELRONEXCookie.m_AccessToken;
        requestArguments.headers["Content-Type"] = "application/json";
        // This header asks the server to treat the request as a PUT to FBLiked5.
        requestArguments.headers["Telronex-Http-Method-Override"] = "PUT";
        requestArguments.callbacks.Add(OnRegisterFBPageLike);
        requestArguments.repeatIfFail = true;
        requestArguments.checkForTimeout = true;

        Boomlagoon.JSON.JSONObject payload = new Boomlagoon.JSON.JSONObject();
        payload.Add("liked", true);
        payload.Add("readAccess", "OWNER"); // if we save this in protected, it a permission mismatch
        requestArguments.payload = payload;

        Singleton<TELRONEXManager>.Instance.StartCoroutine("RunRequest", requestArguments);
    }

    private void OnRegisterFBPageLike(TELRONEXManager.RequestWrapper rw, TELRONEXServerError.Value erval)
    {
        // An OK result is still handled when the object is inactive, so the award is granted even
        // if the panel closed mid-request.
        if (!gameObject.activeInHierarchy && erval != TELRONEXServerError.Value.OK)
        {
            busyCheckProcess = false;
            return;
        }
            

        Debug.Log("OnRegisterFBPageLike");

        if (erval == TELRONEXServerError.Value.OK)
        {
            // Awarded only after the server confirms the record, and that record makes later
            // checks end at the OK branch of OnCheckIsFBLikeRegistered.
            Singleton<MonsterProfileManager>.Instance.activeProfile.economy.AwardPremiumCash(10);

            EnableButton(false);

            m_Finished = true;
        }
            
        busyCheckProcess = false;
    }

    private void EnableButton(bool enable)
    {
        m_LikeUsButton.gameObject.SetActive(enable);
        // Repositions the grid so neighbouring items close or open the gap left by the button.
        m_Grid.Reposition();
    }
}
