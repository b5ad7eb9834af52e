/*
 * Per-player store for the Rewired controller, its CtrlData and CtrlPrefs; every pid defaults to
 * PlayerID.ONE.
 */
using Rewired;

public interface IPlayerCtrlDataService {
	void SetController (Controller ctrl, PlayerID pid = PlayerID.ONE);
	void UnsetController (PlayerID pid = PlayerID.ONE);
	CtrlData GetControllerData (PlayerID pid = PlayerID.ONE);
	void SetPrefs (CtrlPrefs p, PlayerID pid = PlayerID.ONE);
	CtrlPrefs GetPrefs (PlayerID pid = PlayerID.ONE);
}
