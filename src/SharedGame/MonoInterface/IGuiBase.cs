/*
 * IGuiOpenable covers selecting a GameObject or UIInteractable, each with an optional delay, and
 * reports isOpen. IGuiBase adds player and camera setup, a switch signal, disabling, interaction
 * toggling, opening and closing.
 */
using UnityEngine;
using strange.extensions.signal.impl;

public interface IGuiOpenable
{
	void Select (GameObject go, bool delay = false);
	void Select (UIInteractable uii, bool delay = false);
	bool isOpen {get;}
}


public interface IGuiBase: IGuiOpenable
{
	GameObject gameObject{get;}

	void SetupPlayerID (PlayerID pid);
	void SetupCamera (UnityEngine.Camera mono, UnityEngine.Camera stereo);
	Signal<bool> onSwitch {get;}
	void Disable (bool disable = true);
    
    void ToggleInteraction (bool enable);
    
    void Close (bool lockMouse = true);
    void Open ();
}
