/*
 * Menu state with no members of its own; all behaviour comes from MenuStateBaseScript.
 */
using UnityEngine;

public class MenuHireMechanic : MenuStateBaseScript 
{
}
