/*
 * Sets up and drives the visual and physical side of a spawned bike model. Initialize must run
 * before the other methods rely on their lists: it fills missing references by finding named
 * joints and gathers child colliders, rigidbodies, particle systems and audio events. Those lists
 * are then shared by the ragdoll switches, the crash, the rocket-jump toggle and Update, which
 * ties particle and audio speed to the game time scale. SetCustomization separately repaints child
 * meshes from a VehicleCustomization.
 */
using UnityEngine;
using Boomlagoon.JSON;
using System.Collections.Generic;

[System.Serializable]
public class VehicleCustomization
{
	public string colorName = "Color00";
	public Color paint = Color.white;
	public Color greenChannel = Color.white;
	public Color blueChannel = Color.white;
	/// <summary>
	/// SetCustomization uses this as a key into the game manager's decal dictionary, and an unknown
	/// name makes that lookup throw.
	/// </summary>
	public string decalName = "Decal01";
	public List<int> availableStuntList = new List<int>();
}

public class VehicleComponent : MonoBehaviour
{
	public Animator anim;
	public bool m_IsQuad;

	public Rigidbody vehicleMainRigidBody;
	public List<Collider> collidersList = new List<Collider>();
	public List<Rigidbody> rigidBodyList = new List<Rigidbody>();

	public List<ParticleSystem> m_RocketJumpEffectList = new List<ParticleSystem>();

	public Transform jointBikeMain;
	public Transform backTireCenterTransform;
	public Transform frontTireCenterTransform;
	/// <summary>
	/// Vertical offset from the back wheel center down to the root, set in Initialize.
	/// </summary>
	private Vector3 tireGroundOffset;

	public static string characterAttachBoneName = "jntBikeCharAtt";
	public static string frontWheelCenterName = "jntBikeWheelFCent";
	public static string backWheelCenterName = "jntBikeWheelBCent";
	public static string frontRightQuadWheelCenterName = "jntBikeWheelFRCent";
	public static string backRightQuadWheelCenterName = "jntBikeWheelBRCent";
	public static string jointBikeMainName = "jntBikeMain";

	public Transform driverAttachPoint;

	public GameObject decalObject = null;
	
	public bool crashed = false;

	public Transform particleJoint;

	public List<ParticleSystem> particleList;
	public List<AudioEvent> audioEventList;

	/// <summary>
	/// Falls back to the root position when no back wheel joint was found.
	/// </summary>
	public Vector3 GetBackTireGroundPosition()
	{
		if( backTireCenterTransform )
		{
			return backTireCenterTransform.position + tireGroundOffset;
		}
		return transform.position;
	}

	public void Initialize()
	{
		// Each lookup below runs only when the field is empty, so references set in the inspector
		// are kept.
		if (driverAttachPoint == null)
		{
			driverAttachPoint = Utility.FindChild(transform, characterAttachBoneName, true);
		}
		
		// The true argument also collects components on inactive children.
		if(rigidBodyList.Count == 0)
		{
			Rigidbody[] rigidBodyArray = transform.GetComponentsInChildren<Rigidbody>(true);
			rigidBodyList.AddRange(rigidBodyArray);
		}
		if(collidersList.Count == 0)
		{
			Collider[] colliderArray = transform.GetComponentsInChildren<Collider>(true);
			collidersList.AddRange(colliderArray);
		}
		
		if( jointBikeMain == null )
		{
			jointBikeMain = Utility.FindChild(transform, jointBikeMainName, false);
		}

		if( backTireCenterTransform == null )
		{
			backTireCenterTransform = Utility.FindChild(transform, backWheelCenterName, true);
		}
		
		if( frontTireCenterTransform == null )
		{
			frontTireCenterTransform = Utility.FindChild(transform, frontWheelCenterName, true);
		}

		// Without its own particle joint, effects use the back wheel center, which may itself be
		// null here.
		if( particleJoint == null )
		{
			particleJoint = backTireCenterTransform;
		}

		if( backTireCenterTransform )
		{
			// Only the height difference is kept. With the root at y 0 and the wheel center at y
			// 0.35, the offset is (0, -0.35, 0), so GetBackTireGroundPosition returns the wheel
			// center dropped to the root's height wherever the bike moves.
			tireGroundOffset = transform.position - backTireCenterTransform.position;
			tireGroundOffset.x = 0.0f;
			tireGroundOffset.z = 0.0f;
		}



		// Rebuilt from scratch on each call, unlike the audio and particle lists below, which are
		// appended to.
		m_RocketJumpEffectList.Clear();
		Transform effectRocketJump = Utility.FindChild( transform, "EffParRocket" );
		if( effectRocketJump != null )
		{
			ParticleSystem particleSystem = effectRocketJump.GetComponent<ParticleSystem>();
			if( particleSystem )
			{
				m_RocketJumpEffectList.Add( particleSystem );
			}
			ParticleSystem [] arrSystem = effectRocketJump.GetComponentsInChildren<ParticleSystem>();
			m_RocketJumpEffectList.AddRange( arrSystem );
		}

		// Makes every gathered rigidbody kinematic so physics does not move the parts until
		// EnableRagdoll.
		DisableRagdoll();
		AudioEvent [] arrEvents = GetComponentsInChildren<AudioEvent>(true);
		audioEventList.AddRange( arrEvents );

		ParticleSystem [] arrParticles = GetComponentsInChildren<ParticleSystem>(true);
		particleList.AddRange( arrParticles );
	}
	
	public void SwitchRocketJumpEffect( bool enable )
	{
		// The audio loop is optional; when the race manager has none, only particle emission
		// changes.
		if( Singleton<RaceManager>.Instance.commonRaceAudio.AudConsumableRocketJumpLoop != null )
		{
			if( enable )
			{
				Singleton<RaceManager>.Instance.commonRaceAudio.AudConsumableRocketJumpLoop.Play();
			}
			else
			{
				Singleton<RaceManager>.Instance.commonRaceAudio.AudConsumableRocketJumpLoop.Stop(true);
			}
		}

		for( int i = 0; i < m_RocketJumpEffectList.Count; ++i )
		{
			m_RocketJumpEffectList[ i ].enableEmission		= enable;
		}
	}

	/// <summary>
	/// Both ragdoll switches leave every collider enabled and differ only in whether the
	/// rigidbodies are kinematic.
	/// </summary>
	public void DisableRagdoll()
	{
		for ( int i = 0; i < collidersList.Count; ++i)
		{
			Collider collider = collidersList[i];
			collider.enabled = true;
		}
		for ( int i = 0; i < rigidBodyList.Count; ++i)
		{
			Rigidbody rigidBody = rigidBodyList[i];
			rigidBody.isKinematic = true;
		}
	}
	public void EnableRagdoll()
	{
		for ( int i = 0; i < collidersList.Count; ++i)
		{
			Collider collider = collidersList[i];
			collider.enabled = true;
		}
		for ( int i = 0; i < rigidBodyList.Count; ++i)
		{
			Rigidbody rigidBody = rigidBodyList[i];
			rigidBody.isKinematic = false;
		}
	}
	
	/// <summary>
	/// Each material is copied before it is changed, so other renderers sharing the original keep
	/// their look.
	/// </summary>
	public void SetCustomization(VehicleCustomization vc)
	{		
			if(vc == null)
				return;

			SkinnedMeshRenderer[] parts = GetComponentsInChildren<SkinnedMeshRenderer>();

			for(int i = 0; i < parts.Length; i++)
			{
				// Every skinned mesh except the one named meshMotobikeDecal gets the paint color
				// in _ChanelRed. The decal mesh instead gets a texture loaded from Resources at
				// the path stored for vc.decalName.
				if(parts[i] != null && parts[i].name != "meshMotobikeDecal")
				{
					parts[i].sharedMaterial = new Material(parts[i].sharedMaterial);
					parts[i].sharedMaterial.SetColor("_ChanelRed",vc.paint);
				}
				else if(parts[i] != null && parts[i].name == "meshMotobikeDecal")
				{
					if(parts[i].sharedMaterial != null)
					{
						parts[i].sharedMaterial = new Material(parts[i].sharedMaterial);
						parts[i].sharedMaterial.mainTexture = Resources.Load(Singleton<GameManager>.Instance.decalData.decalDictionary[vc.decalName].Texture_path, typeof(Texture)) as Texture;
					}
					else
					{
						Debug.LogError("SetCustomization, shared material for decal not found!");
					}
				}
			}
				
	}
	
	public void AttachObject(GameObject obj){
		// driverAttachPoint has to be set, normally by Initialize, or this throws.
		obj.transform.parent = driverAttachPoint.transform;
	}
	
	public void DoCrash(float speed)
	{
		crashed = true;
		// The rocket effect stops first, then EnableRagdoll makes the parts dynamic, then the main
		// body gets its launch velocity. vehicleMainRigidBody is used only when assigned, because
		// Initialize does not look it up.
		SwitchRocketJumpEffect(false);
		EnableRagdoll();
		if(vehicleMainRigidBody)
		{
			vehicleMainRigidBody.isKinematic = false;
			vehicleMainRigidBody.velocity = gameObject.transform.forward * speed;
			vehicleMainRigidBody.angularVelocity = gameObject.transform.right * 10.0f;
		}
		for( int i = 0; i < audioEventList.Count; ++i )
		{
			audioEventList[i].gameObject.SetActive( false );
		}
	}
	
	private void Start() {
	}
	
	private void Update() {
	
		// Particle playback speed and audio pitch follow AdvancedTime.scaleGame1 every frame, so
		// effects and sound speed up or slow down with game time.
		for( int i = 0; i < particleList.Count; ++i )
		{
			particleList[i].playbackSpeed		= AdvancedTime.scaleGame1;
		}

		for( int i = 0; i < audioEventList.Count; ++i )
		{
			audioEventList[i].Pitch				= AdvancedTime.scaleGame1;
		}
	}

}
