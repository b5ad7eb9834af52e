/*
 * Shows an item's name in a HUD slot: assigning an item writes its actorName, with every "Item"
 * removed, and activates the object. Assigning null writes a placeholder and hides the object.
 */
using UnityEngine;
using UnityEngine.UI;

public class HUDItemDisplay : MonoBehaviour {
	private void Awake() {
		gameObject.SetActive(false);
	}

	private Image _activeImg;
	protected Image activeImg {
		get {
			if (_activeImg == null) {
				_activeImg = GetComponent<Image>();
				if (_activeImg == null) {
					_activeImg = GetComponentsInChildren<Image>(true)[0];
				}
			}
			return _activeImg;
		}
	}
	private Text _label;
	protected Text label {
		get {
			if (_label == null) {
				_label = GetComponent<Text>();
				if (_label == null) {
					_label = GetComponentsInChildren<Text>(true)[0];
				}
			}
			return _label;
		}
	}

	private Image _icon;
	protected Image icon {
		get {
			if (_icon == null) {
				Image[] imgs = GetComponentsInChildren<Image>(true);
				// The last Image found, which may be this object's own Image, becomes the icon,
				// whereas activeImg prefers this object's Image.
				if (imgs.Length != 0) _icon = imgs[imgs.Length - 1];
			}
			return _icon;
		}
	}

	public IModule_Mediator item {
		set {
			if (value != null) {
				label.text = value.actorName;
				label.text = label.text.Replace("Item", string.Empty);
				gameObject.SetActive(true);
			} else {
				label.text = "No item";
				gameObject.SetActive(false);
			}
		}
	}
}
