/*
 * In Awake, registers this object's LangText with the parent CtrlLayoutGUI under each configured
 * element name, and throws if there is no such parent.
 */
using UnityEngine;

[RequireComponent(typeof(LangText))]
public class CtrlLayoutLabel : MonoBehaviour {
	[SerializeField] [Tooltip("Controller element names mapped to this label. E.g. 'Action Top Row 2' and 'Y'")] 
	private string[] _elements;

	private void Awake() {
		CtrlLayoutGUI gui = GetComponentInParent<CtrlLayoutGUI>();
		if (gui == null) throw new MissingReferenceException("CtrlLayoutLabel must be child of CtrlLayoutGUI");

		LangText label = GetComponent<LangText>();
		for (int i = 0; i < _elements.Length; ++i) {
			gui.AddLabel(_elements[i], label);
		}
	}
}
