/*
 * Text-only menu row that forwards localized label text, with an optional format, to the first
 * LangText under it, found once on first use.
 */
using UnityEngine;

public class MenuLabelElement : MonoBehaviour {
	private LangText	_label	= null;

	private LangText label {
		get {
			if (_label == null) {
				_label = GetComponentsInChildren<LangText>(true)[0];
			}
			return _label;
		}
	}

	public void SetLabel(string obj, string key, string[] fields = null, string fmt = null) {
		label.Set(obj, key, fields, fmt);
	}
}
