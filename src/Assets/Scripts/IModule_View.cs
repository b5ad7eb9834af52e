/*
 * Module view contract: activation on hardpoints, the module's type, mesh, GameObject, size and
 * equip settings.
 */
using UnityEngine;

public interface IModule_View : IActor_View {
	void MakeActive (Transform[] hardpoints, bool hullActivating = false);
	void MakeInactive ();
	ModuleType moduleType { get; }
	GameObject mesh { get; }
	GameObject gameObject { get; }
	bool equipImmediately { get; set; }
	int equipSlot { get; set; }
	int size { get; }
}
