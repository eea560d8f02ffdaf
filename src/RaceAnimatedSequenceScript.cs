/*
 * Drives a race cutscene object that may use a legacy Animation, an Animator, or both, and
 * switches an optional camera area along with it. Start hides the object and caches its Animator,
 * so Activate must come after Start for the Animator state to play. isPlaying and GetAnimationTime
 * let callers wait for the sequence to end.
 */
using UnityEngine;

public class RaceAnimatedSequenceScript : MonoBehaviour
{
  public GameObject animatedObject;
  private Animator animator;

  public MonsterCameraArea cameraArea;
  public MonsterArea deactivateArea;

  public virtual void Start()
  {
    if (!cameraArea)
    {
      cameraArea = GetComponentInChildren<MonsterCameraArea>();
    }

    if (animatedObject)
    {
      animatedObject.SetActive(false);
      animator = animatedObject.GetComponent<Animator>();
    }
  }

  void Play()
  {
    if (animatedObject)
    {
      animatedObject.SetActive(true);
    }

    if (animatedObject && animatedObject.animation)
    {
      animatedObject.animation.Play();
    }

    if (animator)
    {
      // The Animator needs a state named Start on its base layer.
      animator.Play("Start");
    }
  }
  public virtual void Activate()
  {
    Play();  

    if (cameraArea)
    {
      cameraArea.Activate();
    }
  }

  public virtual void Deactivate()
  {   
    if (animatedObject && animatedObject.animation)
    {
      animatedObject.animation.Stop();
    }
    
    if (cameraArea)
    {
      cameraArea.Deactivate();
    }
  }

  public float GetAnimationTime()
  {
    if (animator)
    {
      return animator.GetCurrentAnimatorStateInfo(0).normalizedTime;
    }
    
    return -1f;
  }

  /// <summary>
  /// A legacy Animation wins when present. With only an Animator, the sequence counts as playing
  /// until layer 0 reaches a state tagged or named Finished. With neither, it is never playing.
  /// </summary>
  public bool isPlaying()
  {
    if (animatedObject && animatedObject.animation)
    {
      return animatedObject.animation.isPlaying;
    }

    if (animator)
    {
      AnimatorStateInfo anistate = animator.GetCurrentAnimatorStateInfo(0);

      if (anistate.IsTag("Finished") || anistate.IsName("Finished"))
        return false;
      else
        return true;
    }

    return false;
  }
}
