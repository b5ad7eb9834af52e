// Tutorial steps; the M* stages are message pop-ups, the others unlock controls.
public enum TutorialStage
{
    ENGINE, BOOST, HULL, WEAPONS, INVENTORY, MAP, INVTIPS, CRAFTTIPS,
    MWEAPONS, MINVENTORY, MMAP, MLOOT, MPICKUP, MHEALTH, MHEALTHPACKS
}
