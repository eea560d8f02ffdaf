/*
 * Applies one AdvancedTime channel's scale to the particle systems, Mecanim animators and legacy
 * animations found under this object. The components are collected once in Awake, including
 * inactive children, and only for the enabled flags. Every frame, Update then writes the channel's
 * current scale into each component's playback speed.
 */
using UnityEngine;

public class AdvancedTimeComponent : MonoBehaviour {
	public AdvancedTime.TimeType type					= AdvancedTime.TimeType.ttGame1;
	public bool	controlParticleSystems					= true;
	public bool	controlMecanimAnimators					= true;
	public bool	controlLegacyAnimation					= true;

	private ParticleSystem[] particleSystems			= null;
	private Animator[] animators						= null;
	private Animation[] animations						= null;

	public float GetDeltaTime() {
		// Returns the delta cached at the last fixed step for the chosen channel.
		return AdvancedTime.GetDelta ( type );
	}

	void Awake()
	{
		// Children added after Awake are not picked up, because these arrays are filled only here.
		if ( controlParticleSystems )
			particleSystems		= gameObject.GetComponentsInChildren< ParticleSystem >( true );
		if ( controlMecanimAnimators )
			animators			= gameObject.GetComponentsInChildren< Animator >( true );
		if ( controlLegacyAnimation )
			animations			= gameObject.GetComponentsInChildren< Animation >( true );
	}

	void Start()
	{}
	
	void Update()
	{
		// The scale is read per element, so every component gets the same value within a frame.
		if ( controlParticleSystems )
			for ( int i = 0; i < particleSystems.Length; i++ )
				particleSystems[ i ].playbackSpeed = AdvancedTime.GetScale( type );

		if ( controlMecanimAnimators )
			for ( int i = 0; i < animators.Length; i++ )
				animators[ i ].speed = AdvancedTime.GetScale( type );

		if ( controlLegacyAnimation )
			for ( int i = 0; i < animations.Length; i++ )
			{
				Animation anim = animations[ i ];
				// Enumerating an Animation yields its clip states, and each clip's speed is set
				// separately.
				foreach ( AnimationState state in anim )
					state.speed = AdvancedTime.GetScale( type );
			}
	}
}
