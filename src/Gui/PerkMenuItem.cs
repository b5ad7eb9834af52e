/*
 * Menu entry for one perk that shows its name, an optional description and a count badge, and
 * applies the perk through the menu when clicked.
 */
using UnityEngine;
using UnityEngine.UI;

public class PerkMenuItem : UIInteractable {
	private Image _img;

	[SerializeField] private LangText	_name;
	[SerializeField] private LangText	_desc;
	[SerializeField] private GameObject	_numIcon;
	[SerializeField] private Text		_num;

	private Image img {
		get {
			if (_img == null) {
				_img = gameObject.GetComponentInChildren<Image>();
			}
			return _img;
		}
	}

	public int count { get; private set; }

	/// <summary>
	/// With no menu the item is only disabled, and passing a menu does not re-enable an item
	/// disabled earlier.
	/// </summary>
	public void SetPerk(IPerk p, IGuiPerksMenu m, int currentCount = 0) {
		if (m != null) {
			onBtnClick.RemoveAllListeners();
			onBtnClick.AddListener(delegate() {
				m.ApplyPerk(p);
			});
		} else {
			interactable = false;
		}
		_name.Set(p.perkName);
		if (_desc != null) {
			_desc.Set(p.perkInfo);
		}
		count = currentCount;
		UpdateCount();
	}

	public void UpdateCount(int addToCount) {
		count += addToCount;
		UpdateCount();
	}

	private void UpdateCount() {
		// Any nonzero count shows the badge, e.g. a count of 2 after UpdateCount(-2) becomes 0 and
		// hides it.
		if (count != 0) {
			_num.text = count.ToString();
			_numIcon.SetActive(true);
		} else {
			_numIcon.SetActive(false);
		}
	}	
}
