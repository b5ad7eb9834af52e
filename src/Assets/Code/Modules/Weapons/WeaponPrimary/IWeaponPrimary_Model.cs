// Model contract of a primary weapon module.
public interface IWeaponPrimary_Model : IModuleWeapon_Model { }
