/*
 * Uses the ContinuousWeaponFX behaviour unchanged, under its own component type.
 */
using UnityEngine;

public class FlamethrowerJet : ContinuousWeaponFX {
}
