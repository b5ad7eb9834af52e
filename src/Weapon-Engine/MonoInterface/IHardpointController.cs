/// <summary>
/// Configured with a hull and an inventory, and given input per PlayerID.
/// </summary>
public interface IHardpointController
{
	void Setup (IModuleHull_Mediator hull, IInventory inv);
	void SetInput (IInputReader input, MenuToggleSignal omt, PlayerID pid);
}
