/*
 * A per-module action panel whose equip, dequip and drop buttons forward the stored module to the
 * nearest IGuiInventory up the hierarchy. Activate fills and shows the panel only when it is
 * hidden and given a module, and it picks which button to hide and select from whether the module
 * sits in a slot. Deactivate clears the module and restores both buttons.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class InventorySubtile : MonoBehaviour {
	IModule_Mediator _module;

	[SerializeField] UIInteractable _equip, _drop, _dequip;
	[SerializeField] GameObject _greyout;

	void Awake() {
		if(_equip) {
			_equip.onClick.AddListener(delegate {
                // The inventory is looked up on every click rather than stored.
                gameObject.GetInterfaceInParent<IGuiInventory>().Equip(_module);
			});
		}
		if(_dequip) {
			_dequip.onClick.AddListener(delegate {
                gameObject.GetInterfaceInParent<IGuiInventory>().Dequip(_module);
			});
		}
		if(_drop) {
			_drop.onClick.AddListener(delegate {
                gameObject.GetInterfaceInParent<IGuiInventory>().Drop(_module);
			});
		}
	}

	public void Activate(IModule_Mediator mod) {
		if(gameObject.activeSelf == false && mod != null) {
			_module = mod;
			_drop.gameObject.SetActive(true);
			gameObject.SetActive(true);
			
			if(mod.currentSlot > -1) {
				_equip.gameObject.SetActive(false);
				if(mod.moduleType != ModuleType.HULL || mod.moduleType != ModuleType.ENGINE) {
					EventSystem.current.SetSelectedGameObject(_dequip.gameObject);
				}
			} else {
				_dequip.gameObject.SetActive(false);
				EventSystem.current.SetSelectedGameObject(_equip.gameObject);
			}
		}
	}
	public void Deactivate() {
		_module = null;
		_equip.gameObject.SetActive(true);
		_dequip.gameObject.SetActive(true);
		gameObject.SetActive(false);
	}
}
