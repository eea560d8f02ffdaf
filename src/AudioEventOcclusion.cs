/*
 * Turns an occlusion factor into a volume and a low-pass cutoff taken from the data curves. Each
 * Update blends toward those values and switches the filter on only while it is needed.
 */
using UnityEngine;


[System.Serializable]
public class AudioEventOcclusion
{
	public bool Enabled;
		

	public void Initialize(AudioEvent ae, AudioEventDataOcclusion dataocclusion)
	{
		DataOcclusion = dataocclusion;
		CurrentVolume = 1.0f;

		// Making the copy differ forces Update to run setup now, which finds the filter and snaps
		// to the unoccluded values. Changing Enabled later triggers the same setup.
		EnabledCopy = !Enabled;

		ParentAudioEvent = ae;

		Update(0.0f);
	}

	public float GetOcclusionVolume()
	{
		return CurrentVolume;
	}

	public void Update(float occlusionfactor)
	{
		if(Enabled != EnabledCopy)
		{
			OcclusionLowPassFilter = this.ParentAudioEvent.transform.GetComponent<AudioLowPassFilter>();
			if(OcclusionLowPassFilter == null)
			{
				Enabled = false;
			}
			else
			{
				OcclusionLowPassFilter.enabled = false;

				TargetLowPassFrequency = DataOcclusion.LowPassFreqCurve.Evaluate(0.0f);
				CurrentLowPassFrequency = TargetLowPassFrequency;

				TargetVolume = DataOcclusion.VolumeDrop.Evaluate(0.0f);
				CurrentVolume = TargetVolume;

				Enabled = true;
			}

			EnabledCopy = Enabled;
		}

		if(!Enabled)
			return;

		TargetLowPassFrequency = DataOcclusion.LowPassFreqCurve.Evaluate(occlusionfactor);
		TargetVolume = DataOcclusion.VolumeDrop.Evaluate(occlusionfactor);

		// Each frame closes deltaTime times the blend speed of the remaining gap; at 0.02 s and
		// speed 1, that is 2%.
		CurrentLowPassFrequency = Mathf.Lerp(CurrentLowPassFrequency, TargetLowPassFrequency, Time.deltaTime * DataOcclusion.LowPassFreqBlendSpeed);
		CurrentVolume = Mathf.Lerp(CurrentVolume, TargetVolume, Time.deltaTime * DataOcclusion.VolumeBlendSpeed);

		OcclusionLowPassFilter.cutoffFrequency = CurrentLowPassFrequency;


		// The filter switches off once there is no occlusion and target minus current is under
		// 0.01 for volume and under 1 Hz for frequency.
		if(occlusionfactor <= 0 && TargetVolume - CurrentVolume < 0.01f && TargetLowPassFrequency - CurrentLowPassFrequency < 1.0f)
		{
			OcclusionLowPassFilter.enabled = false;
		}
		else
		{
			OcclusionLowPassFilter.enabled = true;
		}
		
	}

	private bool EnabledCopy = true;

	private AudioEventDataOcclusion DataOcclusion;
	private float CurrentLowPassFrequency;
	private float TargetLowPassFrequency;
	private float CurrentVolume;
	private float TargetVolume;

	private AudioLowPassFilter OcclusionLowPassFilter;
	private AudioEvent ParentAudioEvent;
}
