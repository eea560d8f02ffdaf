using UnityEngine;
using System.Collections.Generic;
/// <summary>
/// Pooled pop-up that shows a score number and follows a world object. Instances are reused, so
/// each use first replays its effects from the start.
/// </summary>
public class MonsterUIScoreDisplay : MonoBehaviour {
    public UILabel label;
    public AnimationCurve scaleCurve;
    int points = 0;
    MonsterUIWorldToScreen worldToScreen;
    public Transform scaleTransform;
    public List<UITweener> tweenList;
    public List<ParticleSystem> particleList;
    public void Initialize(){
        // AddRange appends to the lists, so calling Initialize twice would list every tweener and
        // particle system twice and play them twice on Reset.
        tweenList.AddRange(gameObject.GetComponentsInChildren<UITweener>(true));
        particleList.AddRange(gameObject.GetComponentsInChildren<ParticleSystem>(true));
    }
    public void Reset(){
        //play all the fuckin tweener effect
        for(int i = 0;i < tweenList.Count;i++){
            // Rewinding before PlayForward makes a reused pop-up animate from its first frame
            // instead of carrying on from where its last use stopped.
            tweenList[i].ResetToBeginning();
            tweenList[i].PlayForward();

        }
        for(int i = 0;i < particleList.Count;i++){
            particleList[i].Stop();
            // Stop then Play restarts the particles and their children even if they were still
            // emitting from the previous use.
            particleList[i].Play(true);
        }
    }
    //points is populated by other thing, so that we know what to display.
    public void Activate(GameObject targetPos, int p){
        Reset();
        // The shown value is never below 1, so a score of 0 or a negative score displays as 1.
        points = Mathf.Max(1, p);
        label.text = points.ToString();
        if(worldToScreen == null){
            worldToScreen = GetComponent<MonsterUIWorldToScreen>();
        }
        if(worldToScreen){
            worldToScreen.SetTarget(targetPos);     //  set it to header position, so it will move with that
        }
        label.text = points.ToString();
        //update the scaling of things shits
        if(scaleTransform){
            // The curve is sampled at the point value, so the pop-up's size depends on the score;
            // for example, 500 points uses the curve's value at 500.
            float s = scaleCurve.Evaluate(points);
            scaleTransform.localScale = new Vector3(s, s, s);
        }
    }
    /// <summary>
    /// Deactivating hands the instance back to its pool, and SpawnScorePrefab turns it on again
    /// when it is reused.
    /// </summary>
    public void OnFinished() {
        gameObject.SetActive(false);

    }
}
