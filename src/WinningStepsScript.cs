/*
 * Holds the ordered teleportPoints that MonsterOutroSequence uses to place racers on the winning
 * steps.
 */
using UnityEngine;

public class WinningStepsScript : MonoBehaviour
{
	public Transform[] teleportPoints;

	private void Start()
	{
	}

	private void Update()
	{
	}
}
