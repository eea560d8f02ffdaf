// Stand-in for the blur image effect of Unity's standard assets: a camera component the game turns
// on and off. Nothing is rendered here, so it keeps only its enabled state (from Behaviour).
using UnityEngine;

public class Blur : MonoBehaviour
{
}
