using UnityEngine;

namespace OBRIFEN
{
	public class GameLoader : MonoBehaviour
	{
		public bool loadmanager;

	    // Use this for initialization
	    void Start() { }
	    
		// Update is called once per frame
		void Update() 
		{        
			// Set from outside; it is cleared first so scene 1 loads only once.
			if (loadmanager)
			{
				loadmanager = false;

				Application.LoadLevelAsync(1);
			}
		}
	}
}
