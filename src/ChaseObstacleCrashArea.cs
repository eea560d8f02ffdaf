/*
 * Crashes racers and chase obstacles on contact with this trigger. When a racer's back tire centre
 * enters during a race, that racer crashes and the parent obstacle's impact sound plays.
 * Separately, any collider under a ChaseObstacle makes that obstacle crash. The chaseObstacle
 * field is reused as scratch for both lookups.
 */
using UnityEngine;

public class ChaseObstacleCrashArea : MonoBehaviour {
	
    private ChaseObstacle chaseObstacle;

    void OnTriggerEnter(Collider other)
    {
		// Racers are matched only by their back tire centre transform, so other parts of a vehicle
		// touching the trigger are ignored.
		for(int i = 0; i < Singleton<RaceManager>.Instance.racerList.Count; i++)
		{
			MonsterMain m = Singleton<RaceManager>.Instance.racerList[i];
    
            if (m.monsterVehicle.vehicle.backTireCenterTransform == other.transform)
            {
                if (Singleton<RaceManager>.Instance.raceState == RaceManager.RaceState.Race)
                {
                    m.DoCrash();

                    chaseObstacle = transform.parent.GetComponent<ChaseObstacle>();

                    if (chaseObstacle && chaseObstacle.audioEventImpact &&
                    	!chaseObstacle.audioEventImpact.IsPlaying())
                    	chaseObstacle.audioEventImpact.Play();
                }
                // Stops at the first matching racer even outside the Race state, where nothing
                // happens.
                break;
            }
		}

        // Runs for every collider, racer or not.
        chaseObstacle = other.GetComponentInParent<ChaseObstacle>();

        if (chaseObstacle)
        {
            chaseObstacle.DoCrash();
        }
    }

	// Use this for initialization
	void Start () {
            
	    
	}
	
	// Update is called once per frame
	void Update () {
	    
	}
}
