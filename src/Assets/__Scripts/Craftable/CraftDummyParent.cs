/*
 * Holds one module GameObject at a time under this transform and relays module registrations as
 * its own signal. Populate destroys the previous child before adopting the new one. Subscribe
 * hooks a module mediator so its first registration is forwarded through onModuleRegistered.
 */
using UnityEngine;
using strange.extensions.signal.impl;

public class CraftDummyParent : MonoBehaviour
{
	/// <summary>
	/// The module currently parented here. Populate destroys it before replacing it.
	/// </summary>
	private GameObject _module = null;

	/// <summary>
	/// Re-raises each subscribed module's registration to whoever listens on this parent.
	/// </summary>
	private Signal<IModule_Mediator> _onModuleRegistered = new Signal<IModule_Mediator>();
	public Signal<IModule_Mediator> onModuleRegistered { get { return _onModuleRegistered; } }

	public void Populate(GameObject go)
	{
		if (_module != null)
		{
			Destroy(_module);
		}

		// Unity's bool conversion makes a null or destroyed object false, so nothing is
		// reparented. Even then the field below is overwritten, leaving no module.
		if (go)
		{
			// Passing false keeps the module's local position, rotation and scale relative to this
			// parent rather than preserving its world pose.
			go.transform.SetParent(transform, false);
		}
		
		_module = go;
	}

	void OnModuleRegistered(IModule_Mediator module)
	{
		onModuleRegistered.Dispatch(module);
	}

	public void Subscribe(IModule_Mediator module)
	{
		// AddOnce means each call forwards only the next registration of that module; later
		// registrations need another Subscribe.
		module.onRegistered.AddOnce(OnModuleRegistered);
	}
}
