/*
 * Builds racers from Resources prefabs. BuildMonsterBot turns bot data into stats and paint, and
 * BuildLoadMonster loads the rider and bike prefabs by path. BuildMonster instantiates the logic
 * root, rider and bike, wires them together, sets the animator tier, stats and controller type,
 * then signals completion. BuildBikeMenu makes a standalone menu bike painted from the active
 * vehicle profile. stringToColor parses comma-separated color components.
 */
using UnityEngine;

public class MonsterObjectBuilder : Singleton<MonsterObjectBuilder> 
{
	public GameObject monsterGameLogicRootPrefab = null;

	/// <summary>
	/// Joined with the rider material variation name to form a Resources path.
	/// </summary>
	public string materialresourcepath = "Materials/Monsters/Bikers/";
	
	// Use this for initialization
	void Start () 
	{
	
	}
	
	// Update is called once per frame
	void Update () 
	{
	
	}

	public MonsterMain BuildMenuMonster()
	{
		return null;
	}

	public MonsterMain BuildMonsterBot(BotImporter.BotDataElement bde)
	{
		// Starts from a zero-based MonsterStats and sets only acceleration, max speed and boost
		// charge, from the bot's base values.
		MonsterStats stats = new MonsterStats(0.0f);
		stats.acceleration.value = (float)bde.Base_Acc;
		stats.maxRunSpeed.value = (float)bde.Base_Speed;
		stats.boostChargeRate.value = (float)bde.Base_Boost;

		VehicleCustomization vcust = new VehicleCustomization();
		vcust.colorName = bde.colorName;
		vcust.paint = GameManager.GetColor(bde.colorName);
		vcust.decalName = bde.Bike_Decal;

		return BuildLoadMonster(bde.Rider_Prefab, bde.Vehicle_Prefab, bde.Rider_Material_Variation, bde.Rider_Name, bde.Icon, stats, vcust, true);
	}

	public MonsterMain BuildLoadMonster(string rider, string bike, string ridermaterialvariation, string username, string icon, MonsterStats stats, VehicleCustomization customization, bool ai)
	{
		GameObject monsterprefab = Resources.Load<GameObject>(rider);

		// A missing prefab is only logged here. BuildMonster then returns null when the rider or
		// bike prefab is null.
		if (monsterprefab == null)
		{
			Debug.LogError("BuildMonster FAIL! Can't load resource: " + rider);
		}

		GameObject bikeprefab = Resources.Load<GameObject>(bike);

		if (bikeprefab == null)
		{
			Debug.LogError("BuildMonster FAIL! Can't load resource: " + bike);
		}

		if (ai == true)
		{
		}

		return BuildMonster(monsterprefab, bikeprefab, ridermaterialvariation, username, icon, customization, stats, ai);
	}

	public GameObject BuildBikeMenu()
	{
		string curBike = MonsterProfileManager.Instance.activeProfile.vehicleDatabase.selectedVehicleName;

		Entity_Bike_Basic_Info.BikeElement be = GameManager.Instance.playerBikeData.GetBikeByName(curBike);

		if (be == null)
			return null;

		// The selected bike name resolves to a model name, which is used as the Resources path.
		curBike = be.Vehicle_Model;

		if (Debug.isDebugBuild)
			Debug.Log(curBike);

		GameObject bikeprefab = Resources.Load<GameObject>(curBike);

		GameObject gobike = (GameObject) Instantiate(bikeprefab);

		// Puts the menu bike straight into its menu idle animation state.
		gobike.GetComponent<Animator>().Play("MenuIdleState");

		OBRIFEN.VehicleProfile vp = MonsterProfileManager.Instance.activeProfile.vehicleDatabase.GetActiveVehicleProfile();

		if (vp != null)
		{
			VehicleComponent vc = gobike.GetComponent<VehicleComponent>();
			if (vc)
			{
				VehicleCustomization vcust = new VehicleCustomization();
				vcust.colorName = vp.colorName;
				vcust.paint = vp.colorRed;
				vcust.decalName = vp.usedDecal;
				vc.SetCustomization(vcust);	
			}	
		}

		return gobike;
	}

	private void LinkMonsterCollisionAudio(GameObject target)
	{
		// Passing true includes inactive children, so their audio components are initialized too.
		MonsterCollisionAudio[] mAudio = target.GetComponentsInChildren<MonsterCollisionAudio>(true);
		for (int i=0; i<mAudio.Length; i++)
		{
			mAudio[i].Initialize();
		}
	}

	public MonsterMain BuildMonster(GameObject monsterprefab, GameObject bikeprefab, string ridermaterialvariation, string userid, string icon, 
	                                VehicleCustomization vehcust, MonsterStats stats, bool ai)
	{
		GameObject gologicroot = (GameObject) Instantiate(monsterGameLogicRootPrefab);

		if (gologicroot != null)
		{
			MonsterMain mainlogic = gologicroot.GetComponentInChildren<MonsterMain>();
			mainlogic.UserID = userid;

			GameObject gomonster = null;
			if (monsterprefab != null)
				gomonster = (GameObject) Instantiate(monsterprefab);

			if (gomonster == null)
			{
				Debug.LogError("BuildMonster FAIL! monster model can't be instanced!");
				return null;
			}

			gomonster.transform.position = Vector3.zero;

			LinkMonsterCollisionAudio(gomonster);

			// Every SkinnedMeshRenderer under the rider gets the loaded material. If the load
			// fails, the prefab's own materials stay.
			if (string.IsNullOrEmpty(ridermaterialvariation) == false)
			{
				string materialpath = materialresourcepath + ridermaterialvariation;

				Material loadedmaterial = Resources.Load<Material>(materialpath);

				if (loadedmaterial == null)
				{
					Debug.LogError("BuildMonster FAIL! Alternate material not loaded: " + materialpath);
				}
				else
				{
					SkinnedMeshRenderer[] smr = gomonster.GetComponentsInChildren<SkinnedMeshRenderer>();
	                for (int i = 0; i < smr.Length; i++)
	                {
	                    smr[i].material = loadedmaterial;
	                }
    	        }
			}

			GameObject gobike = null;
			if (bikeprefab != null)
				gobike = (GameObject) Instantiate(bikeprefab);

			if (gobike == null)
			{
				Debug.LogError("BuildMonster FAIL! bike model can't be instanced!");
				return null;
			}

			gobike.transform.position = Vector3.zero;

			LinkMonsterCollisionAudio(gobike);

			// Wiring runs in this sequence: logic init and rider model, vehicle init and
			// customization, stunts taken from that customization, rider attached to the bike,
			// then bike attached to the logic. Tier and stats are set afterwards.
			mainlogic.Initialize(-1);
			mainlogic.monsterAnimator.SetModel(gomonster);

			VehicleComponent vc = gobike.GetComponent<VehicleComponent>();
			vc.Initialize();
			vc.SetCustomization(vehcust);

            mainlogic.monsterStunt.SetAvailableStunts(vehcust.availableStuntList);
			

			vc.AttachObject(gomonster);

			mainlogic.AttachVehicle(vc);

			int tierid = 0;

			// The tier comes from the bike animator controller's name: Tier01 gives 0, Tier02
			// gives 1, Tier03 gives 2, and any other name keeps 0.
			if (vc.anim.runtimeAnimatorController.name == "ConOverrideTier01MotorBike01")
			{
				tierid = 0;
			}
			else
			if (vc.anim.runtimeAnimatorController.name == "ConOverrideTier02MotorBike01")
			{
				tierid = 1;
			}
			else
			if (vc.anim.runtimeAnimatorController.name == "ConOverrideTier03MotorBike01")
			{
				tierid = 2;
			}

			mainlogic.monsterAnimator.monsterComponent.SetControllerTier(tierid, "FirstState");

			mainlogic.monsterStats.SetUserStats(stats);

			// Non-AI racers keep whatever controllerType the logic root prefab has.
			if (ai == true)
				mainlogic.controllerType = MonsterMain.ControllerType.Bot;
		
			
			mainlogic.iconName = icon;

	        // Called last, once stats, controller type and icon are in place.
	        mainlogic.OnMonsterObjectBuilderDone();

			return mainlogic;
		}
		
		Debug.LogError("BuildMonster FAIL! monster game logic root can't be instanced!");

		return null;
	}

	public static Color stringToColor (string str)
	{
		Color result;
		result = new Color ();
		// Splits on commas and assigns the parts to r, g, b, a by index. Unparseable parts become
		// 0, and absent ones stay at the zero default, so "1,0.5,0" gives (1, 0.5, 0, 0).
		string[] strs = str.Split (new char []{ "," [0]});
		for (int i = 0; i < strs.Length; i++) {
			float f = 0;
			if (float.TryParse (strs [i], out f)) {
				result [i] = f;
			} else {
				result [i] = 0;
			}
		}
		return result;
	}
}
