/*
 * Holds ModuleTiles in a scrolling list driven by a CanvasGroup. Added tiles are reparented here
 * and scroll the list to themselves when selected, while removal only unhooks that listener and
 * drops them from the list. Highlight clears any earlier highlight, then marks the tiles whose
 * modules are in the given list and scrolls to the topmost of them.
 */
using UnityEngine;
using System.Collections.Generic;

[RequireComponent(typeof(CanvasGroup))]
public class InventoryList : MonoBehaviour {
	CanvasGroup _group;
	CanvasGroup group { get { if(_group == null) _group = GetComponent<CanvasGroup>(); return _group; } }

	List<ModuleTile> _items = new List<ModuleTile>();
	bool _highlighted;

	ScrollBarMgr _scroll;
	ScrollBarMgr scroll { get { if(_scroll == null) _scroll = GetComponent<ScrollBarMgr>(); return _scroll; } }

	public void AddItems(ModuleTile[] items) {
		foreach(ModuleTile mt in items) {
			if(!_items.Contains(mt)) {
				_items.Add(mt);
				mt.transform.SetParent(transform, false);
				// Tiles already in the list are skipped, so each tile gets the listener only once.
				mt.onSelect.AddListener(ScrollToItem);
			}
		}
	}
	void ScrollToItem(UIInteractable uii) {
		scroll.ScrollToChild(uii.transform);
	}
	public void RemoveItems(ModuleTile[] items) {
		foreach(ModuleTile mt in items) {
			if(_items.Contains(mt)) {
				_items.Remove(mt);
				mt.onSelect.RemoveListener(ScrollToItem);
			}
		}
	}

	public void Disable() {
		group.interactable = false;
		foreach(UIInteractable uii in GetComponentsInChildren<UIInteractable>()) {
			uii.interactable = false;
		}
	}
	public void Enable() {
		group.interactable = true;
		foreach(UIInteractable uii in GetComponentsInChildren<UIInteractable>()) {
			uii.interactable = true;
		}
	}

	public void Highlight(List<IModule_Mediator> parts = null) {
		//if exists, reset. run through looking for actors
		if(_highlighted) {
			foreach(ModuleTile mt in _items) {
				mt.highlighted = false;
				_highlighted = false;
			}
		}
		if(parts != null) {
			Dictionary<IModule_Mediator, ModuleTile> modToTile = new Dictionary<IModule_Mediator, ModuleTile>();
			foreach(ModuleTile mt in _items) {
				if(mt.hasModule) {
					// Dictionary.Add throws if two tiles hold the same module.
					modToTile.Add(mt.module, mt);
				}
			}
			// Tracks the smallest sibling index: tiles at indices 5, 2 and 7 end with the one at
			// 2, which is the highest in the list.
			int lowestIndex = 999;
			Transform lowestTransform = null;
			foreach(IModule_Mediator part in parts) {
				if(modToTile.ContainsKey(part)) {
					ModuleTile mt = modToTile[part];
					if(mt.transform.GetSiblingIndex() < lowestIndex) {
						lowestIndex = mt.transform.GetSiblingIndex();
						lowestTransform = mt.transform;
					}
					mt.highlighted = true;
					_highlighted = true;
				}
			}
			scroll.ScrollToChild(lowestTransform);
		}
	}
}
