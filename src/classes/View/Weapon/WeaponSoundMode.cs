// How often a weapon plays its fire sound: once per shot, per mesh, per projectile, per muzzle, or as a loop.
public enum WeaponSoundMode
{
    ONCE, PER_MESH, PER_PRJ, PER_MUZZLE, LOOP
}
