/*
 * Holds layer names and layer masks for player and enemy projectiles in one serializable value
 * that Unity can store.
 */
using UnityEngine;
using System;

[Serializable]
public struct ProjectileLayers {
	public string playerPrjLayer;
	public string playerPrjSolidLayer;
	public string enemyPrjLayer;
	public string enemyPrjSolidLayer;

	/// <summary>
	/// Each LayerMask holds a bit set of layers, unlike the string names above.
	/// </summary>
	public LayerMask playerPrjCol;
	public LayerMask playerPrjSolidCol;
	public LayerMask enemyPrjCol;
	public LayerMask enemyPrjSolidCol;
	
	public LayerMask playerPrjDoubleSidedCol;
	public LayerMask enemyPrjDoubleSidedCol;
	
	public LayerMask penetratableLayers;
	
	public LayerMask detonationLayers;
}
