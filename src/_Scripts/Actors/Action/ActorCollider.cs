/*
 * Keeps an actor's layer and its child colliders' layers in step. It can move them all onto a
 * named shunt layer and back again.
 */
using UnityEngine;
using strange.extensions.mediation.impl;
using strange.extensions.pool.api;
using strange.extensions.pool.impl;
using strange.extensions.signal.impl;

public class ActorCollider : View {
	private int _initLayer;
	private Collider[] _children;

	/// <summary>
	/// Collected on first use, with inactive children included, because Awake deactivates the
	/// object.
	/// </summary>
	private Collider[] children {
		get {
			if (_children == null) {
				_children = gameObject.GetComponentsInChildren<Collider>(true);
			}
			return _children; }
	}

	public int collisionLayer {
		get { return _initLayer; }
		set {
			_initLayer = value;
			foreach (Collider child in children) {
				child.gameObject.layer = value;
			}
		}
	}

	public bool shunted { get; private set; }
	[Inject(SWorld.sSHUNT_LAYER)] public ISetting<string> _shuntLayerName { get; set; }

	protected override void Awake() {
		_initLayer = this.gameObject.layer;
		shunted = false;
		gameObject.SetActive(false); // will be set true by action that uses this script
	}

	/// <summary>
	/// Layers change only when the requested state differs from the current one. Turning shunting
	/// off restores the layer captured in Awake or last set through collisionLayer.
	/// </summary>
	public void ShuntLayer(bool shunt = true) {
		if (shunt != shunted && gameObject != null) {
			int l = shunt ? LayerMask.NameToLayer( _shuntLayerName.val ) : _initLayer;
			gameObject.layer = l;
			foreach (Collider c in children) {
				c.gameObject.layer = l;
			}
			shunted = shunt;
		}
	}
}
