/*
 * Shows the heat gauges and the pickup prompt on a HUD panel, and keeps the panel itself active
 * only while at least one indicator has a reason to be shown. Event handlers receive heat values
 * (newValue and maxValue), overheat flags and pickup target or detarget calls. Each handler writes
 * a private property whose setter stores the flag, toggles the matching child object when needed,
 * and then calls CheckActive to re-evaluate the whole panel. Overheat flags have no child object
 * of their own, so they only keep the panel visible.
 */
using UnityEngine;

public class GuiHudContext : MonoBehaviour {
	[SerializeField] private HUDElement _weapon1Heat;
	[SerializeField] private HUDElement _weapon2Heat;
	[SerializeField] private HUDElement _engineHeat;
	[SerializeField] private GameObject _prompt;

	private bool _weaponHeat1Active;
	private bool _weaponHeat2Active;
	private bool _engineHeatActive;
	private bool _weapon1Overheated;
	private bool _weapon2Overheated;
	private bool _engineOverheated;
	private bool _pickupTargeted;

	private void Awake() {
		// Gives all three gauges a maximum of 1 until the first heat event supplies the real
		// maximum.
		_weapon1Heat.max = _weapon2Heat.max = _engineHeat.max = 1.0f;
	}

	private bool weaponHeat1Active {
		get { return _weaponHeat1Active; }
		set {
			_weaponHeat1Active = value;

			// Comparing with activeSelf means SetActive runs only on an actual change, and each of
			// the sibling setters follows the same pattern.
			if (value != _weapon1Heat.gameObject.activeSelf) {
				_weapon1Heat.gameObject.SetActive(value);
			}

			CheckActive();
		}
	}

	private bool weaponHeat2Active {
		get { return _weaponHeat2Active; }
		set {
			_weaponHeat2Active = value;

			if (value != _weapon2Heat.gameObject.activeSelf) {
				_weapon2Heat.gameObject.SetActive(value);
			}

			CheckActive();
		}
	}

	private bool engineHeatActive {
		get { return _engineHeatActive; }
		set {
			_engineHeatActive = value;

			if (value != _engineHeat.gameObject.activeSelf) {
				_engineHeat.gameObject.SetActive(value);
			}

			CheckActive();
		}
	}

	private bool weapon1Overheated {
		get { return _weapon1Overheated; }
		set {
			_weapon1Overheated = value;
			CheckActive();
		}
	}

	private bool weapon2Overheated {
		get { return _weapon2Overheated; }
		set {
			_weapon2Overheated = value;
			CheckActive();
		}
	}

	private bool engineOverheated {
		get { return _engineOverheated; }
		set {
			_engineOverheated = value;
			CheckActive();
		}
	}

	private bool pickupTargeted {
		get { return _pickupTargeted; }
		set {
			_pickupTargeted = value;

			if (value != _prompt.activeSelf) {
				_prompt.SetActive(value);
			}

			CheckActive();
		}
	}

	/// <summary>
	/// The panel stays on while any of the seven flags is true. For example, a weapon whose heat
	/// reads 0 but is still flagged overheated hides its gauge and still keeps the panel shown.
	/// </summary>
	private void CheckActive() {
		if (weaponHeat1Active || weaponHeat2Active ||
			weapon1Overheated || weapon2Overheated ||
			engineHeatActive || engineOverheated ||
			pickupTargeted) {
			if (!gameObject.activeSelf) {
				gameObject.SetActive(true);
			}
		}
		else if (gameObject.activeSelf) {
			gameObject.SetActive(false);
		}
	}

	public void OnUpdateWeapon1Heat(FloatEvent h) {
		_weapon1Heat.max = h.maxValue;
		_weapon1Heat.val = h.newValue;
		// The gauge is shown only while heat is strictly above zero, so a value of exactly 0 hides
		// it.
		weaponHeat1Active = h.newValue > 0.0f;
	}

	public void OnUpdateWeapon2Heat(FloatEvent h) {
		_weapon2Heat.max = h.maxValue;
		_weapon2Heat.val = h.newValue;
		weaponHeat2Active = h.newValue > 0.0f;
	}

	public void OnUpdateEngineHeat(FloatEvent h) {
		_engineHeat.max = h.maxValue;
		_engineHeat.val = h.newValue;
		engineHeatActive = h.newValue > 0.0f;
	}

	public void OnWeapon1Overheat(bool overheat) {
		weapon1Overheated = overheat;
	}

	public void OnWeapon2Overheat(bool overheat) {
		weapon2Overheated = overheat;
	}

	public void OnEngineOverheat(bool overheat) {
		engineOverheated = overheat;
	}

	/// <summary>
	/// A null pickup is ignored, which leaves the prompt as it was.
	/// </summary>
	public void OnTargetPickup(ItemPickup pu, Transform trans) {
		if (pu != null) {
			pickupTargeted = true;
		}
	}

	/// <summary>
	/// A single flag tracks targeting, so detargeting any non-null pickup hides the prompt,
	/// whichever pickup set it.
	/// </summary>
	public void OnDetargetPickup(ItemPickup pu, Transform trans) {
		if (pu != null) {
			pickupTargeted = false;
		}
	}
}
