using UnityEngine;
using System.Collections.Generic;
using Behave.Runtime;
using ControlFreak2;
using strange.extensions.mediation.impl;

/// <summary>
/// Base class for in-world useable objects.
/// Concrete implementers should call Use(), OnTouch(), and PostUse() as appropriate for their nature
/// </summary>
public abstract class UseableBase : View, IUseable 
{
	private Collider _trigger;

	public virtual LangKeyData label { get { return null; } }
	public virtual LangKeyData info { get { return null; } }
	public abstract bool canUse { get; }
	public abstract UseableType type { get; }

	/// <summary>
	/// Players currently inside the trigger. A player with several colliders fires several enter
	/// and exit calls, and this list keeps OnTouch and OnTouchUseable to one call each way.
	/// </summary>
	protected List<IPlayer_Mediator> _touching = new List<IPlayer_Mediator>();

	#region Mono-Behaviour

	private Collider trigger {
		get {
			if (_trigger == null) {
				_trigger = GetComponent<Collider>();
			}
			return _trigger;
		}
	}

	public float range {
		get {
			if(trigger != null) {
				var asSC = trigger as SphereCollider;
				if (asSC != null) {
					Vector3 s = transform.lossyScale;
					// Unity scales a sphere collider by its largest absolute world scale axis, so
					// radius 2 under scale (1,-3,2) gives a range of 6. Any other collider, or
					// none, yields -1.
					return asSC.radius * Mathf.Max(Mathf.Abs(s.x), Mathf.Abs(s.y), Mathf.Abs(s.z));
				}
			}
			return -1;
		}
	}

	#endregion

	#region Events

	public void Use(IPlayer_Mediator user) {
		// A null user is ignored; OnUse never sees null.
		if (user != null) {
			OnUse(user);
		}
	}

	protected virtual void OnUse( IPlayer_Mediator user ) {
		
	}

	public virtual void PostUse() {
	}

	#endregion
	#region Triggers
	void OnTriggerEnter(Collider col) {

		if (this.canUse) {
			//Pings player on enter, add/removes ProximityUseable when able to use
			IPlayer_Mediator p = Ext_MB_GetInterface.GetInterfaceInParent<IPlayer_Mediator>(col.gameObject);

			if (p != null && !_touching.Contains(p)) {
				OnTouch(p, true);
				p.OnTouchUseable(this, true); 
				_touching.Add(p);

			}

		}
	}

	/// <summary>
	/// Exit is not gated on canUse, so a player added while the object was usable is still released
	/// after it stops being usable.
	/// </summary>
	void OnTriggerExit(Collider col) {
		//Pings player on enter, add/removes ProximityUseable when able to use
		IPlayer_Mediator p = Ext_MB_GetInterface.GetInterfaceInParent<IPlayer_Mediator>(col.gameObject);

		if (p != null && _touching.Contains (p)) {
			OnTouch(p, false);
			p.OnTouchUseable(this, false); 
			_touching.Remove(p);
		}
	}
	#endregion

	protected virtual void OnTouch( IPlayer_Mediator player, bool touch ) {
		//Override this with additional behavior, @see switch
	}

	#region IUseable implementation

	Transform IUseable.transform => this.transform;
	GameObject IUseable.gameObject => this.gameObject;

	#endregion

}
