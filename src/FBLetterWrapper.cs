/*
 * Holds one letter view per message type for a scroll row; DisableAll hides all four before
 * FBLetterBox activates the one matching a message.
 */
using UnityEngine;

public class FBLetterWrapper : MonoBehaviour {
    public FBPackage package;
    public FBAsk ask;
    public FBFriendChallenge challengeRequest;
    public FBFriendChallengeResult challengeResult;
    public void DisableAll()
    {
        package.gameObject.SetActive(false);
        ask.gameObject.SetActive(false);
        challengeRequest.gameObject.SetActive(false);
        challengeResult.gameObject.SetActive(false);
    }
}
