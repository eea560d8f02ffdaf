/*
 * Shows how many valid Facebook app requests are pending and swings the mail icon while that
 * number is above zero. Polls run every repeatCheck seconds while the component is enabled, and
 * once more after a login state change. A poll is skipped while the letter box is open, because
 * the box sets the number itself. Each poll validates the Facebook account first and shows zero if
 * the account is invalid at any check.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Facebook.MiniJSON;

public class FBNewMessagesIndicator : Singleton<FBNewMessagesIndicator> 
{
    /// <summary>
    /// Seconds between polls; read only in OnEnable, so a new value takes effect after the
    /// component is next enabled.
    /// </summary>
    public float repeatCheck = 30.0f;
    public UILabel messagesNumberIndicator;
    public TweenRotation mailRotatAnim;

    bool m_DoUpdate;

    public override void Awake()
    {
        base.Awake();
        TELRONEXManager.m_StateChangeCallbacks.Add(TELRONEXStateChange);
    }
    
    public void TELRONEXStateChange ()
    {
        // Reset messages when logged out
        if (!TELRONEXManager.Instance.IsValid ( TELRONEXManager.ValidationAttributes.FacebookAccount )) {
            SetMessageNumber(0);
        }
        else 
        {
            // Handled in the next Update, which starts one poll.
            m_DoUpdate = true;
        }
    }

    void Update()
    {
        if (m_DoUpdate ) 
        {
            m_DoUpdate = false;
            TriggerUpdateMessages();
        }
    }

    public void OnEnable()
    {
        // The first poll runs at once, then every repeatCheck seconds until OnDisable cancels it.
        InvokeRepeating("TriggerUpdateMessages",0.0f,repeatCheck);
    }

    public void OnDisable()
    {
        CancelInvoke("TriggerUpdateMessages");
    }

    public void TriggerUpdateMessages()
    {
        bool letterBoxOpen = false;
        if (FBLetterBox.Instance != null) 
        {
            // The open letter box loads the requests and sets the count itself.
            letterBoxOpen = FBLetterBox.Instance.gameObject.activeSelf;
        }

        if (gameObject.activeSelf && !letterBoxOpen )
        {
            StartCoroutine(UpdatesMessages());
        }
    }

    public void SetMessageNumber(int count)
    {
        messagesNumberIndicator.text = count.ToString();
        // Zero or less stops the tween and resets the icon's rotation, so the icon does not stay
        // tilted mid-swing.
        if (count <= 0)
        {
            mailRotatAnim.enabled = false;
            mailRotatAnim.transform.rotation = Quaternion.identity;
        }
        else
        {
            mailRotatAnim.enabled = true;
        }
    }

    IEnumerator UpdatesMessages()
    {
        // Waits for the account validation coroutine to finish before checking the account.
        yield return TELRONEXManager.Instance.StartCoroutine (TELRONEXManager.Instance.Validate (TELRONEXManager.ValidationAttributes.FacebookAccount, false, true, false, "UpdatesMessages"));
        if (!TELRONEXManager.Instance.IsValid (TELRONEXManager.ValidationAttributes.FacebookAccount)) {
            SetMessageNumber (0);
            yield break;
        }

		FB.API("me/apprequests?fields=id,from,data,message", Facebook.HttpMethod.GET, OnUpdatesMessages);
    }

    public void OnUpdatesMessages(FBResult result)
    {
        // Checked again because the account may have become invalid while the request was in
        // flight.
        if (!TELRONEXManager.Instance.IsValid (TELRONEXManager.ValidationAttributes.FacebookAccount)) {
            SetMessageNumber (0);
            return;
        }

        if (!string.IsNullOrEmpty(result.Error))
        {
            Debug.LogError(result.Error);
            SetMessageNumber(0);
            return;
        }
        
        Dictionary<string, object> dict = Json.Deserialize(result.Text) as Dictionary<string, object>;
        object data;
        dict.TryGetValue("data", out data);
        List<object> list;
        int count = 0;
        if (data != null)
        {
            list = data as List<object>;
            for (int i = 0; i < list.Count; i++)
            {
                Dictionary<string, object> message = (Dictionary<string, object>)list[i];
                // Counts every valid request whatever its message text or object, so this number
                // can differ from the letter box's count of accepted requests.
                if (FBLetterBox.isValidMsg(message))
                {
                    ++count;
                }
            }
        }
        SetMessageNumber(count);
    }

}
