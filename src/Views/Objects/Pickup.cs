/*
 * Base behaviour for a collectible sitting under a PickupContainer root. Trigger contacts find the
 * IPickerUp in the touching object's parents, then either collect at once or record the toucher.
 * PickUp and PickUpAndEquip hand off to the subclass's OnPickUp and then destroy the whole root.
 * SetupView reads per-type settings from the injection binder to tint the container's bubble and
 * pick a small, medium or large mesh. Subclasses override the virtual flags and hooks to change
 * colouring, labels and trigger pickup.
 */
using UnityEngine;
using strange.extensions.mediation.impl;
using System.Collections.Generic;
using strange.extensions.signal.impl;
using strange.extensions.injector.api;

public class Pickup : View {
	protected const string RESOURCE_PATH = "Pickups/Blank";
	protected const float ejectionForce = 4000f;
	protected List<IPickerUp> _touching = new List<IPickerUp>();
	protected virtual bool setColour { get { return true; } }
	protected virtual bool _hasLabel { get { return true; } }

	private LangText __text;
	/// <summary>
	/// Looked up on first use and then cached.
	/// </summary>
	private LangText _text { get { if (__text == null) { __text = GetComponentInChildren<LangText>(); } return __text; } }
	protected void SetText(string obj, string key) {
		_text.Set(obj, key);
	}
	protected void ToggleLabel(bool on = true) {
		if(_text) {
			// Toggles the text's grandparent object, so everything under it hides along with the
			// text.
			_text.transform.parent.parent.gameObject.SetActive(on);
		}
	}

	[Inject]
	public IInjectionBinder _injectionBinder { get; set; }
	protected GameObject mesh { get; private set; }
	protected virtual bool pickupOnTrigger { get { return true; } }
	Material _mat;
	protected Material mat {
		// Taken from the sibling PickupContainer's bubble. Renderer.material yields a per-renderer
		// instance, which PreDestroy destroys.
		get { if (_mat == null) { _mat = transform.parent.GetComponentInChildren<PickupContainer>().bubble.material; } return _mat; }
	}

	protected override void Awake() {
		base.Awake();
		if(!_hasLabel) {
			ToggleLabel(false);
		}
	}

	void OnTriggerEnter(Collider col) {
		var ipu = col.gameObject.GetInterfaceInParent <IPickerUp> ();
		// Anything entering this trigger must have an IPickerUp above it, otherwise this throws.
		if (ipu == null) { throw new MissingReferenceException ("Objects on Player layer must include an IPickerUp object"); }
		if(CanBePickedUp(ipu)) {
			if(pickupOnTrigger){ PickUp(ipu); }
		} else {
			// Only refused pickers are recorded. An allowed picker is not recorded, even when
			// pickupOnTrigger is false.
			_touching.Add(ipu);
		}		
	}

	void OnTriggerExit(Collider col) {
		var ipu = col.gameObject.GetInterfaceInParent<IPickerUp>();
		if (ipu == null) { throw new MissingReferenceException("Objects on Player layer must include an IPickerUp object"); }
		_touching.Remove(ipu);
	}

	protected virtual bool CanBePickedUp(IPickerUp ipu) { return true; }

	public void PickUp(IPickerUp ipu) {
		OnPickUp(ipu);
		Die();
	}

	public void PickUpAndEquip(IPickerUp ipu) {
		OnPickUp(ipu, true);
		Die();
	}

	protected virtual void OnPickUp(IPickerUp ipu, bool equipImmediately = false) { }
	protected virtual void Die() {
		// Destroys the container root, taking this view, its mesh and its label with it.
		Destroy(transform.parent.gameObject);
	}

	protected void SetupView(object name, bool createMesh = false, float val = -1) {
		var setting = _injectionBinder.GetInstance<ISetting<PickupTypeSettings>>(name);
		if(setColour) {
			var col = setting.val.color;
			// Alpha is forced to 1, so the configured colour's alpha never makes the bubble
			// transparent.
			col.a = 1;
			mat.SetColor("_Color", col);
		}
		if (createMesh) {
			// Example with thresholdS 10 and thresholdM 50: val 5 or exactly 10 gives meshS, 20
			// gives meshM, 60 gives meshL. The default -1 also gives meshS.
			if (val > 0) {
				if (val > setting.val.thresholdS) {
					if (val > setting.val.thresholdM) {
						CreateMesh(setting.val.meshL);
					}
					else {
						CreateMesh(setting.val.meshM);
					}
				} else {
					CreateMesh(setting.val.meshS);
				}
			} else {
				CreateMesh(setting.val.meshS);
			}
		}
		if(_hasLabel) {
			PostLabel();
		}
	}

	protected void CreateMesh(GameObject go) {
		if (go != null) {
			// Spawned at this object's pose and parented here, so it moves and dies with the
			// pickup. A null prefab leaves mesh unset.
			mesh = Instantiate(go, transform.position, transform.rotation) as GameObject;
			mesh.transform.parent = transform;
		}
	}

	protected virtual void PostLabel() {}

	/// <summary>
	/// Returns the GameObject of the first trigger collider in go's hierarchy, and throws when
	/// there is none.
	/// </summary>
	protected static GameObject AddPUCompToThisGO(GameObject go) {
		Collider[] cols = go.GetComponentsInChildren<Collider>();
		for (int i = 0; i < cols.Length; i++) {
			if (cols[i].isTrigger) { return cols[i].gameObject; }
		}
		throw new MissingComponentException("Pickup prefab not set up correctly");
	}

	protected override void PreDestroy() {
		base.PreDestroy();
		if(_mat != null) {
			Destroy(_mat);
		}
	}

}
