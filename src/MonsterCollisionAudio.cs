/*
 * Plays a contact sound and stops the listed audio categories when a collision arrives, at most
 * once per timeout window. Initialize links every child callback so that their collisions are
 * forwarded here.
 */
using System.Collections.Generic;
using UnityEngine;
using OBRIFEN;

public class MonsterCollisionAudio : MonoBehaviour {
	public AudioEventData contactAudioPrefab;
	[HideInInspector]
	public float timeout = 0.25f;
	[HideInInspector]
	public float timeoutCurrent;
	public Transform m_RagdollTransform;

	public bool spawnSound;
	
	public List<AudioEventCategory> categoryStop = new List<AudioEventCategory>();
	
	public void OnCollisionEnter( Collision c){
		if( !enabled || !spawnSound ) return;
		// timeoutCurrent counts down in Update by game delta. With a 0.25 timeout and 0.02 steps,
		// about 13 updates pass before another contact is accepted.
		if (timeoutCurrent > 0)
			return;
		timeoutCurrent = timeout;
		if (contactAudioPrefab && m_RagdollTransform != null)
			AudioManager.PlayAudioEvent(contactAudioPrefab, m_RagdollTransform);
		
		for ( int i = 0; i < categoryStop.Count; i++ ) {
			AudioEventCategory category = categoryStop[i];
			if (category != null)
				category.StopAllActive();
		}
	}
	
	public void Initialize(){
		MonsterCollisionAudioCallback[] mcaArr = GetComponentsInChildren<MonsterCollisionAudioCallback >(true);
		for( int i=0; i<mcaArr.Length; ++i){
			mcaArr[i].SetLink(this);
			// The first linked callback's transform becomes the sound position if none was
			// assigned.
			if( m_RagdollTransform == null )
				m_RagdollTransform = mcaArr[i].transform;
		}
	}

	// Use this for initialization
	void Start () {
		timeout = 0.25f;
	}
	
	// Update is called once per frame
	void Update () {
		if (timeoutCurrent > 0)
			timeoutCurrent -= AdvancedTime.dtGame1;
	}
}
