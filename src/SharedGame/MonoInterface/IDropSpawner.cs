/*
 * Takes a drop name and a count and returns the dropped GameObjects.
 */
using strange.extensions.mediation.api;
using UnityEngine;

public interface IDropSpawner
{
	GameObject[] Drop (string drop, int num); 
}
