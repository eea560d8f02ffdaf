/*
 * Stores a costume index; its click handler is empty.
 */
using UnityEngine;

public class CostumeStorage : MonoBehaviour {
	public int costumeNumber = 0;
	
	void OnClick () {
	}
}
