/*
 * Menu state with no members; all its behavior comes from MenuStateBaseScript.
 */
using UnityEngine;

public class MenuSlotMachineState : MenuStateBaseScript {

}
