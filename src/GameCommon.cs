/*
 * Keeps at most one persistent GameCommon per index slot 0 to 7. The first to wake in a slot
 * survives scene loads, and later ones with the same index destroy their whole GameObject.
 */
using UnityEngine;
using System;

public class GameCommon : MonoBehaviour
{
	private static GameCommon[] Instance = new GameCommon[8];
	[Range(0, 7)]
    public int index = 0;

    void Awake()
    {
        if (Instance[index])
        {
            DestroyImmediate(this.gameObject);
			Debug.Log("GameCommon.Awake: has instance");
            return;
        }

        DontDestroyOnLoad(this.gameObject);
        Instance[index] = this;
        Debug.Log("GameCommon.Awake: instance set");
    }
}
