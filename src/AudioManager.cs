/*
 * Keeps one persistent audio manager that spawns sound events from a pooled prefab, plays one-shot
 * sounds and returns finished ones to the pool. Static PlayAudioEvent and CreateAudioEvent depend
 * on Instance, which Awake sets. Events created with AutoDelete are tracked, and each client frame
 * they are updated and despawned once they stop playing. Update also refreshes the master category
 * and the occlusion of a rotating slice of aActiveAudioEvent. On a network server, Update and
 * CreateAudioEvent, and so PlayAudioEvent, do nothing.
 */
using UnityEngine;
using System.Collections.Generic;

public class AudioEventInfo
{
	public int ActiveCount;
}

public class AudioManager : MonoBehaviour
{
	public static AudioManager Instance = null;
	
	public AudioListener LocalAudioListener;
	
	public AudioEventCategory MasterCategory;
	public AudioEvent AudioEventPrefab;
	
	public LayerMask OcclusionRayTestLayerMask = -1;
	[Range(4,64)]
	public int OcclusionUpdateCount = 8;
	
	[HideInInspector]
	public List<AudioEvent> aActiveAudioEvent;
	
	[HideInInspector]
	public List<AudioEvent> aAutoDeleteAudioEvent;
	
	int OcclusionUpdateIndex;
	
	[HideInInspector]
	public Dictionary<string, AudioEventInfo> InfoDictionary = new Dictionary<string, AudioEventInfo>();
	
	public bool forceDisable;
	
	void Awake()
	{
		// The first manager wins, and any later duplicate destroys its own object at once.
		if (Instance)
		{
			DestroyImmediate(gameObject);
		}
		else
		{
			DontDestroyOnLoad(gameObject);
			Instance = this;
		}
	}
	
	// Use this for initialization
	void Start()
	{
		aActiveAudioEvent = new List<AudioEvent>();
		aAutoDeleteAudioEvent = new List<AudioEvent>();
		
		int playerLayer = 1 << LayerMask.NameToLayer("Player");
		// Occlusion rays test against every layer except "Player", replacing the inspector value.
		OcclusionRayTestLayerMask = -1 & ~playerLayer;
		
		if (MasterCategory != null)
		{
			MasterCategory.Initialize();
		}
	}
	
	// Update is called once per frame
	void Update ()
	{
		if (Network.isServer)
			return;
		
		if (MasterCategory != null)
		{
			AudioEventCategory.UpdateAsMaster(MasterCategory);
		}
		
		// Occlusion updates go round-robin: with 8 updates per frame and 20 events at index 16,
		// events 16 to 19 are updated, the index wraps, 0 to 3 follow, and the next frame starts
		// at 4. A null entry is removed without advancing the index, since the next event slides
		// into its slot, but it still uses up one update.
		int LeftOverUpdate = Mathf.Min(OcclusionUpdateCount, aActiveAudioEvent.Count);
		while (LeftOverUpdate > 0)
		{
			--LeftOverUpdate;
			
			if (OcclusionUpdateIndex >= aActiveAudioEvent.Count)
			{
				OcclusionUpdateIndex = 0;
			}
			
			AudioEvent ae = aActiveAudioEvent[OcclusionUpdateIndex];
			if (ae == null)
			{
				aActiveAudioEvent.RemoveAt(OcclusionUpdateIndex);
			}
			else
			{
				ae.UpdateOcclusion();
				++OcclusionUpdateIndex;
			}
		}
		
		for (int i = 0; i < aAutoDeleteAudioEvent.Count; ++i)
		{
			AudioEvent ae = aAutoDeleteAudioEvent[i];
			ae.Update();
			
			if (!ae.IsPlaying())
			{
				// Stepping i back keeps the entry that slides into this slot from being skipped.
				aAutoDeleteAudioEvent.RemoveAt(i);
				--i;
				
				DestroyAudioEvent(ae);
			}
		}
	}
	
	public static void PlayAudioEvent(AudioEventData aed, Transform t, params float[] factors)
	{
		if (Instance == null || (Instance != null && Instance.forceDisable))
			return;
		
		AudioEvent ae = CreateAudioEvent(aed, AudioEvent.EAttr.AutoDelete, t);
		if (ae == null)
			return;
		
		if (factors.Length > 0)
		{
			// Only the first factor is used, and it becomes the volume.
			ae.Volume = factors[0];
		}
		
		ae.Play();
	}
	
	public static AudioEvent CreateAudioEvent(AudioEventData aed, AudioEvent.EAttr attr, Transform t)
	{
		if (Network.isServer)
			return null;
		
		if (Instance == null || Instance.AudioEventPrefab == null || aed == null)
		return null;
		
		GameObject aego = PoolManager.Spawn(Instance.AudioEventPrefab.gameObject, true, null);
		if (!aego)
			return null;
		// Parenting under the persistent manager keeps the event alive across scene loads.
		aego.transform.parent = Instance.transform;
		
		AudioEvent aeCmp = aego.GetComponent<AudioEvent>();
		aeCmp.Initialize(aed, attr, t);

		if ((attr & AudioEvent.EAttr.AutoDelete) == AudioEvent.EAttr.AutoDelete)
		{
			Instance.aAutoDeleteAudioEvent.Add(aeCmp);
		}

		return aeCmp;
	}
	
	public static void DestroyAudioEvent(AudioEvent ae)
	{
		if (ae == null)
			return;
		
		ae.Stop(true);
		ae.OnFinalize();
		
		PoolManager.Despawn(ae.gameObject);
	}
}
