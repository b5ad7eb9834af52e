/*
 * Holds the inspector-set healing amount, 25 by default.
 */
using UnityEngine;
using InControl;
using RSG;

public class ItemHealth_View : ModuleItem_View
{
    [SerializeField]
    private float _health = 25f;
    public float health { get { return _health; } }
}
