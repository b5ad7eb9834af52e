/*
 * Empty marker component; weapon views collect its transform as a projectile spawn point.
 */
using UnityEngine;

public class WeaponMuzzle : MonoBehaviour {
}
