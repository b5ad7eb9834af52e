/*
 * Keeps a cached array of the Rewired controllers and rebroadcasts it on a Strange signal whenever
 * Rewired reports a controller connecting or disconnecting. Init must run after injection to hook
 * those events and push the first list. GetController looks a controller up by type and id,
 * falling back to a name match. CtrlData holds what is needed to find a controller again later.
 */
using System.Linq;
using UnityEngine;
using Rewired;
using strange.extensions.signal.impl;
using strange.extensions.context.api;

public class CtrlMgr : ICtrlMgr {
	
	/// <summary>
	/// Snapshot of the connected controllers, replaced on every connect or disconnect.
	/// </summary>
	private Controller[] _controllers;
	private Signal<Controller[]> _onControllersUpdated = new Signal<Controller[]>();

	public Signal<Controller[]> onControllersUpdated { get { return _onControllersUpdated; } }
	
	/// <summary>
	/// Reads made before the first update get a fresh snapshot taken on demand, so the array is
	/// never null.
	/// </summary>
	public Controller[] controllers { get { 
				if(_controllers == null) _controllers = ReInput.controllers.Controllers.ToArray();
				return _controllers; 
			} private set { _controllers = value; } 
	}

	/// <summary>
	/// Runs after injection. The direct call at the end lets listeners get the current list at
	/// startup, and the handler does not read its event arguments.
	/// </summary>
	[PostConstruct]
	public void Init() {
		ReInput.ControllerConnectedEvent += OnControllerUpdated;
		ReInput.ControllerDisconnectedEvent += OnControllerUpdated;
		OnControllerUpdated(new ControllerStatusChangedEventArgs(string.Empty, -1, ControllerType.Custom));
	}
	
	/// <summary>
	/// Re-reads the full list on each event instead of patching the array, then hands the new array
	/// to every signal listener.
	/// </summary>
	private void OnControllerUpdated(ControllerStatusChangedEventArgs evt) {
		controllers = ReInput.controllers.Controllers.ToArray();
		onControllersUpdated.Dispatch(controllers);
	}
	
	/// <summary>
	/// With an empty name the result is whatever Rewired returns for the type and id, possibly
	/// null. With a name, the name must match.
	/// </summary>
	public Controller GetController(ControllerType ct, int id, string name = "") {
		Controller c = ReInput.controllers.GetController(ct, id);
		//Controllers can shuffle when there are multiples & some are found paired/disconnected.
		if(string.Compare(name, string.Empty) != 0) {
		  // A missing controller or a name mismatch falls back to a linear search by exact name,
		  // and the first match wins.
		  if(c == null || string.Compare(name, c.name) != 0) {
				Debug.LogWarning("Controller ID has changed for " + name);
				foreach(Controller search in ReInput.controllers.Controllers) {
					if(string.Compare(name, search.name) == 0) {
						return search;
					}
				}
				// Reached only when no connected controller has the requested name.
				throw new System.ArgumentOutOfRangeException("Controller with name " + name + " not found.");
			} else {
				return c;
			}
		}
		return c;
	}
	
	public void TakeController(Controller c, Player p) {
		onControllersUpdated.Dispatch(_controllers);
	}
}

public class CtrlData {
	public string ctrlName = string.Empty;
	public ControllerType type = ControllerType.Custom;
	public int ctrlID = -1;
	/// <summary>
	/// The live controller object is kept out of the JSON, so it is null after loading and has to
	/// be found again from ctrlName, type and ctrlID.
	/// </summary>
	[Newtonsoft.Json.JsonIgnore]
	public Controller ctrl = null;
}
