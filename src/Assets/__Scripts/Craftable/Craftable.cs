/*
 * Holds a serialized identifier for a craftable item and an injected blueprint manager.
 */
using UnityEngine;
using strange.extensions.mediation.impl;

public class Craftable : View
{
	[SerializeField]
	private string _guid;
	public string guid { get { return _guid; } }

	[Inject]
	public IBlueprintManager _bpManager { get; set; }
}
