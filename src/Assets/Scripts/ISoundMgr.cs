/*
 * Sound contract: enable flag, master, music and effects volumes, state, Init, and output driver
 * selection by name fragment.
 */
using UnityEngine;

public interface ISoundMgr {
	bool audioEnabled { get; set; }
	float volMaster { get ; set ; }
	float volMusic { get ; set ; }
	float volFx { get ; set ; }
	AudioState state { get; set; }
	void Init ();
	void SetOutputDriver (string driverNameContains, bool toLower = true);
	void OnEndLevel ();
}
