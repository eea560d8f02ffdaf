using OBRIFEN;
using UnityEngine;


public class MonsterDebug : MonoBehaviour{
	MonsterMain main;
	
	// Use this for initialization
	void Start(){
		main = gameObject.GetComponent<MonsterMain>();
		if(main){
			// Lane 0 and default stats let a racer be spawned alone in a scene without a race
			// setup.
			main.Initialize(0);
			main.monsterStats.combinedStats = new MonsterStats();
			main.SpawnFinalize();
		}
	}
	
	// Update is called once per frame
	void Update () {
	}
}
