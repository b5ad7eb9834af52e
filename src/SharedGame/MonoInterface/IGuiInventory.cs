/// <summary>
/// An inventory screen given an inventory and a chassis model. It handles item selection and hover,
/// plus equip, dequip and drop, one module at a time.
/// </summary>
public interface IGuiInventory : IGuiBase
{
    void ItemSelect (IModule_Mediator mod, UnityEngine.Transform tile); // onMouse click
    void ItemHover (IModule_Mediator mod); // onMouse hover/enter
    void Equip (IModule_Mediator mod);
    void Dequip (IModule_Mediator mod);
    void Drop (IModule_Mediator mod);
    void SetupInventory(IInventory inventory);
    void SetupChassisModel (IChassis_Model chassis);
}
