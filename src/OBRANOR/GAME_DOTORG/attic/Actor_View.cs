/*
 * Default actor view with guid "0", always unlocked, plus a serialized JSON string that the
 * mediator loads and clears when cloning.
 */
using UnityEngine;
using strange.extensions.mediation.impl;

public class Actor_View : View, IActor_View
{
	public virtual string guid {
		get {
			return "0";
		}
	}

	public virtual bool isUnlocked {
		get {
			return true;
		}
	}

	public virtual PlayerID playerID {get;set;}

	[SerializeField]
	private string _json;

	public string json {get{ return _json;}set{ _json = value; } }
}
