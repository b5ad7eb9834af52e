/*
 * Marker component whose transforms HardpointSplit collects as module mounts.
 */
using UnityEngine;

public class HardpointLeaf : MonoBehaviour {
}
