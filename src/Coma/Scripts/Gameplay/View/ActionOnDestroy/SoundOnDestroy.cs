/*
 * Plays the configured sound event once at this object's position when the destroy hook runs.
 */
using UnityEngine;
public class SoundOnDestroy : ActionOnDestroy
{
    [FMODUnity.EventRef]
    [SerializeField] string sound;
    protected override void DoOnDestroy()
    {
        base.DoOnDestroy();
        Sound.PlayOneShot(sound, transform.position);
    }
}
