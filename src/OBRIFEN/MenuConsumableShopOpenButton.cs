using UnityEngine;

namespace OBRIFEN
{
	public class MenuConsumableShopOpenButton : MonoBehaviour 
	{
		// Use this for initialization
		void Start () 
		{
		
		}
		
		// Update is called once per frame
		void Update () 
		{
		
		}
	}
}
