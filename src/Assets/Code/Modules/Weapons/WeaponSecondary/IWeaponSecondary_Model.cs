// Model contract of a secondary weapon module.
public interface IWeaponSecondary_Model : IModuleWeapon_Model { }
