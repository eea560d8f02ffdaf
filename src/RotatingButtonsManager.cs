/*
 * Runs a looping horizontal carousel. Start sorts the child buttons by name and records their
 * starting positions, and the gap between the first two is the step size. While the mouse is held,
 * FixedUpdate shifts the container back one step once it is dragged past half a step, moving the
 * buttons forward to match. On release it eases the container toward x = 0. When the ends drift
 * more than a step apart, it wraps a button to the other end and moves the selected index,
 * toggling the matching RaceArrow.
 */
using UnityEngine;
using System.Linq;
using System.Collections.Generic;

public class RotatingButtonsManager : MonoBehaviour {
	private List<Transform> buttonScrolls = new List<Transform>();
	private List<Vector3> positions = new List<Vector3>();
    public List<RaceArrow> relatedWidget = new List<RaceArrow>();

	public float transitionSpeed = 10;
	private UIPlaySound soundPlayer;
    public int selected;

	// Use this for initialization
	void Start () {
		foreach(Transform child in transform) {
			buttonScrolls.Add(child);
		}

		// Sorting by name fixes the order regardless of hierarchy; positions[0] and positions[1]
		// are read every frame, so at least two children are needed.
		buttonScrolls = buttonScrolls.OrderBy(x => x.name).ToList();

		foreach( Transform t in buttonScrolls ) {
			positions.Add(t.position);
		}

		foreach( RaceArrow a in relatedWidget ) {
			a.gameObject.SetActive(false);
		}
        // The middle button starts selected: 5 buttons give index 2.
        selected = buttonScrolls.Count / 2;
		soundPlayer = GetComponent<UIPlaySound>();
	}

	void FixedUpdate () {
		if( Input.GetMouseButton(0) ) {
			if( Mathf.Abs(transform.position.x) > Mathf.Abs(positions[1].x-positions[0].x)/2 ) {
				float xOffset = Mathf.Sign(transform.position.x)*Mathf.Abs(positions[1].x-positions[0].x);
				transform.Translate(-xOffset,0,0);
				for( int i = 0; i < buttonScrolls.Count; i++ ) {
					buttonScrolls[i].Translate(xOffset,0,0);
				}
				GetComponent<UIPanel>().clipOffset = new Vector2(0,0);
            }
		} else {
			GetComponent<UIPanel>().clipOffset = new Vector2(0,0);
			// Eases exponentially: with transitionSpeed 10 and a 0.02 s step, each step removes
			// 20% of the remaining offset.
			transform.position -= new Vector3(transform.position.x*Time.deltaTime*transitionSpeed,0);
		}


		if( Mathf.Abs(buttonScrolls.Last().position.x) > Mathf.Abs(buttonScrolls[0].position.x) + Mathf.Abs(positions[1].x-positions[0].x) ) {
			Transform temp = buttonScrolls.Last();
			buttonScrolls.Remove(temp);
			temp.position = buttonScrolls[0].position + Vector3.left*Mathf.Abs(positions[1].x-positions[0].x);
			buttonScrolls.Insert(0,temp);

			// The index wraps over relatedWidget when it is in range, and otherwise over the
			// button count; adding Count-1 before the modulo keeps it non-negative, so 0 with 4
			// widgets becomes 3.
			if( relatedWidget.Count > selected ) {
				relatedWidget[selected].gameObject.SetActive(false);
				selected = (selected+relatedWidget.Count-1)%relatedWidget.Count;
                relatedWidget[selected].gameObject.SetActive(true);
            } else {
                selected = (selected+buttonScrolls.Count-1)%buttonScrolls.Count;
			}

			if( soundPlayer != null ) {
                soundPlayer.Play();
            }


		} else if( Mathf.Abs(buttonScrolls.Last().position.x) + Mathf.Abs(positions[1].x-positions[0].x) < Mathf.Abs(buttonScrolls[0].position.x)) {
			Transform temp = buttonScrolls[0];
			buttonScrolls.Remove(temp);
			temp.position = buttonScrolls.Last().position + Vector3.right*Mathf.Abs(positions[1].x-positions[0].x);
			buttonScrolls.Add(temp);

			if( relatedWidget.Count > selected ) {
				relatedWidget[selected].gameObject.SetActive(false);
				selected = (selected+1)%relatedWidget.Count;
                relatedWidget[selected].gameObject.SetActive(true);
            } else {
                selected = (selected+1)%buttonScrolls.Count;
			}

			if( soundPlayer != null ) {
                soundPlayer.Play();
            }
		}
	}

	/// <summary>
	/// Moves the container right by the button's world x and every button back by the same amount,
	/// so nothing moves on screen at first; the release easing in FixedUpdate then slides the
	/// layout.
	/// </summary>
	public void Select( Transform button ) {
		float xOffset = button.position.x;
		transform.Translate(xOffset,0,0);
		for( int i = 0; i < buttonScrolls.Count; i++ ) {
			buttonScrolls[i].Translate(-xOffset,0,0);
		}
	}

}
