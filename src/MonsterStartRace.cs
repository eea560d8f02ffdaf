/*
 * Turns the moment a racer presses during the countdown into a start multiplier read from an
 * AnimationCurve. The component is armed by Initialize, and Evaluate works only while it is armed
 * and then disarms it, so later presses keep the first multiplier.
 */
using UnityEngine;

public class MonsterStartRace : MonsterComponent {

	public AnimationCurve curve;
    bool monsterComponentActive = false;
    public bool Active {
        get { return monsterComponentActive; }
        set { monsterComponentActive = value; }
    }
    public float aiOverrideValue = 0.63f;
    public float tooLateTime = 4.157f;


	float multiplier = -1f;
	public float Multiplier {
		get { return multiplier; }
		set { multiplier = value; }
	}

    public void Activate() {
        if (monsterComponentActive) {
            return;
        }
        monsterComponentActive = true;
    }

    override public void Initialize(MonsterMain mm) {
        base.Initialize(mm);
        Activate();
    }

	public void Evaluate(float time) {
        if (monsterComponentActive == false) {
			return;
		}
        multiplier = curve.Evaluate(RaceManager.Instance.countdownMax - time);
        monsterComponentActive = false;

	}
}
