/*
 * Wires explicit keyboard or controller navigation between the Selectables under this object in
 * sibling order, and redoes it on Awake and whenever the children change.
 */
using UnityEngine;
using System.Linq;
using UnityEngine.UI;

public class ListSelectionMgr : MonoBehaviour {
    [Tooltip("Off for vertical list")][SerializeField] bool _horizontal;
	[SerializeField] bool _wrapLast = true, _wrapFirst = true;

	void Awake() {
		Process();
	}
	void OnTransformChildrenChanged() {
		Process();
	}

	void Process() {
		Selectable[] selectables = GetComponentsInChildren<Selectable>();
		// A lone selectable gets Automatic navigation, because the neighbour logic below needs at
		// least two.
		if(selectables.Length == 1) {
			Navigation navigation = selectables[0].navigation;
			navigation.mode = Navigation.Mode.Automatic;
			selectables[0].navigation = navigation;
			return;
		}
		selectables = (from a in selectables orderby a.transform.GetSiblingIndex() select a).ToArray();

		int count = selectables.Length;
		for(int i = 0; i < count; i++) {
			Navigation navigation = selectables[i].navigation;
			navigation.mode = Navigation.Mode.Explicit;
			bool firstElement = (i == 0);
			bool lastElement = (i == (count-1));
			Selectable cur = null, prev = null;
			// For example, with three items and both wraps on, item 0 goes back to item 2 and item
			// 2 goes forward to item 0. Turning a wrap off leaves that end with no link.
			if(firstElement) {
				cur = selectables[i+1];
				if(_wrapFirst) {
					prev = selectables[count-1];
				} else {
					prev = null;
				}
			} else if(lastElement) {
				prev = selectables[i-1];
				if(_wrapLast) {
					cur = selectables[0];
				} else {
					cur = null;
				}
			} else {
				cur = selectables[i+1];
				prev = selectables[i-1];
			}
			if (_horizontal) {
				navigation.selectOnRight = cur;
				navigation.selectOnLeft = prev;
            } else {
                navigation.selectOnDown = cur;
                navigation.selectOnUp = prev;
            }
			selectables[i].navigation = navigation;
		}
	}
}
