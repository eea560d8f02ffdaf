/*
 * Holds a racer's final race position and finish time. OnRaceReset returns both to -1, their
 * starting value.
 */
using UnityEngine;

public class MonsterRaceResult : MonsterComponent {

    public int raceFinalPosition = -1;
    public float raceFinishTime = -1f;

    public override void Initialize(MonsterMain m) {
        base.Initialize(m);
    }

    public void OnRaceReset() {
        raceFinalPosition = -1;
        raceFinishTime = -1f;
    }

    public override void UpdateComponent () {
	
	}
}
