/*
 * Serializable factor entry with base value, range and factor.
 */
using System;

[Serializable]
public struct ModuleFactorData {
	public float baseVal;
	public float range;
	public float factor;
}
