/*
 * Carries a module reference on a crafting item button's GameObject.
 */
using UnityEngine;

public class CraftingItemBtn : MonoBehaviour {
	/* PROPERTIES */
	public IModule_Mediator module;
}
