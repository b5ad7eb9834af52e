// Unlockable categories; also the injection names of the per-category IUnlockablesMgr.
public enum UnlockCat
{
    BLUEPRINT, MODULE, PERK, CLASS, MOB, TEXT, DATA, CAMPAIGN
}
