/*
 * An empty MonoBehaviour that only marks the GameObject it is on.
 */
using UnityEngine;

public class CraftPrecursorParent : MonoBehaviour
{
}
