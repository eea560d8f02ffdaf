/*
 * Exposes the Inspector-assigned objects array through an indexer and a Count equal to its length;
 * the Count setter does nothing.
 */
using UnityEngine;

public class GameObjectArray : MonoBehaviour
{
    public GameObject[] objects;

    public GameObject this[int i] { get { return objects[i]; } set { objects[i] = value; } }
    public int Count
    {
        get
        {
            return objects.Length;
        }
        private set
        {

        }
    }
}
