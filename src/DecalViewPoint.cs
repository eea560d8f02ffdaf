/*
 * Returns the first child of the singleton's transform whose name equals the given bike name, or
 * null when no child matches or no instance exists.
 */
using UnityEngine;

public class DecalViewPoint : Singleton<DecalViewPoint> {
	public static Transform Get(string bikeName)
    {
        if (Instance == null)
            return null;

        Transform tempT = null;
        for (int i = 0; i < Instance.transform.childCount; i++)
        {
            tempT = Instance.transform.GetChild(i);
            if (tempT != null && tempT.name == bikeName)
                return tempT;
        }

        return null;
    }
}
