/*
 * Tracks Rewired controllers, signals updates to the set, and hands one to a player.
 */
using strange.extensions.signal.impl;
using Rewired;

public interface ICtrlMgr {
	Signal<Controller[]> onControllersUpdated {get;}
	Controller[] controllers {get;}
	Controller GetController (ControllerType ct, int id, string name = "");
    void TakeController (Controller c, Player p);
}
