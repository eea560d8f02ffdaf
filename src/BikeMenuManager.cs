using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Keeps one bike and one biker shown in the garage; a new model stays hidden for one second, then
/// UpdateBikerAfterTPose or UpdateBikeAfterTPose shows it.
/// </summary>
public class BikeMenuManager : MonoBehaviour
{
	private static GameObject temporaryBike;
	
	public Transform bikePosition;
	public Transform bikerPosition;
	public Transform particleUpgrade;
	public Transform curtainTransform;

	public ParticleEmitter changeClothes;

	public static BikeMenuManager instance;

	//Creates a static variable for the current bike
	[HideInInspector]
	static GameObject currentBike = null;
	static GameObject currentBiker = null;
	private string currentBikeName = string.Empty;

	//Biker prefabs srings names
	public List<string> bikersPrefabsNames = new List<string>();

	#region sounds (monster change + bike change)
	public AudioClip monsterSpawnSound;
	public AudioClip monsterCostumeChangeSound;
	private bool initialSpawn;
	#endregion

	private bool bikerprofileinit;

	/// <summary>
	/// Creates the initial biker the firts time the game is played and the monster profile is not initialized
	/// </summary>
    public void CreateInitialBiker()
	{
		//biker costume prefab path

		string bikerPrefabPath = MonsterProfileManager.Instance.activeProfile.driverProfile.usedCostumePrefabPath;
		//if it is the first time playing, the path should be null
		if(bikerPrefabPath == null || bikerPrefabPath.Length == 0)
		{
			// Falls back to a fixed costume when the profile has no costume path yet, either null
			// or empty.
			bikerPrefabPath = "Prefabs/Monsters/Bikers/PrePlayerMonster02";
		}


		//gets the monster asset
		GameObject bikerPrefab = Resources.Load<GameObject>(bikerPrefabPath);

		//Instantiate the biker
		currentBiker = Instantiate(bikerPrefab, bikerPosition != null ? bikerPosition.position : transform.position, Quaternion.identity) as GameObject;
		currentBiker.GetComponent<Animator>().Play("MenuIdleState");

		//Hide initial meshes until we jump into tpose
		currentBiker.GetComponentInChildren<SkinnedMeshRenderer>().enabled = false;

		//Make parent to the bike holder
		currentBiker.transform.parent = bikerPosition;

		// Calls through the static instance, so Start must already have set it before the profile
		// finishes loading.
		BikeMenuManager.instance.Invoke("UpdateBikerAfterTPose",1.0f);

		//when creating the initial biker, make this bool true
		instance.initialSpawn = true;
	}

	void Start()
	{
		// The static methods below do nothing while instance is null, that is, until this
		// component has started.
		instance = this;
	}

	//This function is for OnColor - it can handle multiple materials 
	public static void ChangeColorBike(Color color)
	{
		// reuse existing material instead of creating a new one

		if(instance != null && currentBike != null)
		{
			SkinnedMeshRenderer[] meshRendererList = currentBike.GetComponentsInChildren<SkinnedMeshRenderer>();

			for(int i=0; i< meshRendererList.Length ; i++)
			{
				if(meshRendererList[i] != null && meshRendererList[i].sharedMaterial != null 
				   && meshRendererList[i].sharedMaterial.shader != null && meshRendererList[i].sharedMaterial.shader.name == "Toon/Lighted Colorize")
				{
					// Each renderer gets its own material copy first, so the colour change never
					// reaches other objects that share the original material.
					meshRendererList[i].sharedMaterial = new Material(meshRendererList[i].sharedMaterial);
					meshRendererList[i].sharedMaterial.SetColor("_ChanelRed", color);
				}
			}
		}
	}
	//version with gameobject parameter
	public static void ChangeColorBike(GameObject bikeObj, Color color)
	{
		if(bikeObj == null) return;
		
		SkinnedMeshRenderer[] meshRendererList = bikeObj.GetComponentsInChildren<SkinnedMeshRenderer>();
		
		for(int i=0; i< meshRendererList.Length ; i++)
		{
			if(meshRendererList[i] != null && meshRendererList[i].sharedMaterial != null 
			   && meshRendererList[i].sharedMaterial.shader != null && meshRendererList[i].sharedMaterial.shader.name == "Toon/Lighted Colorize")
			{
				meshRendererList[i].sharedMaterial = new Material(meshRendererList[i].sharedMaterial);
				meshRendererList[i].sharedMaterial.SetColor("_ChanelRed", color);
			}
		}
	}

	public static void ChangeColorBike(Color color1, Color color2, Color color3)
	{
		//reuse exiting material instead of creating a new one
		if(instance != null && currentBike != null)
		{        
			SkinnedMeshRenderer[] meshRendererList = currentBike.GetComponentsInChildren<SkinnedMeshRenderer>();
			
			for(int i=0; i< meshRendererList.Length ; i++)
			{
				// Every renderer except the decal mesh is recoloured with all three channels,
				// whatever shader it uses.
				if(meshRendererList[i] != null &&
				   meshRendererList[i].transform.name != "meshMotobikeDecal")
				{
					meshRendererList[i].sharedMaterial = new Material(meshRendererList[i].sharedMaterial);
					meshRendererList[i].sharedMaterial.SetColor("_ChanelRed", color1);
					meshRendererList[i].sharedMaterial.SetColor("_ChanelGreen", color2);
					meshRendererList[i].sharedMaterial.SetColor("_ChanelBlue", color3);
				}
			}
		}
	}


	public static void ChangeDecalBike(Texture decal)
	{
		// create decal bike as a new material - don't want to affect other materials, there should be only one decal mesh
		if(instance != null && currentBike != null)
		{        
			SkinnedMeshRenderer[] meshRendererList = currentBike.GetComponentsInChildren<SkinnedMeshRenderer>();
			
			for(int i=0; i< meshRendererList.Length ; i++)
			{
				// Only the decal mesh gets the texture; the other renderers keep their materials.
				if(meshRendererList[i] != null &&
				   meshRendererList[i].transform.name == "meshMotobikeDecal")
				{
					meshRendererList[i].sharedMaterial = new Material(meshRendererList[i].sharedMaterial);
					meshRendererList[i].sharedMaterial.mainTexture = decal;
				}
			}
		}
	}

	public static void ChangeBiker(GameObject biker)
	{
		if(instance != null)
		{

			if(currentBiker != null)
			{
				//Destroy current instance
				Destroy(currentBiker);
			}

			//CancelDelayCalls to avoid weird behavior...
			instance.CancelInvoke("UpdateBikerAfterTPose");

			//initialize a new biker
			currentBiker = Instantiate(biker, instance.bikerPosition != null ? instance.bikerPosition.position : instance.transform.position, Quaternion.identity) as GameObject; 
			currentBiker.GetComponent<Animator>().Play("MenuIdleState");

			//Hide initial meshes until we jump into tpose
			currentBiker.GetComponentInChildren<SkinnedMeshRenderer>().enabled = false;

			//Show curtain until 
			if (instance.curtainTransform != null)
			{
				Animator anim = instance.curtainTransform.GetComponentInChildren<Animator>();
				if (anim != null) 
				{
					anim.SetBool ("Loading", true);
				}

				//Let the particles emit
				if(instance.changeClothes != null)
				{
					instance.changeClothes.emit = true;
				}
			}

			//Make parent to the bike holder
			currentBiker.transform.parent = instance.bikerPosition;

			// Reveals the biker and clears the curtain and particles after one second.
			instance.Invoke("UpdateBikerAfterTPose", 1.0f);

			//marking that the biker change doesn't refer to an initial biker setup
			instance.initialSpawn = false;

			// initialSpawn is set false just above, so here only the costume change sound can
			// play.
			if(instance.initialSpawn && instance.monsterSpawnSound && !Singleton<MonsterProfileManager>.Instance.activeProfile.gameOptions.muteSFX)
			{
				NGUITools.PlaySound(instance.monsterSpawnSound);
			}
			else if(!instance.initialSpawn && instance.monsterCostumeChangeSound && !Singleton<MonsterProfileManager>.Instance.activeProfile.gameOptions.muteSFX)
			{
				NGUITools.PlaySound(instance.monsterCostumeChangeSound);
			}
		}
	}

	public void UpdateBikerAfterTPose()
	{
		//Show initial meshes until we jump into tpose
		SkinnedMeshRenderer[] bikerMeshRendererList = currentBiker.GetComponentsInChildren<SkinnedMeshRenderer>(true);
		for (int i = 0; i < bikerMeshRendererList.Length; i++) 
		{
			bikerMeshRendererList[i].enabled = true;
		}

		if(instance.curtainTransform != null)
		{
			Animator anim = instance.curtainTransform.GetComponentInChildren<Animator>();
			if (anim != null) 
			{
				anim.SetBool ("Loading", false);
			}

			//Let the particles stop emitting
			if(changeClothes != null)
			{
				changeClothes.emit = false;
			}
		}

		//Set play mode
		if(currentBiker)
			currentBiker.GetComponent<Animator>().Play("MenuIdleState");

		if(currentBike)
			currentBike.GetComponent<Animator>().Play("MenuIdleState");
	}

	public void StopEmitParticle()
	{
		//Let the particles stop emitting

		if(changeClothes != null)
		{
			changeClothes.emit = false;
		}
	}

	public void UpdateBikeAfterTPose()
	{
		//Show initial meshes until we jump into tpose
		SkinnedMeshRenderer[] bikeMeshRendererList = currentBike.GetComponentsInChildren<SkinnedMeshRenderer>(true);
		for (int i = 0; i < bikeMeshRendererList.Length; i++) 
		{
			bikeMeshRendererList[i].enabled = true;
		}
	}

	/// <summary>
	/// Destroies the temporary bike
	/// </summary>
	public static void DestroyTemporaryBike()
	{
		if(instance != null)
		{
			// The current bike may have been hidden while the temporary bike was shown, so it is
			// switched back on here.
			Object.Destroy(temporaryBike);
			temporaryBike = null;
			
			//because when restarting we don't create a new bike (there is no need), we shoud reactivate the previous bike
			if(currentBike != null)
			{
				currentBike.SetActive(true);
			}
		}
	}


	#region Particle Change upgrade
	public static void particlePlay()
	{
		if(instance != null && instance.particleUpgrade != null)
		{
			ParticleSystem particlePU = instance.particleUpgrade.GetComponentInChildren<ParticleSystem>();
			Animator animatorPU = instance.particleUpgrade.GetComponentInChildren<Animator>();
			if (particlePU != null) 
			{
				particlePU.Play();
			}
			if (animatorPU != null)
			{
				animatorPU.Play(0);
			}
		}
	}
	#endregion

    #region OnEnable,Update
	void OnEnable()
	{
		//Set play mode
		if(currentBiker)
			currentBiker.GetComponent<Animator>().Play("MenuIdleState");
		
		if(currentBike)
			currentBike.GetComponent<Animator>().Play("MenuIdleState");
	}

	void Update()
	{
		// The first biker is built once, on the first frame the profile reports it has loaded.
		if(MonsterProfileManager.Instance.activeProfile.loaded && !bikerprofileinit)
        {
			bikerprofileinit = true;
            //initial biker
            CreateInitialBiker();
		}

		// A change of selected vehicle name rebuilds the bike; the first frame also builds one,
		// because the stored name starts empty.
		if(currentBikeName != MonsterProfileManager.Instance.activeProfile.vehicleDatabase.selectedVehicleName)
		{
			//Destroy the bike we currently have
			Destroy(currentBike);

			currentBikeName = MonsterProfileManager.Instance.activeProfile.vehicleDatabase.selectedVehicleName;

			//Build the bike
			currentBike = MonsterObjectBuilder.Instance.BuildBikeMenu();
			
			//Make sure the bike is there
			if(currentBike)
			{
				//Sets the position to the motorcycle one
				instance.CancelInvoke("UpdateBikeAfterTPose");
				currentBike.transform.position = bikePosition != null ? bikePosition.position : transform.position;
				if(currentBiker!=null)
					currentBiker.GetComponent<Animator>().Play("MenuIdleState");
				currentBike.transform.parent = bikePosition;

				//Hide initial meshes until we jump into tpose
				SkinnedMeshRenderer[] bikeMeshRendererList = currentBike.GetComponentsInChildren<SkinnedMeshRenderer>();
				for (int i = 0; i < bikeMeshRendererList.Length; i++) 
				{
					bikeMeshRendererList[i].enabled = false;
					if (bikeMeshRendererList[i].transform.name == "meshMotobikeDecal") 
					{
						// The decal is applied while the bike is still hidden, using the active
						// vehicle's stored decal.
						bikeMeshRendererList[i].material.mainTexture = Resources.Load<Texture>(GameManager.Instance.decalData.decalDictionary[MonsterProfileManager.Instance.activeProfile.vehicleDatabase.GetActiveVehicleProfile().usedDecal].Texture_path);
					}
				}

				instance.Invoke("UpdateBikeAfterTPose",1.0f);
			}
		}
	}
#endregion
}
