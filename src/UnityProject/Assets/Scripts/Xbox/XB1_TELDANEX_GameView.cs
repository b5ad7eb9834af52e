/*
 * Two private holders, one each for the primary and secondary equipped weapon. Each pairs the
 * weapon's mediator with a listening flag that starts false. The holders have the same shape and
 * differ only in the model and view types of the mediator.
 */
using UnityEngine;

public class XB1_TELDANEX_GameView : MonoBehaviour
{ 
    private class PrimaryEquippedWeapon
    {
        public ModuleWeapon_Mediator<IWeaponPrimary_Model, WeaponPrimary_View> weaponMediator;

        public bool listening = false;

        public PrimaryEquippedWeapon(ModuleWeapon_Mediator<IWeaponPrimary_Model, WeaponPrimary_View> wM)
        {
            weaponMediator = wM;
        }
    }

    private class SecondaryEquippedWeapon
    {
        public ModuleWeapon_Mediator<IWeaponSecondary_Model, WeaponSecondary_View> weaponMediator;

        public bool listening = false;

        public SecondaryEquippedWeapon(ModuleWeapon_Mediator<IWeaponSecondary_Model, WeaponSecondary_View> wM)
        {
            weaponMediator = wM;
        }
    }
}
