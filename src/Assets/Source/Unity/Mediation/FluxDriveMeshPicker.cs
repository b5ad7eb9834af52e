/*
 * Spawns one random prefab from the list as a child, keeping its local transform.
 */
using UnityEngine;

public class FluxDriveMeshPicker : MonoBehaviour
{
	[SerializeField] GameObject[] _parts;

	void Start()
	{
		((GameObject)Instantiate(_parts[Random.Range(0,_parts.Length)])).transform.SetParent(transform, false);
	}
}
