/*
 * Shows controller action labels for one layout. Child CtrlLayoutLabel components register their
 * LangText here by element name, and Match tests a controller name against any of the filters.
 * DrawLabels hides every label, then shows those whose element appears in the actions.
 */
using UnityEngine;
using System.Collections.Generic;

public class CtrlLayoutGUI : MonoBehaviour {
	[SerializeField] [Tooltip("Filters (combined with OR) to select compatible controllers. E.g. 'Xbox One' for XB1 controller")] 
	private string[] _ctrlFilters;

	private Dictionary<string, LangText> _labels = new Dictionary<string, LangText>();

	public void AddLabel(string element, LangText label) {
		// Dictionary.Add throws on a duplicate key, so each element name may be claimed by only
		// one label.
		_labels.Add(element, label);
	}

	/* INTERFACE */
	public bool Match(string controllerName) {
		for (int i = 0; i < _ctrlFilters.Length; ++i) {
			if (controllerName.Contains(_ctrlFilters[i])) return true;
		}
		return false;
	}
	public void DrawLabels(Dictionary<string, string> actions, string obj) {
		// Clear
		foreach (KeyValuePair<string, LangText> kv in _labels) {
			kv.Value.Clear();
			kv.Value.gameObject.SetActive(false);
		}
		// Set
		foreach (KeyValuePair<string, string> kv in actions) {
			LangText label;
			if (_labels.TryGetValue(kv.Key, out label)) {
				// Actions whose key ends in "_PS4_" leave their label cleared and hidden.
				if (kv.Value.EndsWith("_PS4_")) continue;
				label.Set(obj, kv.Value, null, string.Empty);
				label.gameObject.SetActive(true);
			}
		}
	}
}
