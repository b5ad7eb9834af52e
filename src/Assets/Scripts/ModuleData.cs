/*
 * Module description: name, type, a factors GameObject, equip flag and slot.
 */
using UnityEngine;

public struct ModuleData
{
	public string name;
    public ModuleType mT;
    public GameObject factors;
    public bool equip;
    public int slot;
}
