/*
 * Defines a serialisable reward entry and one slot-machine reel. Initialise clones the template
 * into three stacked sprites with random reward icons and hides the template. SpinTo puts the
 * target reward in the middle sprite, swaps the sprites for a scrolling texture and starts a
 * timer. Update, which an owner must call every frame, scrolls the texture and restores the
 * sprites when the timer runs out, marking the reel ready.
 */
using UnityEngine;
using System.Collections.Generic;

[System.Serializable]
public class GainProbability {
	public string Name;
	public AnimationCurve probOverTime;
	public AnimationCurve probMultiplicator;
	public string spriteName;
	public EventDelegate getAward;

}

[System.Serializable]
public class Slot {

	public float spinTimeSeconds = 2.0f;
	public UISprite template;
	public UITexture SpinningEffect;
	public float speedUVMoving = 2.0f;

	GainProbability[] gainProbabilities;

	private float spinSpeed = 100.0f;
	private float spinclock;
	private UISprite[] sprites;
	private int decalsNumber;
	private int currentSelected;
	private int pixelSpins;
	private int SpinTarget;
	private bool ready = true;

	
	public void Initialise(GainProbability[] probabilities) {
		List<UISprite> newsprites= new List<UISprite>();
		gainProbabilities = probabilities;
		for( int i = 0; i < 3; i++ ) {
			GameObject sprite = GameObject.Instantiate(template.gameObject) as GameObject;
			sprite.transform.parent = template.transform.parent;
			sprite.transform.localScale = template.transform.localScale;
			// For i = 0, 1, 2 the offset is one sprite height up, zero, and one height down, so
			// sprite 1 sits where the template was.
			sprite.transform.localPosition = template.transform.localPosition + Vector3.down*template.height*(-1+i);
			UISprite newsprite = sprite.GetComponent<UISprite>();
			newsprite.spriteName = probabilities[UnityEngine.Random.Range(0,gainProbabilities.Length)].spriteName;
			newsprites.Add(newsprite);
		}
		template.gameObject.SetActive(false);
		sprites = newsprites.ToArray();

		SpinningEffect.gameObject.SetActive(false);

	}

	public void SpinTo (int newtarget) {

		int index = UnityEngine.Random.Range(0,gainProbabilities.Length);
		sprites[0].spriteName = gainProbabilities[index].spriteName;
		// The neighbour index wraps, so when index is the last entry sprite 2 uses entry 0; the
		// middle sprite shows the target once the spin ends.
		sprites[2].spriteName = gainProbabilities[(gainProbabilities.Length+index+1)%gainProbabilities.Length].spriteName;
		sprites[1].spriteName = gainProbabilities[newtarget].spriteName;

		SpinningEffect.gameObject.SetActive(true);
		// Hides the template's parent, which holds the cloned sprites, while the spinning texture
		// is shown.
		template.parent.gameObject.SetActive(false);

		spinclock = spinTimeSeconds;
		ready = false;
	}

	public void SetReady() {
		ready = true;
	}

	public void Update () {

		Rect rect = SpinningEffect.uvRect;
		// The texture's UV offset advances every frame, even while it is hidden.
		rect.y += Time.deltaTime*speedUVMoving;
		SpinningEffect.uvRect = rect;
		
		if( spinclock > 0.0f ) {
			spinclock-= Time.deltaTime;
			// ready turns true only on the frame the countdown crosses zero.
			if( spinclock <= 0.0f ) {
				SetReady();
				SpinningEffect.gameObject.SetActive(false);
				template.parent.gameObject.SetActive(true);
			}
		}
	}
	public bool IsReady( ) {
		return ready;
	}

}
