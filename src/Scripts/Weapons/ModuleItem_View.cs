/*
 * Item view occupying one slot that plays its inspector-set use sound at its transform, skipping
 * only when none is set (null).
 */
using UnityEngine;
using InControl;
using RSG;
using UnityEngine.Rendering;

public class ModuleItem_View : Module_View
{
    public override ModuleType moduleType { get { return ModuleType.ITEM; } }
    public override int size { get { return 1; } }

    [SerializeField]
    [FMODUnity.EventRef]
    private string _useSound;
    public string useSound { get { return _useSound; } }

    public void PlayUseSound()
    {
        if (_useSound != null)
        {
            Sound.PlayLocal(_useSound, transform);
        }
    }
}
