/*
 * Animates a texture laid out as framesV vertical strips by moving the material's vertical offset
 * to one strip at fps frames per second. Update adds elapsed time and advances one frame per whole
 * frame period. Frames are taken either in order or at random, without repeating the previous
 * frame.
 */
using UnityEngine;

[AddComponentMenu("BriviVik/UV Frame Animation")]
[RequireComponent (typeof(Renderer))]
public class UVFrameAnimation : MonoBehaviour {
	public enum PlaybackType
	{
		Random,
		Sequential
	};
	
	[Range(1,30)]
	public int framesV					= 1;
	
	[Range(1,30)]
	public float fps					= 1.0f;

	public PlaybackType playbackType;
	
	float time							= 0;	
	int lastRandom						= 0;
	
	int currentFrame					= 0;

	public bool play					= true;

	void Start ()
	{
	}

	void Update ()
	{		
		if (!play)
			return;
		
		// Each frame is one strip; with framesV 4 the strips start at 0, 0.25, 0.5 and 0.75.
		float offset					=  1.0f / framesV;
		float TimeInSeconds				=  1.0f / fps;

		time							+= Time.deltaTime;
				
		// A long frame can advance several frames in one Update, and only the last offset remains
		// visible.
		while (time > TimeInSeconds)
		{				
			float currentOffset			=  0.0f;
			switch (playbackType)
			{
				case PlaybackType.Random:
					int random			= 0;
					// This retries until the result differs from the last frame; with framesV 1
					// the loop is skipped and frame 0 is shown.
					while (framesV > 1)
					{
						random			= UnityEngine.Random.Range(0, framesV);
						if (random != lastRandom)
						{
							lastRandom	= random;
							break;
						}
					}
					currentOffset		= offset * random;					
					break;
				
				case PlaybackType.Sequential:
					// With framesV 4 starting from 0, this yields 1, 2, 3, 0, which gives the
					// offsets 0.25, 0.5, 0.75, 0.
					currentFrame		= (currentFrame + 1) % (framesV);
					currentOffset		= offset * currentFrame;											
					break;
			}
			// The horizontal offset is kept, so only the vertical strip changes.
			GetComponent<Renderer>().material.mainTextureOffset = new Vector2(GetComponent<Renderer>().material.mainTextureOffset.x, currentOffset);

			time					-= TimeInSeconds;
		}
	}
}
