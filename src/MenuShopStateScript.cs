/*
 * Menu state with no members; all its behavior comes from MenuStateBaseScript.
 */
using UnityEngine;
using OBRIFEN;

public class MenuShopStateScript : MenuStateBaseScript {

		
}
