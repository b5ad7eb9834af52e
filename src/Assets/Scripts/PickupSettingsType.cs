/*
 * Serializable pickup settings: a color, three meshes and two thresholds.
 */
using UnityEngine;
using System;

[Serializable]
public struct PickupTypeSettings {
	public Color color;
	public GameObject meshS;
	public GameObject meshM;
	public GameObject meshL;
	public float thresholdS;
	public float thresholdM;
}
