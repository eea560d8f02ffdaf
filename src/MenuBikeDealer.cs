/*
 * Bike dealer menu state that uses its base class behavior unchanged.
 */
using UnityEngine;

public class MenuBikeDealer : MenuStateBaseScript 
{
	

}
