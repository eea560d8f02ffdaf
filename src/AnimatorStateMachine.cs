/*
 * Watches layer 0 of an Animator and reacts when its current state becomes one listed in aState.
 * It stops the coroutine of the listed state being left, starts that state's end coroutine, then
 * starts the entering state's coroutine on the target behaviour. Awake builds the hash-to-index
 * map that Update relies on. Update also feeds the seconds spent in the current state into the
 * animator's StateTime float. All of this runs only on server or singleplayer; elsewhere Start
 * disables the Animator.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

[RequireComponent(typeof(Animator))]
public class AnimatorStateMachine : MonoBehaviour
{
	[Serializable]
	public class State
	{
		public string name;
		/// <summary>
		/// Matched against the nameHash the animator reports for layer 0.
		/// </summary>
		public int hash;

		// functions
		public string functionName;
		public string functionEndName;

		/// <summary>
		/// Derives coroutine names from the state name, so a state named Idle looks for OnStateIdle
		/// and OnStateEndIdle on the behaviour.
		/// </summary>
		public State(string n, int h)
		{
			functionName = "OnState" + n;
			functionEndName = "OnStateEnd" + n;

			name = n;
			hash = h;
		}
	};

	public Animator animator;
	public MonoBehaviour behaviour;

	public State[] aState;
	Dictionary<int, int> dState;

	private AnimatorStateMachine()
	{
	}

	void Awake()
	{
		// Dictionary.Add throws if two entries in aState share a hash.
		dState = new Dictionary<int, int>(aState.Length);

		for (int i = 0; i < aState.Length; ++i)
		{
			dState.Add(aState[i].hash, i);
		}
	}

	int lastStateNameHash = 0;
	int lastStateIndex = -1;

	float stateTime = 0;

	static int CStateTimeHash = Animator.StringToHash("StateTime");

	void Start()
	{
		if (!Utility.isServerOrSingleplayer())
			this.animator.enabled = false;
	}

	/// <summary>
	/// Starts the coroutine by name only when the behaviour's type has a public method of that
	/// name, so states without a handler are skipped silently.
	/// </summary>
	void StartStateFunction(string func)
	{
		System.Reflection.MethodInfo mi = this.behaviour.GetType().GetMethod(func);

		if (mi == null)
			return;

		behaviour.StartCoroutine(func);
	}

	void Update()
	{
		if (!Utility.isServerOrSingleplayer())
			return;

		// Written before the increment, so the first frame after a state change reports 0.
		animator.SetFloat(CStateTimeHash, stateTime);
		stateTime += Time.deltaTime;

		AnimatorStateInfo asi = animator.GetCurrentAnimatorStateInfo(0);
		int nameHash = asi.nameHash;
		// Every change is recorded, including changes into unlisted states, so a later return to a
		// listed state fires again.
		if (lastStateNameHash != nameHash) // state changed
		{
			lastStateNameHash = nameHash;

			int i = -1;
			if (dState.TryGetValue(nameHash, out i))
			{
				// remove the current function
				if (lastStateIndex != -1)
				{
					State s = aState[lastStateIndex];
					behaviour.StopCoroutine(s.functionName);
					StartStateFunction(s.functionEndName);
				}
				// add the new function
				{
					State s = aState[i];
					StartStateFunction(s.functionName);
					stateTime = 0;
				}
			}
			else
			{
				// Moving from a listed state to an unlisted one stops nothing. lastStateIndex
				// becomes -1, so the next listed state starts without an end call for the earlier
				// one.
				i = -1;
			}

			lastStateIndex = i;
		}
	}
}
