using UnityEngine;

/// <summary>
/// Plays One shots on a configurable loop with a random interval between min Interval and Max Interval
/// </summary>
public class AudioEventOneShotLooper : MonoBehaviour
{
	AudioEvent ae;

	//Loop Timing
	float time = 0;
	/// <summary>
	/// Starting at 0 makes the first play happen on the first frame nothing is playing.
	/// </summary>
	float nextTime = 0;
	public float minimumInterval = 0;
	public float maximumInterval = 1;

	// Use this for initialization
	void Start()
	{
		if (ae == null)
		{
			ae = GetComponent<AudioEvent>();

			if (ae == null)
			{
				ae = GetComponentInChildren<AudioEvent>();
			}
		}
	}

	// Update is called once per frame
	void Update()
	{
		// Time is counted only while silent, so each gap runs from the end of the previous play.
		if (!ae.IsPlaying())
		{
			time += AdvancedTime.dtGame1;

			if (time >= nextTime)
			{
				ae.Play();
				time = 0;
				// Float Random.Range includes both bounds.
				nextTime = UnityEngine.Random.Range(minimumInterval, maximumInterval);
			}
		}
	}
}
